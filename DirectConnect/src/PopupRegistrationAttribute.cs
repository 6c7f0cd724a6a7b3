/*
 * Class attribute, allowed once per class, that records a popup name and its view type. Both
 * values are set only in the constructor.
 */
using System;

namespace DirectConnect
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PopupRegistrationAttribute : RegistrationAttribute, IPopupRegistration
    {
        public PopupRegistrationAttribute(string name, Type viewType)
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
