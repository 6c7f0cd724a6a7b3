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
        /// The XAML declares no content, so this control is empty.
        /// </summary>
        public HistoryDeviceView()
        {
            InitializeComponent();
        }
    }
}
