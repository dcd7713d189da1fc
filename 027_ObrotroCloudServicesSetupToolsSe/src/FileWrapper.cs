/*
 * Implements IFileWrapper by returning a file's whole text via File.ReadAllText.
 */
using System.IO;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    public class FileWrapper : IFileWrapper
    {
        public string ReadAllText(string filePath) => File.ReadAllText(filePath);
    }
}
