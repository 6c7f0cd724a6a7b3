/*
 * Class attribute, allowed once per class, that names a wizard page and its view type, as
 * ConnectStartDisplayWizard uses it. Both values are set only in the constructor.
 */
using System;

namespace DirectConnect
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class WizardRegistrationAttribute : RegistrationAttribute, IWizardRegistration
    {
        public WizardRegistrationAttribute(string name, Type viewType)
        {
            this.Name = name;
            this.ViewType = viewType;
        }

        public string Name
        {
            get;
            private set;
        }

        public Type ViewType
        {
            get;
            private set;
        }
    }
}
