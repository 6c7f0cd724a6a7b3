using System.Windows.Controls;

namespace DirectConnect
{
    /// <summary>
    /// Interaction logic for DCDeviceView.xaml
    /// </summary>
    public partial class DCDeviceView : UserControl
    {
        public DCDeviceView()
        {
            // Loads the XAML markup. Without this call the control has no content.
            this.InitializeComponent();
        }
    }
}
