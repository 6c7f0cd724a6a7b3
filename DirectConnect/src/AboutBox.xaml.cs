/*
 * Code-behind for the About window; it only loads its XAML-defined content.
 */
using System.Windows;

using Pritebex.Toolkit;

namespace DirectConnect
{
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            this.InitializeComponent();
        }
    }
}
