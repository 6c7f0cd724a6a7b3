using System.Windows;
using System.Windows.Controls;

namespace DirectConnect.Options
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : Window
    {
        /// <summary>
        /// The constructor only loads XAML, and DataContext is assigned by the creator.
        /// </summary>
        public OptionsWindow()
        {
            this.InitializeComponent();
        }
    }
}
