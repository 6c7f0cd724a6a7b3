/*
 * Code-behind for the general options page view; its constructor only loads the content defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Pritebex.Toolkit;

namespace DirectConnect.Options.Pages
{
    /// <summary>
    /// Interaction logic for GeneralOptionView.xaml
    /// </summary>
    public partial class GeneralOptionView : UserControl
    {
        public GeneralOptionView()
        {
            this.InitializeComponent();
        }
    }
}
