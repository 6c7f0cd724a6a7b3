/*
 * Builds the pages and the display name for the properties window of one DCDevice. ImportPages
 * scans this assembly for classes marked with PropertiesRegistrationAttribute and sorts them by
 * the attribute's OrderIndex. For each one, CreatePage creates a view model from the device and a
 * view of the attribute's ViewType, and sets that view model as the view's DataContext.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DirectConnect
{
    public class DCDevicePropertiesWindowModel
        : PageableWindowModel
    {
        readonly Pritebex.DCWlan.DCDevice _device;

        public DCDevicePropertiesWindowModel(Pritebex.DCWlan.DCDevice device)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            _device = device;
        }

        public string FriendlyDeviceName
        {
            get
            {
                // A friendlyName that is null or empty falls back to the raw name.
                if (!string.IsNullOrEmpty(_device.friendlyName))
                    return _device.friendlyName;
                return _device.name; 
            }
        }

        protected override object[] ImportPages()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var results = Registration.Scan<PropertiesRegistrationAttribute>(assembly)
                .OrderBy(result => ((IPropertiesRegistration)result.Attributes.First()).OrderIndex)
                .Select(result => CreatePage(result));

            return results.ToArray();
        }

        private object CreatePage(Registration registration)
        {
            // Each registered class needs a public constructor that takes the device; if it has
            // none, Activator throws MissingMethodException.
            var viewModel = Activator.CreateInstance(registration.Type, _device);
            var attribute = registration.Attributes.First() as IPropertiesRegistration; 
            var view = (FrameworkElement)Activator.CreateInstance(attribute.ViewType); 
            view.DataContext = viewModel;
            return view;
        }
    }
}
