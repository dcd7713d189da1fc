/*
 * Deletes paths, lists their access rules and reads their content, taking each path as a root plus
 * a relative part and reporting the outcome as a FileSystemApiResult whose Message is a list of
 * objects. Every public method first resolves the path through CombineWithinRoot, which refuses
 * paths that land outside a non-empty root. Results start as Success; any exception is caught and
 * turned into Error with one message string of the form "ExceptionType : message.".
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// Class FileSystemHelper.
    /// </summary>
    public static class FileSystemHelper
    {
        /// <summary>
        /// Compares fully resolved forms so that .. segments or an absolute path cannot leave the
        /// root. Both sides get exactly one trailing separator before the prefix test, so root
        /// C:\data accepts C:\data\logs but rejects C:\data2, and a path ..\other resolving to
        /// C:\other\ throws. With an empty root no check is made and the combined path is returned
        /// as is.
        /// </summary>
        private static string CombineWithinRoot(string rootPath, string path)
        {
            string fullPath = Path.Combine(rootPath, path);
            if (string.IsNullOrEmpty(rootPath))
            {
                return fullPath;
            }

            // An empty path resolves to the root itself, C:\data\, which passes the prefix test.
            string root = Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string resolved = Path.GetFullPath(fullPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!resolved.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The path is outside the root path.");
            }

            // The combined path is returned as built, not its normalized form.
            return fullPath;
        }

        /// <summary>
        /// Deletes the specified root path.
        /// </summary>
        /// <param name="rootPath">The root path.</param>
        /// <param name="path">The path.</param>
        /// <returns>FileSystemApiResult.</returns>
        public static FileSystemApiResult Delete(string rootPath = "", string path = "")
        {
            var result = new FileSystemApiResult { OperationResult = FileSystemOperationResult.Success };
            try
            {
                string fullPath = CombineWithinRoot(rootPath, path);
                // GetAttributes throws when the path is missing, so deleting a nonexistent path
                // reports Error.
                bool isFile = !File.GetAttributes(fullPath).HasFlag(FileAttributes.Directory);

                if (isFile)
                {
                    File.Delete(fullPath);
                }
                else
                {
                    // Directories are removed together with everything inside them, because
                    // recursive is true.
                    Directory.Delete(fullPath, true);
                }

                // Success carries a null Message rather than an empty list.
                result.Message = null;
                return result;
            }
            catch (Exception exc)
            {
                result.OperationResult = FileSystemOperationResult.Error;
                // The text includes the exception's full type name, e.g.
                // System.IO.FileNotFoundException : <message>.
                result.Message = new List<object>
                {
                    $"{exc.GetType()} : {exc.Message}."
                };
                return result;
            }
        }

        /// <summary>
        /// Lists the permissions.
        /// </summary>
        /// <param name="rootPath">The root path.</param>
        /// <param name="path">The path.</param>
        /// <returns>FileSystemApiResult.</returns>
        public static FileSystemApiResult ListPermissions(string rootPath = "", string path = "")
        {
            var result = new FileSystemApiResult { OperationResult = FileSystemOperationResult.Success };
            IList<object> returnValues = new List<object>();
            try
            {
                string fullPath = CombineWithinRoot(rootPath, path);
                var dirInfo = new DirectoryInfo(fullPath);
                // Both explicit and inherited rules are returned, with identities expressed as
                // account names rather than security identifiers.
                var permissionsCollection = dirInfo.GetAccessControl().GetAccessRules(true, true, typeof(NTAccount));

                // Each access rule becomes one FileSystemPermission, with allow or deny and the
                // rights flags rendered as their enum names.
                foreach (FileSystemAccessRule permission in permissionsCollection)
                {
                    returnValues.Add(new FileSystemPermission
                    {
                        PermissionType = permission.AccessControlType.ToString(),
                        User = permission.IdentityReference.Value,
                        AccessType = permission.FileSystemRights.ToString(),
                        Inherited = permission.IsInherited
                    });
                }
                result.Message = returnValues;
                return result;
            }
            catch (Exception exc)
            {
                result.OperationResult = FileSystemOperationResult.Error;
                result.Message = new List<object>
                {
                    $"{exc.GetType()} : {exc.Message}."
                };
                return result;
            }
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <param name="rootPath">The root path.</param>
        /// <param name="path">The path.</param>
        /// <param name="isBinary">if set to <c>true</c> [is binary].</param>
        /// <param name="maxSize">Max size of megabytes to be read from the file</param>
        /// <returns>Task&lt;FileSystemApiResult&gt;.</returns>
        public static async Task<FileSystemApiResult> GetContent(string rootPath = "", string path = "", bool isBinary = false, int maxSize=1)
        {
            var result = new FileSystemApiResult { OperationResult = FileSystemOperationResult.Success };
            try
            {
                string fullPath = CombineWithinRoot(rootPath, path);
                // GetAttributes throws for a missing path, so that case is reported as Error
                // before anything is read.
                bool isFolder = File.GetAttributes(fullPath).HasFlag(FileAttributes.Directory);

                if (isFolder)
                {
                    // A folder yields its files first, then its subdirectories, as path strings;
                    // nothing inside the subfolders is listed.
                    var files = new List<string>(Directory.GetFiles(fullPath));
                    var directories = new List<string>(Directory.GetDirectories(fullPath));
                    result.Message = new List<object>(files.Concat(directories).ToList());
                }
                else
                {
                    // With the default maxSize of 1 this gives 1 * 1024 * 1024 = 1,048,576.
                    var maxFileSize = maxSize * 1024 * 1024;

                    var fileInfo =new FileInfo(fullPath);

                    if (!isBinary)
                    {
                        // Only files longer than the limit take the line-by-line path; smaller
                        // ones are read whole further down.
                        if (fileInfo.Length > maxFileSize)
                        {
                            var sb = new StringBuilder();
                            using (var fs = File.Open(fullPath, FileMode.Open, FileAccess.Read))
                            using (var bs = new BufferedStream(fs))
                            using (var sr = new StreamReader(bs))
                            {
                                string line;
                                // ReadLine drops line terminators and Append adds none, so the
                                // returned text has its lines run together. Reading stops after
                                // the first line that pushes the length past the limit, so the
                                // result can exceed it by up to one line.
                                while ((line = sr.ReadLine()) != null)
                                {
                                    sb.Append(line);

                                    if (sb.Length > maxFileSize)
                                    {
                                        break;
                                    }
                                }
                            }

                            result.Message = new List<object>{
                                sb.ToString()
                            };
                        }
                        else
                        {
                            // Files within the limit are read in full asynchronously, and
                            // ConfigureAwait(false) lets the continuation run off the caller's
                            // context.
                            using (StreamReader reader = File.OpenText(fullPath))
                            {
                                result.Message = new List<object>()
                                {
                                    (await reader.ReadToEndAsync().ConfigureAwait(false))};
                            }
                        }
                    }
                    else
                    {
                        // With isBinary true nothing is read; the result is set to Error with this
                        // fixed message.
                        result.Message = new List<object>
                        {
                            "Reading binary file is not supported at the moment."
                        };
                        result.OperationResult = FileSystemOperationResult.Error;
                    }
                }

                return result;
            }
            catch (Exception exc)
            {
                result.OperationResult = FileSystemOperationResult.Error;
                result.Message = new List<object>
                {
                    $"{exc.GetType()} : {exc.Message}."
                };
                return result;
            }
        }
    }
}
