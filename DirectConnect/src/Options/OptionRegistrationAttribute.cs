/*
 * Marks an option page's view model class. Category and ViewType are fixed at construction, and
 * the settable OrderIndex decides the page's position when OptionsWindowModel sorts the scanned
 * registrations.
 */
using System;
namespace DirectConnect.Options
{
    /// <summary>
    /// Only one per class is allowed, which fits the window model reading just the first attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class OptionRegistrationAttribute: RegistrationAttribute, OptionRegistration
    {
        public OptionRegistrationAttribute(string category, Type viewType)
        {
            Category = category;
            ViewType = viewType;
        }

        public string Category
        {
            get;
            private set;
        }

        public Type ViewType
        {
            get;
            private set;
        }

        public int OrderIndex
        {
            get;
            set;
        }
    }
}
