/*
 * Opens and tracks wizard pages in a single WizardWindow, and also manages separate popup windows.
 * At construction, reflection maps each registered name to a view type and a view-model type.
 * Creating a page or popup makes both objects, calls the view model's enter hook, then sets it as
 * DataContext. A stack of name and argument records is the page history behind the window's GoBack
 * command. Exit hooks on view models can veto leaving a page or closing a window, and open popups
 * are kept in a list until they close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Pritebex.Toolkit;
using DirectConnect.Wizard;

namespace DirectConnect
{
    public class WizardService : IWizardService
    {
        /// <summary>
        /// One history entry: the name and arguments needed to recreate a page when going back.
        /// </summary>
        private class WizardOperation
        {
            public WizardOperation(string name, object args)
            {
                Name = name;
                Arguments = args;
            }

            public string Name { get; private set; }

            public object Arguments { get; private set; }
        }

        private class WizardDefine : ViewViewModelDefine
        {
            public WizardDefine(Type viewType, Type viewModelType)
                : base(viewType, viewModelType)
            {
            }

            /// <summary>
            /// The enter hook runs before DataContext is set, so the view model already has its
            /// arguments when bindings first evaluate.
            /// </summary>
            public FrameworkElement CreateWizard(WizardService service, WizardEnterMethod method, object args)
            {
                FrameworkElement wizard = (FrameworkElement)Activator.CreateInstance(ViewType);
                object dataContext = Activator.CreateInstance(ViewModelType);
                IWizard iWizard = dataContext as IWizard;
                if (iWizard != null)
                {
                    iWizard.OnWizardEnter(service, method, args);
                }
                wizard.DataContext = dataContext;
                return wizard;
            }
        }

        private class PopupDefine : ViewViewModelDefine
        {
            public PopupDefine(Type viewType, Type viewModelType)
                : base(viewType, viewModelType)
            {
            }

            public Window CreatePopup(WizardService service, object args)
            {
                Window popup = (Window)Activator.CreateInstance(ViewType);
                object dataContext = Activator.CreateInstance(ViewModelType);
                IPopup iPopup = dataContext as IPopup;
                if (iPopup != null)
                {
                    iPopup.OnPopupEnter(args);
                }
                popup.DataContext = dataContext;
                return popup;
            }
        }

        readonly Dictionary<string, WizardDefine> _wizardTypes = new Dictionary<string, WizardDefine>();
        /// <summary>
        /// The top entry is the page now shown, and the entries below it are what GoBack returns
        /// to.
        /// </summary>
        readonly Stack<WizardOperation> _wizardOperations = new Stack<WizardOperation>();
        readonly Dictionary<string, PopupDefine> _popupTypes = new Dictionary<string, PopupDefine>();
        /// <summary>
        /// Holds open popups so GetPopup can find them by name. Each is removed when it closes.
        /// </summary>
        readonly List<Window> _popups = new List<Window>();
        /// <summary>
        /// Created on demand by GetWizardWindow and set to null once the window has closed.
        /// </summary>
        WizardWindow _wizardWindow;

        public WizardService()
        {
            ImportDefines();
        }

        /// <summary>
        /// Register our defines
        /// </summary>
        private void ImportDefines()
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            IEnumerable<Registration> registrations = Registration.Scan<RegistrationAttribute>(thisAssembly);
            foreach (Registration registration in registrations)
            {
                object[] attributes = registration.Attributes;
                foreach (object attribute in attributes)
                {
                    if (attribute is IWizardRegistration)
                    {
                        IWizardRegistration iWizard = (IWizardRegistration)attribute;
                        // Dictionary.Add throws on a duplicate name, so two registrations with the
                        // same name make the constructor fail.
                        _wizardTypes.Add(iWizard.Name, new WizardDefine(iWizard.ViewType, registration.Type));
                    }
                    // Both checks run, so one attribute can register a page and a popup together.
                    if (attribute is IPopupRegistration)
                    {
                        IPopupRegistration iPopup = (IPopupRegistration)attribute;
                        _popupTypes.Add(iPopup.Name, new PopupDefine(iPopup.ViewType, registration.Type));
                    }
                }
            }
        }

        /// <summary>
        /// If the name matches the current page, that page is only re-entered. Otherwise the
        /// current page exits with the Wizard method, which keeps history, and the new page is
        /// pushed on top.
        /// </summary>
        public void WizardTo(string name, object args)
        {
            if (TryUpdateCurrentWizard(name, args))
            {
                return;
            }

            ExitCurrentWizard(WizardExitMethod.Wizard);
            EnterNewWizard(WizardEnterMethod.Wizard, name, args);

            // Example: WizardTo(null) clears the old page, EnterNewWizard returns false without
            // showing anything, and the empty window is closed here.
            if (_wizardWindow != null && _wizardWindow.Content == null)
            {
                _wizardWindow.Close();
            }
        }

        public void WizardTo(string name)
        {
            WizardTo(name, null);
        }

        /// <summary>
        /// Exits with Go, which clears all history. The new page becomes the only entry, so GoBack
        /// is disabled.
        /// </summary>
        public void GoTo(string name, object args)
        {
            if (TryUpdateCurrentWizard(name, args))
            {
                return;
            }

            ExitCurrentWizard(WizardExitMethod.Go);
            EnterNewWizard(WizardEnterMethod.Go, name, args);
        }

        public void GoTo(string name)
        {
            GoTo(name, null);
        }

        public string WizardName
        {
            get
            {
                if (_wizardOperations.Count > 0)
                {
                    return _wizardOperations.Peek().Name;
                }
                return null;
            }
        }

        /// <summary>
        /// Go back to previous.
        /// </summary>
        void WizardGoBack(object parameter)
        {
            // Example: with the stack [A, B] and B on top, exiting pops B, leaving [A]. The pop
            // here takes A, leaving []. EnterNewWizard recreates A with its saved arguments and
            // pushes it, giving [A].
            if (ExitCurrentWizard(WizardExitMethod.GoBack))
            {
                WizardOperation operation = _wizardOperations.Pop();
                EnterNewWizard(WizardEnterMethod.GoBack, operation.Name, operation.Arguments);
            }
        }

        bool CanWizardGoBack(object parameter)
        {
            // Needs at least two entries: the current page and one to go back to.
            return _wizardOperations.Count > 1;
        }

        public bool EnterNewWizard(WizardEnterMethod method, string name, object args)
        {
            // A null name is ignored here, while an unknown name throws below.
            if (name == null)
            {
                return false;
            }

            WizardDefine def = null;
            if (_wizardTypes.TryGetValue(name, out def))
            {
                FrameworkElement newWizard = def.CreateWizard(this, method, args);
                ShowWizard(newWizard);

                WizardOperation operation = new WizardOperation(name, args);
                // Pushed only after the page is created and shown, so history holds only pages
                // that were actually built.
                _wizardOperations.Push(operation);
                RaiseWizardCanExecuteGoBackChanged();
            }
            else
            {
                throw new InvalidOperationException(string.Format("Unable to create wizard {0}.", name));
            }
            return true;
        }

        /// <summary>
        /// Enter the same wizard ? then update the existing ONLY.
        /// </summary>
        /// <returns></returns>
        public bool TryUpdateCurrentWizard(string name, object args)
        {
            // Only the top entry's name is compared.
            if (_wizardOperations.Count == 0)
            {
                return false;
            }

            WizardOperation operation = _wizardOperations.Peek();
            if (operation.Name.Equals(name))
            {
                Logging.Warn("We have on the wizard {0} already.", operation.Name);
                // With no window the call still counts as handled, so nothing is shown and no
                // history entry is added.
                if (_wizardWindow == null)
                {
                    return true;
                }

                FrameworkElement wizard = (FrameworkElement)_wizardWindow.Content;
                IWizard iWizard = (IWizard)wizard.DataContext;
                // The page is reused: its view model gets an exit and then an enter with the new
                // args. The exit hook's return value does not stop the update.
                iWizard.OnWizardExiting(this, WizardExitMethod.Wizard);
                iWizard.OnWizardEnter(this, WizardEnterMethod.Wizard, args);
                _wizardWindow.Show();
                _wizardWindow.Activate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exit the current wizard.
        /// note: return false if current wizard will prevent from wizarding.
        /// </summary>
        private bool ExitCurrentWizard(WizardExitMethod method)
        {
            // Nothing to exit
            if (_wizardOperations.Count == 0)
            {
                return false;
            }

            // Current wizard window has been destoryed
            if (_wizardWindow == null)
            {
                return true;
            }

            // Current Wizard has been destoryed
            FrameworkElement activePage = (FrameworkElement)_wizardWindow.Content;
            if (activePage == null)
            {
                return true;
            }

            // Ask for the permission
            IWizard oldWizard = activePage.DataContext as IWizard;
            // A false from the page's exit hook vetoes the move. A view model that is not an
            // IWizard cannot veto.
            if (oldWizard != null && !oldWizard.OnWizardExiting(this, method))
            {
                Logging.Warn("The current wizard {0} prevent from wizarding to next wizard.", activePage.Name);
                return false;
            }

            // Clear current dependency
            activePage.DataContext = null;
            // Clearing Content and DataContext detaches the old page and view model before the
            // next one is shown.
            _wizardWindow.Content = null;

            // Take a look
            if (method == WizardExitMethod.GoBack)
            {
                _wizardOperations.Pop();
                RaiseWizardCanExecuteGoBackChanged();
            }
            else if (method == WizardExitMethod.Go || method == WizardExitMethod.Close)
            {
                _wizardOperations.Clear();
                RaiseWizardCanExecuteGoBackChanged();
            }

            return true;
        }

        private void ShowWizard(FrameworkElement wizard)
        {
            // Reuses the open window or creates a new one.
            Window wizardWindow = GetWizardWindow();
            wizardWindow.Content = wizard;
            wizardWindow.Show();
            wizardWindow.Activate();
        }

        private void RaiseWizardCanExecuteGoBackChanged()
        {
            // Without a window there is no command to refresh. The cast relies on GetWizardWindow
            // having created a DelegateCommand.
            if (_wizardWindow != null)
            {
                ((DelegateCommand<object>)_wizardWindow.GoBackCommand).RaiseCanExecuteChanged();
            }
        }

        public Window GetWizardWindow()
        {
            if (_wizardWindow != null)
            {
                return _wizardWindow;
            }

            _wizardWindow = new WizardWindow();
            // Binds the window's GoBack command to this service's history.
            _wizardWindow.GoBackCommand = new DelegateCommand<object>(WizardGoBack, CanWizardGoBack);
            _wizardWindow.Closing += WizardWindow_Closing;
            _wizardWindow.Closed += WizardWindow_Closed;
            return _wizardWindow;
        }

        void WizardWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing the window is an exit with Close, so a page that vetoes the exit also
            // cancels the close.
            e.Cancel = !ExitCurrentWizard(WizardExitMethod.Close);
        }

        void WizardWindow_Closed(object sender, EventArgs e)
        {
            // Handlers and the command are detached and the field is cleared, so the next
            // GetWizardWindow builds a new window.
            _wizardWindow.Closing -= WizardWindow_Closing;
            _wizardWindow.Closed -= WizardWindow_Closed;
            _wizardWindow.GoBackCommand = null;
            _wizardWindow = null;
            EfficientGC.Collect();
        }

        public void PopUp(string name, object args)
        {
            // Unlike EnterNewWizard, a null name throws here.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            PopupDefine def = null;
            if (_popupTypes.TryGetValue(name, out def))
            {
                ShowPopup(name, def, args);
            }
            else
            {
                throw new InvalidOperationException(string.Format("Unable to create Popup {0}.", name));
            }
        }

        public void PopUp(string name)
        {
            PopUp(name, null);
        }

        public IEnumerable<object> GetPopup(string name)
        {
            // Matches the Name set in ShowPopup. PopUp never checks for an open popup with that
            // name, so several can be returned.
            return _popups.Where(p => p.Name == name).Select(p => (object)p);
        }

        private void ShowPopup(string name, PopupDefine pd, object args)
        {
            Window popup = pd.CreatePopup(this, args);
            // The name is set so GetPopup can find the window later.
            popup.Name = name;
            popup.Closing += Popup_Closing;
            popup.Closed += Popup_Closed;
            _popups.Add(popup);
            popup.Show();
            popup.Activate();
        }

        void Popup_Closing(object sender, CancelEventArgs e)
        {
            Window popup = (Window)sender;
            IPopup iPopup = popup.DataContext as IPopup;
            if (iPopup != null)
            {
                // The view model can veto closing. Without an IPopup, the close goes ahead.
                e.Cancel = !iPopup.OnPopupExiting();
            }
        }

        void Popup_Closed(object sender, EventArgs e)
        {
            Window popup = (Window)sender;
            popup.Closing -= Popup_Closing;
            popup.Closed -= Popup_Closed;
            popup.DataContext = null;
            // With its handlers and DataContext detached and the window removed from the list,
            // this service keeps no reference to it after it closes.
            _popups.Remove(popup);
            EfficientGC.Collect();
        }
    }
}
