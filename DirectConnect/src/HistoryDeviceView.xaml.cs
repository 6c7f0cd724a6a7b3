using System.Windows;
using System.Windows.Controls;
using Pritebex.Toolkit;
using Pritebex.DCWiFiDisplay;
using System.Windows.Threading;

using System.Xml.Serialization;

namespace DirectConnect
{
    /// <summary>
    /// Interaction logic for HistoryDeviceView.xaml
    /// </summary>
    public partial class HistoryDeviceView : UserControl
    {

        /// <summary>
        /// The XAML shows the device and its commands; DataContext is a HistoryDeviceViewModel.
        /// </summary>
        public HistoryDeviceView()
        {
            InitializeComponent();
        }
    }
}
