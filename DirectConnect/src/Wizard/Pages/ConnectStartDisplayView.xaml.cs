using System.Windows.Controls;

namespace DirectConnect.Wizard.Pages
{
    /// <summary>
    /// Page shown while ConnectStartDisplayWizard starts the display session.
    /// </summary>
    public partial class ConnectStartDisplayView : Page
    {
        public ConnectStartDisplayView()
        {
            InitializeComponent();
        }
    }
}
