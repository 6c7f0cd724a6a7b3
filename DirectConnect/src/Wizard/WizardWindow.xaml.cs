using System.Windows;
using System.Windows.Input;

namespace DirectConnect.Wizard
{
    /// <summary>
    /// The wizard's one window: WizardService sets the current page as Content and the command
    /// that steps back through its history.
    /// </summary>
    public partial class WizardWindow : Window
    {
        public static readonly DependencyProperty GoBackCommandProperty =
            DependencyProperty.Register("GoBackCommand", typeof(ICommand), typeof(WizardWindow));

        public WizardWindow()
        {
            InitializeComponent();
        }

        public ICommand GoBackCommand
        {
            get { return (ICommand)GetValue(GoBackCommandProperty); }
            set { SetValue(GoBackCommandProperty, value); }
        }
    }
}
