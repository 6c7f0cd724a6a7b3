using System;
using System.Windows;

namespace Pritebex.Toolkit.Controls
{
    /// <summary>
    /// A toast-style window: borderless, topmost, sized to its content, outside the taskbar, and
    /// placed at the bottom right of the work area, next to the notification area.
    /// </summary>
    public class TaskbarNotifyWindow : Window
    {
        public TaskbarNotifyWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Topmost = true;
            WindowStartupLocation = WindowStartupLocation.Manual;
            SizeChanged += (s, e) => PlaceAtTaskbar();
        }

        private void PlaceAtTaskbar()
        {
            var workArea = SystemParameters.WorkArea;
            Left = workArea.Right - ActualWidth;
            Top = workArea.Bottom - ActualHeight;
        }
    }
}
