/*
 * Creates new process wrappers, or looks up running processes by name.
 */
namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
    public interface IProcessWrapperFactory
    {
        IProcessWrapper Create();
        IProcessWrapper[] GetProcessesByName(string name);
    }
}
