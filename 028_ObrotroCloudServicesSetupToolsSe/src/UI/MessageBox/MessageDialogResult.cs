/*
 * Possible answers from a message dialog: yes, no or none.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox
{
    public enum MessageDialogResult
    {
        Yes,
        No,
        None
    }
}
