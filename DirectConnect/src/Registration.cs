/*
 * Finds classes that carry a given registration attribute and pairs each class with those
 * attributes; the properties and options window models use Scan to find their pages. Nil is a
 * sealed class with only a private constructor, and ViewViewModelDefine holds a view type and a
 * view model type.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace DirectConnect
{
    public sealed class Nil {
        private Nil() { }
    }

    public class Registration
    {
        public Type Type
        {
            get;
            private set;
        }

        public object[] Attributes
        {
            get;
            private set;
        }

        /// <summary>
        /// Results are produced lazily, as they are consumed, in the order GetTypes returns types
        /// for each assembly, so callers sort them. Inherited attributes are not counted, and a
        /// ReflectionTypeLoadException from GetTypes surfaces during enumeration.
        /// </summary>
        public static IEnumerable<Registration> Scan<TAttribute>(params Assembly[] assemblies)
            where TAttribute : RegistrationAttribute
        {
            var attributeType = typeof(TAttribute);
            foreach (var assembly in assemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    // Interfaces, structs and enums are skipped; abstract classes still pass.
                    if (!type.IsClass)
                        continue;

                    var attributes = type.GetCustomAttributes(attributeType, false);
                    if (attributes.Length > 0)
                    {
                        yield return new Registration() { Type = type, Attributes = attributes };
                    }
                }
            }
        }
    }

    public class ViewViewModelDefine
    {
        public ViewViewModelDefine(Type viewType, Type viewModelType)
        {
            ViewType = viewType;
            ViewModelType = viewModelType;
        }
    
        public Type ViewType
        {
            get;
            private set;
        }

        public Type ViewModelType
        {
            get;
            private set;
        }
    }
}
