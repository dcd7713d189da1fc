// Stand-in helper (no Windows counterpart): the folder where the Windows stand-ins keep their state
// (event logs, the service table and service process ids), so that separate processes share it.
using System;
using System.IO;

namespace Obrotro.Stubs.Windows
{
    internal static class StubState
    {
        /// <summary>Environment variable that names the state folder.</summary>
        public const string FolderVariable = "OBROTRO_WINDOWS_STATE_DIR";

        public static string Folder(string name)
        {
            var root = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "obrotro-windows");
            }

            var folder = Path.Combine(root, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string SafeFileName(string name)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }

            return name;
        }
    }
}
