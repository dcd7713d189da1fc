namespace Obrotro.Common.Commands
{
    internal interface IRadeProfileServices
    {
        /// <summary>
        /// Load a profile from fileName.
        /// </summary>
        /// <param name="fileName">File of a profile, should be on a UNC network share.</param>
        RadeProfile LoadProfile(string fileName);
    }
}
