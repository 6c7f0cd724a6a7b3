using System;
using System.Collections.Generic;


namespace DirectConnect
{
    /// <summary>
    /// Represent wizard service, it provides a set of navigation interfaces to Wizard
    /// </summary>
    public interface IWizardService
    {
        /// <summary>
        /// Switches Wizard to specified wizard
        /// </summary>
        /// <param name="name">The name of Wizard to switch to.</param>
        /// <param name="args">Argument to pass.</param>
        void WizardTo(string name, object args);

        /// <summary>
        /// Switches Wizard to specified page
        /// </summary>
        /// <param name="name">The name of Wizard to switch to.</param>
        void WizardTo(string name);

        /// <summary>
        /// Go to specified page of Wizard
        /// </summary>
        void GoTo(string name, object args);

        /// <summary>
        /// Go to specified page of Wizard
        /// </summary>
        void GoTo(string name);

        /// <summary>
        /// Return name of current wizard page.
        /// </summary>
        string WizardName { get; }



        /// <summary>
        /// Opens a popup by its registered name; args reach IPopup.OnPopupEnter.
        /// </summary>
        void PopUp(string name, object args);
        void PopUp(string name);

        /// <summary>
        /// Returns the popup instances open under that name, possibly none.
        /// </summary>
        IEnumerable<object> GetPopup(string name);
    }

    /// <summary>
    /// Represent DC Wizard, it defines a set of interface for Wizard
    /// </summary>
    public interface IWizard
    {
        void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args);
        /// <summary>
        /// Returning false keeps the wizard on this page.
        /// </summary>
        bool OnWizardExiting(IWizardService service, WizardExitMethod method);
    }

    /// <summary>
    /// Represent wizard registration
    /// </summary>
    public interface IWizardRegistration
    {
        string Name { get; }
        Type ViewType { get; }
    }
}
