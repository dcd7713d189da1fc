using System.Windows;
using Obrotro.CloudServices.SetupTools.UI;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox
{
    /// <summary>
    /// SetupApplication dialog window
    /// </summary>
    public partial class SetupDialogWindow : WindowBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetupDialogWindow()
        {
            InitializeComponent();
            Loaded += (sender, e) => ShowButtons((DataContext as SetupDialogWindowModel)?.Buttons ?? MessageDialogButton.Ok);
        }

        /// <summary>
        /// Shows only the buttons of the requested set.
        /// </summary>
        private void ShowButtons(MessageDialogButton buttons)
        {
            OkButton.Visibility = buttons == MessageDialogButton.YesNo ? Visibility.Collapsed : Visibility.Visible;
            CancelButton.Visibility = buttons == MessageDialogButton.OkCancel ? Visibility.Visible : Visibility.Collapsed;
            YesButton.Visibility = NoButton.Visibility = buttons == MessageDialogButton.YesNo ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Accept(object sender, RoutedEventArgs e)
        {
            // OK and Yes return true from ShowDialog.
            DialogResult = true;
            Close();
        }

        private void Reject(object sender, RoutedEventArgs e)
        {
            // No and Cancel return false from ShowDialog.
            DialogResult = false;
            Close();
        }
    }
}
