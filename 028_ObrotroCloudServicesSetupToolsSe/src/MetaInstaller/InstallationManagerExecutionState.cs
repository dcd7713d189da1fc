/*
 * Lists the installation manager phases: none, install, rollback and their completed states.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{
    public enum InstallationManagerExecutionState
    {
        None,
        Install,
        InstallComplete,
        Rollback,
        RollbackComplete
    }
}
