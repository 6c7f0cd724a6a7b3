/*
 * Defines a popup window anchored to the tray. Clicking the notify icon shows and activates it and
 * places it near the click point, within the bottom-right of the work area. Losing focus hides it
 * again. The context menu shares the window's name scope and DataContext, and each activation runs
 * the view model's ViewActivatedCommand when that command can execute.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Pritebex.Toolkit;
using Pritebex.Toolkit.Behaviors;
using Pritebex.Toolkit.Controls;

namespace DirectConnect
{
    /// <summary>
    /// Interaction logic for TrayView.xaml
    /// </summary>
    public partial class TrayView : TrayableWindow
    {
        public TrayView()
        {
            InitializeComponent();

            // A context menu lives outside the window's visual tree, so element names and
            // DataContext bindings inside it resolve only through this shared name scope and
            // explicit binding.
            NameScope.SetNameScope(trayContextMenu, NameScope.GetNameScope(this));
            var binding = new Binding("DataContext") { Source = this };
            trayContextMenu.SetBinding(ContextMenu.DataContextProperty, binding);


            Activated += TrayView_Activated;
        }

        void TrayView_Activated(object sender, EventArgs e)
        {
            var model = DataContext as TrayViewModel;
            if (model != null)
            {
                var viewActivatedCommand = model.ViewActivatedCommand;
                if (viewActivatedCommand != null && viewActivatedCommand.CanExecute(null))
                {
                    viewActivatedCommand.Execute(null);
                }
            }
        }

        private void NotifyIcon_MouseClick(object sender, MouseButtonEventArgs e)
        {
            // The click position is captured before the window is shown and reused by the deferred
            // repositioning.
            var position = UIHelper.GetPosition();
            SizeChangedEventHandler sizeChanged = null;

            // A window that has not been measured yet reports zero size, which would place it
            // wrongly, so repositioning waits for the first SizeChanged.
            if (ActualWidth == 0 || ActualHeight == 0)
            {
                sizeChanged = (s2, e2) =>
                                  {
                                      Reposition(position);
                                      SizeChanged -= sizeChanged;
                                      sizeChanged = null;
                                  };
            }

            EventHandler activated = null;
            // Both handlers remove themselves after running once so repeated clicks do not pile up
            // handlers. Activation drops the size handler only once the window has been measured.
            activated = (s1, e1) =>
                            {
                                Reposition(position);
                                Activated -= activated;
                                if (sizeChanged != null && ActualWidth != 0 && ActualHeight != 0)
                                {
                                    SizeChanged -= sizeChanged;
                                }
                            };

            if (sizeChanged != null)
            {
                SizeChanged += sizeChanged;
            }
            Activated += activated;

            Show();
            Activate();
        }

        private void Reposition(Point position)
        {
            var isChecked = WindowBehavior.GetIsAeroBorderEnabled(this);
            // Adds a margin of 10 between the window and the work-area edge when the Aero border
            // is enabled.
            double posSpacing = isChecked ? 10 : 0;
            var bounds = SystemParameters.WorkArea;
            var posY = bounds.Bottom - ActualHeight - posSpacing;
            var posX = bounds.Right - ActualWidth - posSpacing;

            // The window is centred horizontally on the click but clamped to the right edge.
            // Example: with work-area right 1920, width 300 and spacing 10, posX is 1610. A click
            // at X 1800 gives min(1650, 1610) = 1610, and a click at X 1000 gives 850.
            Left = Math.Min(position.X - ActualWidth / 2, posX);
            Top = posY;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            // Hide is queued on the dispatcher, so it runs after this override and the base
            // handler have returned.
            Dispatcher.BeginInvoke(new Action(() => Hide()));
            base.OnDeactivated(e);
        }

    }
}
