namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// The icon a message dialog shows. Exclamation is the warning icon and Query the question icon.
    /// </summary>
    public enum MessageDialogIcon
    {
        None,
        Information,
        Question,
        Warning,
        Error,
        Exclamation = Warning,
        Query = Question
    }
}
