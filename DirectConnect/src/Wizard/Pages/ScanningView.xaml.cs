/*
 * Code-behind for the scanning page: a checkbox holds the device-type filter in its Tag while
 * checked and clears it when unchecked.
 */
using System.Windows;
using System.Windows.Controls;
namespace DirectConnect.Wizard.Pages
{
    public partial class ScanningView : Page
    {
        /// <summary>
        /// We should filter these 2 device types for forcasting & direct display.
        /// </summary>
        const string DEVICE_TYPES_FILTER = "DC_MediaDevice|DC_DirectDisplay";

        public ScanningView()
        {
            InitializeComponent();
        }

        private void CheckBoxDeviceTypesFilter_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            // The Tag holds the pipe-separated filter only while the box is checked, and is null
            // otherwise.
            checkBox.Tag = DEVICE_TYPES_FILTER;
        }

        private void CheckBoxDeviceTypesFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            checkBox.Tag = null;
        }
    }
}
