/*
 * Passes IFile calls straight to System.IO.File; Copy with overwrite false throws if the
 * destination already exists.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions
{
    using System.IO;

    public class FileImpl : IFile
    {
        public void Delete(string path)
        {
            File.Delete(path);
        }

        public void Copy(string pathSrc, string pathDest, bool overwrite)
        {
            File.Copy(pathSrc, pathDest, overwrite);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
