/*
 * Names each application settings page as a zero-based value, from Name at 0 through
 * ContentLocation at 14.
 */
namespace Obrotro.XenApp.Commands
{
    public enum AppPage
    {      
        Name,
        Location,
        Servers,
        Accounts,
        ShortcutPresentation,
        AccessControl,
        ContentRedirection,
        Limits,
        ClientOptions,
        Appearance,
        StreamingLocation,
        AlternateProfiles,
        OfflineAccess,
        UserPrivilege,
        ContentLocation
    }
}
