/*
 * Keeps a single options window. Show creates the window with a fresh OptionsWindowModel on first
 * use, and later calls only show and activate it. When the window closes, the model is unloaded
 * and the reference is cleared, so the next Show builds a new window.
 */
using Pritebex.Toolkit;
using System;
using System.Windows;

using DirectConnect.Options;

namespace DirectConnect
{
    public class OptionsService : IOptionsService
    {
        private Window _optionsWindow;

        public void Show()
        {
            if (_optionsWindow == null)
            {
                var model = new OptionsWindowModel();
                _optionsWindow = new OptionsWindow();
                _optionsWindow.DataContext = model;
                _optionsWindow.Closed += OptionsWindow_Closed;
            }

            // Must call even the window might already be opened
            _optionsWindow.Show();
            // Activate brings a window that is already open to the front.
            _optionsWindow.Activate();
        }

        // handle window closing. Release all resources.
        private void OptionsWindow_Closed(object sender, EventArgs e)
        {
            // The handler is unhooked and DataContext cleared before Unload, so the closed window
            // no longer refers to the model.
            var model = _optionsWindow.DataContext as IUnloadable;
            _optionsWindow.Closed -= OptionsWindow_Closed;
            _optionsWindow.DataContext = null;
            if (model != null)
            {
                model.Unload();
            }
            _optionsWindow = null;
            EfficientGC.Collect();
        }

        public bool IsActive
        {
            get { return _optionsWindow != null && _optionsWindow.IsActive; }
        }
    }
}
