/*
 * Code-behind for the device properties window; its constructor only loads the content defined in
 * XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Pritebex.DCWlan;


namespace DirectConnect
{
    /// <summary>
    /// Interaction logic for DCDevicePropertiesWindow.xaml
    /// </summary>
    public partial class DCDevicePropertiesWindow : Window
    {
        public DCDevicePropertiesWindow()
        {
            this.InitializeComponent();
        }
    }
}
