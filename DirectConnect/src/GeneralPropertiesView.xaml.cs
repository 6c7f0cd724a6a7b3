using System.Windows.Controls;
using Pritebex.DCWlan;
using Pritebex.Toolkit;

namespace DirectConnect
{
    public partial class GeneralPropertiesView : UserControl
    {
        public GeneralPropertiesView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// The device properties page "General": what the DCDevice holds. The view reads it through
    /// Device, whose own PropertyChanged keeps the page current.
    /// </summary>
    [PropertiesRegistration("General", typeof(GeneralPropertiesView), OrderIndex = 0)]
    public class GeneralPropertiesViewModel : ObservableObject
    {
        public GeneralPropertiesViewModel(DCDevice device)
        {
            Device = device;
        }

        public DCDevice Device
        {
            get;
            private set;
        }
    }
}
