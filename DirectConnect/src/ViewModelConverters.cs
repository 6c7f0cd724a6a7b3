using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// Wraps a connected DCDevice of TrayViewModel.NetworkDevices into the DCDeviceViewModel that
    /// DCDeviceView binds to.
    /// </summary>
    public class DCDeviceViewModelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var device = value as DCDevice;
            return device != null ? new DCDeviceViewModel(device) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Wraps a DCRawDevice of TrayViewModel.HistoryDevices into the HistoryDeviceViewModel that
    /// HistoryDeviceView binds to.
    /// </summary>
    public class HistoryDeviceViewModelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var device = value as DCRawDevice;
            return device != null ? new HistoryDeviceViewModel(device) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
