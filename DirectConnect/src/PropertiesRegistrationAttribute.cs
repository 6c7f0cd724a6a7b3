/*
 * Declares the attribute a device properties page class carries, holding its category name and
 * view type; a class can carry only one, and it also counts as a RegistrationAttribute.
 */
using System;

namespace DirectConnect
{
    /// <summary>
    /// Marks a device properties page shown with ViewType; pages sort by OrderIndex.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PropertiesRegistrationAttribute : RegistrationAttribute, IPropertiesRegistration
    {
        public PropertiesRegistrationAttribute(string category, Type viewType)
        {
            Category = category;
            ViewType = viewType;
        }

        /// <summary>
        /// Category and ViewType can only be set through the constructor's positional arguments.
        /// </summary>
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

        /// <summary>
        /// The public setter lets this be given as a named argument, as in OrderIndex = 0 on the
        /// General page; when left out it is 0.
        /// </summary>
        public int OrderIndex
        {
            get;
            set;
        }
    }
}
