/*
 * Interface with one method that returns a file's full text from its path.
 */
namespace Obrotro.CloudServices.SetupTools.Setup
{
    public interface IFileWrapper
    {
        string ReadAllText(string filePath);
    }
}
