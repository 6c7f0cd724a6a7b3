using System;
using System.Windows;
using Pritebex.DCWiFiDisplay;

namespace DirectConnect
{
    public partial class SettingsBox : Window
    {
        public SettingsBox()
        {
            InitializeComponent();

            Activated += new EventHandler(SettingsBox_Activated);
        }

        /// <summary>
        /// DataContext is read at activation rather than in the constructor, where it may still be
        /// unset. The close handler is added once, at the first activation with a view model.
        /// </summary>
        private void SettingsBox_Activated(object sender, EventArgs e)
        {
            var vm = this.DataContext as SettingsBoxModel;
            if (vm != null)
            {
                Activated -= SettingsBox_Activated;
                vm.RequestClose += (source, args) =>
                    {
                        Close();
                    };
            }
        }
    }
}
