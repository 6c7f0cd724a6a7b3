/*
 * Keeps at most one window with its view model. Build creates both by type, sets the view model as
 * DataContext and listens for Closed. Closing unloads the view model and clears View, so Build can
 * run again.
 */
using System;
using System.Windows;
using Pritebex.Toolkit;

namespace DirectConnect
{
    public class WindowViewModelManager
    {
        public void Build<TWindow, TViewModel>(params object[] args)
            where TWindow : Window
        {
            if (View != null)
                throw new InvalidOperationException("There is a window be managed already.");

            var newView = Activator.CreateInstance<TWindow>();
            // args must match a TViewModel constructor, or Activator throws.
            var newViewModel = Activator.CreateInstance(typeof(TViewModel), args);
            newView.DataContext = newViewModel;
            View = newView;
            View.Closed += Window_Closed;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Read before DataContext is cleared below, or the view model could not be unloaded.
            var viewModel = View.DataContext as IUnloadable;
            View.Closed -= Window_Closed;
            View.DataContext = null;
            if (viewModel != null)
                viewModel.Unload();
            // With View null, IsInvalid turns true and Show and Close return false.
            View = null;
            EfficientGC.Collect();
        }

        public Window View
        {
            get;
            private set;
        }

        public bool IsInvalid { get { return View == null; } }

        public bool Show()
        {
            if (View == null)
                return false;
            View.Show();
            View.Activate();
            return true;
        }

        public bool Close()
        {
            if (View == null)
                return false;
            View.Close();
            return true;
        }
    }
}
