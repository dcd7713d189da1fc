namespace Obrotro.GroupPolicy.Utilities.ActiveDirectory
{
    /// <summary>
    /// The directory the policy editors work against; registered in the container by the GPEdit extension
    /// (ADScopeNode) so that views resolved from it can ask for it. No member is called by this assembly.
    /// </summary>
    public interface IActiveDirectoryService
    {
    }

    /// <summary>The directory of the domain the local computer belongs to.</summary>
    public sealed class LocalActiveDirectoryService : IActiveDirectoryService
    {
    }
}
