namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// The buttons a message dialog shows.
    /// </summary>
    public enum MessageDialogButton
    {
        Ok,
        OkCancel,
        YesNo
    }
}
