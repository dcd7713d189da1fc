namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Which pages the setup wizard shows: all of them, only the connectivity checks, or only the install pages (Remote).
    /// </summary>
    public enum InstallerMode
    {
        Default,
        Connectivity,
        Remote
    }
}
