namespace Obrotro.CloudServices.AgentHub.Api.CustomerSettings
{
    /// <summary>
    /// All individual setting operations (create or delete).
    /// </summary>
    public enum CustomerSettingAction
    {
        /// <summary>
        /// Values are implicit after CreatePath at 0.
        /// </summary>
        CreatePath = 0,
        SetValue,
        DeletePath,
        DeleteValue
    }
}
