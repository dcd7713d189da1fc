namespace Obrotro.CloudServices.AgentHub.Api.CustomerSettings
{
    /// <summary>
    /// Customer setting types. At the moment only Windows Registry is supported. Future might have DataBase, System properties, etc
    /// </summary>
    public enum CustomerSettingType
    {
        /// <summary>
        /// Only value, at zero.
        /// </summary>
        WinRegistry = 0
    }
}
