/*
 * Actions on customer setting paths and values; Undefined sits at int.MaxValue.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient.CustomerSettings
{
    public enum CustomerSettingAction
    {
        CreatePath,
        SetValue,
        DeletePath,
        DeleteValue,
        Undefined = int.MaxValue,
    }
}
