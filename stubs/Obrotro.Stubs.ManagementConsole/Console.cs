// Stand-in for the MMC 3.0 managed snap-in SDK (Microsoft.ManagementConsole.Advanced.Console and MessageBoxParameters):
// the console shows the snap-in's dialogs modally, as mmc.exe does over its main window.
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    /// <summary>The text, buttons and icon of a console message box.</summary>
    public sealed class MessageBoxParameters
    {
        public string Caption { get; set; }

        public string Text { get; set; }

        public MessageBoxButtons Buttons { get; set; } = MessageBoxButtons.OK;

        public MessageBoxIcon Icon { get; set; } = MessageBoxIcon.None;

        public MessageBoxDefaultButton DefaultButton { get; set; } = MessageBoxDefaultButton.Button1;
    }
}

namespace Microsoft.ManagementConsole.Advanced
{
    /// <summary>The console a snap-in runs in.</summary>
    public class Console
    {
        /// <summary>The scope node the console shows; a view changes it through SelectScopeNode.</summary>
        public ScopeNode SelectedScopeNode { get; set; }

        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog();
        }

        public DialogResult ShowDialog(CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }

        public DialogResult ShowDialog(MessageBoxParameters parameters)
        {
            return MessageBox.Show(parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon, parameters.DefaultButton);
        }
    }
}
