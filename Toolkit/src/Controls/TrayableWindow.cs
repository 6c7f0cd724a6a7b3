using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Pritebex.Toolkit.Controls
{
    /// <summary>
    /// A window that lives in the notification area: its icon is shown from construction on,
    /// clicking the icon raises MouseClick (a right click opens TrayContextMenu when set), and
    /// closing the window only hides it. The icon shows the program's icon.
    /// </summary>
    public class TrayableWindow : Window
    {
        public static readonly RoutedEvent MouseClickEvent = EventManager.RegisterRoutedEvent(
            "MouseClick", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(TrayableWindow));

        private Forms.NotifyIcon _notifyIcon;

        public TrayableWindow()
        {
            ShowInTaskbar = false;

            _notifyIcon = new Forms.NotifyIcon();
            var entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                _notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(entry.Location);
            }
            _notifyIcon.MouseClick += NotifyIcon_MouseClick;
            _notifyIcon.Visible = true;
        }

        /// <summary>
        /// Raised when the notification-area icon is clicked.
        /// </summary>
        public event MouseButtonEventHandler MouseClick
        {
            add { AddHandler(MouseClickEvent, value); }
            remove { RemoveHandler(MouseClickEvent, value); }
        }

        /// <summary>
        /// The menu a right click on the icon opens; it is not part of the window's tree.
        /// </summary>
        public ContextMenu TrayContextMenu { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Application shutdown ignores the cancel, so only the user's close is turned into a
            // hide.
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
                _notifyIcon = null;
            }
            base.OnClosed(e);
        }

        private void NotifyIcon_MouseClick(object sender, Forms.MouseEventArgs e)
        {
            var menu = TrayContextMenu;
            if (e.Button == Forms.MouseButtons.Right && menu != null)
            {
                menu.Placement = PlacementMode.MousePoint;
                menu.IsOpen = true;
                // The menu closes on an outside click only when its window is in the foreground.
                var source = PresentationSource.FromVisual(menu) as HwndSource;
                if (source != null)
                {
                    SetForegroundWindow(source.Handle);
                }
                return;
            }

            var button = e.Button == Forms.MouseButtons.Right ? MouseButton.Right : MouseButton.Left;
            RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, button)
                           {
                               RoutedEvent = MouseClickEvent,
                               Source = this
                           });
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
