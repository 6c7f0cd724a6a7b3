using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Pritebex.Toolkit.Controls
{
    /// <summary>
    /// A toast-style window: borderless, topmost, sized to its content, outside the taskbar, and
    /// placed at the bottom right of the work area, next to the notification area. Like a
    /// notification it closes once one of its buttons has been pressed, and by itself when ignored.
    /// </summary>
    public class TaskbarNotifyWindow : Window
    {
        private readonly DispatcherTimer _closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(30) };

        static TaskbarNotifyWindow()
        {
            // A pressed button brings the close forward to its next tick, which comes at Background
            // priority, after the button has run its command.
            EventManager.RegisterClassHandler(typeof(TaskbarNotifyWindow), ButtonBase.ClickEvent,
                new RoutedEventHandler((sender, e) => ((TaskbarNotifyWindow)sender)._closeTimer.Interval = TimeSpan.Zero));
        }

        public TaskbarNotifyWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Topmost = true;
            WindowStartupLocation = WindowStartupLocation.Manual;
            SizeChanged += (s, e) => PlaceAtTaskbar();
            _closeTimer.Tick += (s, e) => { _closeTimer.Stop(); Close(); };
            Closed += (s, e) => _closeTimer.Stop();
            _closeTimer.Start();
        }

        private void PlaceAtTaskbar()
        {
            var workArea = SystemParameters.WorkArea;
            Left = workArea.Right - ActualWidth;
            Top = workArea.Bottom - ActualHeight;
        }
    }
}
