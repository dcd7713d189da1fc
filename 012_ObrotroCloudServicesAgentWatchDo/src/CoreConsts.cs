/*
 * Executable file names for the bootstrapper, components and prerequisites installers, shared
 * within the assembly.
 */
namespace Obrotro.CloudServices.AgentWatchDog
{
    internal static class CoreConsts
    {
        internal const string BootstrapperExeName = "cwcconnector.exe";
        internal const string ComponentsExeName = "cwcconnectorcomponents.exe";
        internal const string PrerequisitesExeName = "cwcconnectorprerequisites.exe";
    }
}
