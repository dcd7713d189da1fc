/*
 * Abstracts file deletion, copying with an overwrite flag, and existence checks.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions
{
    public interface IFile
    {
        void Delete(string path);

        void Copy(string pathSrc, string pathDest, bool overwrite);

        bool Exists(string path);
    }
}
