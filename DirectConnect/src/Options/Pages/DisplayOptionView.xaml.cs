/*
 * Code-behind that only builds the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace DirectConnect.Options.Pages
{
    public partial class DisplayOptionView : UserControl
    {
        public DisplayOptionView()
        {
            InitializeComponent();
        }
    }
}
