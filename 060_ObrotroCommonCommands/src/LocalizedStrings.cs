using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Obrotro.Common.Commands
{
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367"), DebuggerNonUserCode()]
    internal class LocalizedStrings
    {
        private static ResourceManager _resourceManager;
        private static CultureInfo _culture;

        LocalizedStrings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    ResourceManager temp = new ResourceManager("Obrotro.Common.Commands.LocalizedStrings", typeof(LocalizedStrings).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                _culture = value;
            }
        }

        public static string Format(string format, params object[] args)
        {
            return string.Format(Culture, format, args);
        }

        public static string CannotReadLocation(string location)
        {
            return Format(Raw.CannotReadLocation, location);
        }

        public static string ConfigurationLog
        {
            get
            {
                return Raw.ConfigurationLog;
            }
        }

        public static string ConfigurationLogCleared
        {
            get
            {
                return Raw.ConfigurationLogCleared;
            }
        }

        public static string ConfigurationLogCreated
        {
            get
            {
                return Raw.ConfigurationLogCreated;
            }
        }

        public static string CouldNotAccessFile(string filePath)
        {
            return Format(Raw.CouldNotAccessFile, filePath);
        }

        public static string DebugParameterSet(string parameterSetName)
        {
            return Format(Raw.DebugParameterSet, parameterSetName);
        }

        public static string ErrorCmdletMustRunIn32BitMode
        {
            get
            {
                return Raw.ErrorCmdletMustRunIn32BitMode;
            }
        }

        public static string ErrorCreatingCab
        {
            get
            {
                return Raw.ErrorCreatingCab;
            }
        }

        public static string ErrorReadingProfile(string profilePath)
        {
            return Format(Raw.ErrorReadingProfile, profilePath);
        }

        public static string HasNoIcon(string location)
        {
            return Format(Raw.HasNoIcon, location);
        }

        public static string NoServerSession(string serverName)
        {
            return Format(Raw.NoServerSession, serverName);
        }

        public static string NoServerSessionPending(string serverName)
        {
            return Format(Raw.NoServerSessionPending, serverName);
        }

        public static string ScriptBadFormat(string fileName)
        {
            return Format(Raw.ScriptBadFormat, fileName);
        }

        public static string ScriptDirectoryNotFound(string DirectoryName)
        {
            return Format(Raw.ScriptDirectoryNotFound, DirectoryName);
        }

        public static string ScriptFailed(string fileName, string serverName, string message)
        {
            return Format(Raw.ScriptFailed, fileName, serverName, message);
        }

        public static string ScriptSucceeded(string fileName, string serverName)
        {
            return Format(Raw.ScriptSucceeded, fileName, serverName);
        }

        public static string ServerSessionCannotBeActive(string serverName)
        {
            return Format(Raw.ServerSessionCannotBeActive, serverName);
        }

        public static string ServerSessionIsActive(string serverName)
        {
            return Format(Raw.ServerSessionIsActive, serverName);
        }

        public static string SscriptNoError(int erroCode)
        {
            return Format(Raw.SscriptNoError, erroCode);
        }

        public static string InvalidProfilePath(string path)
        {
            return Format(Raw.InvalidProfilePath, path);
        }

        [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367"), DebuggerNonUserCode()]
        public class Raw
        {
            Raw()
            {
            }

            public static string CannotReadLocation
            {
                get
                {
                    return ResourceManager.GetString("CannotReadLocation", Culture);
                }
            }

            public static string ConfigurationLog
            {
                get
                {
                    return ResourceManager.GetString("ConfigurationLog", Culture);
                }
            }

            public static string ConfigurationLogCleared
            {
                get
                {
                    return ResourceManager.GetString("ConfigurationLogCleared", Culture);
                }
            }

            public static string ConfigurationLogCreated
            {
                get
                {
                    return ResourceManager.GetString("ConfigurationLogCreated", Culture);
                }
            }

            public static string CouldNotAccessFile
            {
                get
                {
                    return ResourceManager.GetString("CouldNotAccessFile", Culture);
                }
            }

            public static string DebugParameterSet
            {
                get
                {
                    return ResourceManager.GetString("DebugParameterSet", Culture);
                }
            }

            public static string ErrorCmdletMustRunIn32BitMode
            {
                get
                {
                    return ResourceManager.GetString("ErrorCmdletMustRunIn32BitMode", Culture);
                }
            }

            public static string ErrorCreatingCab
            {
                get
                {
                    return ResourceManager.GetString("ErrorCreatingCab", Culture);
                }
            }

            public static string ErrorReadingProfile
            {
                get
                {
                    return ResourceManager.GetString("ErrorReadingProfile", Culture);
                }
            }

            public static string HasNoIcon
            {
                get
                {
                    return ResourceManager.GetString("HasNoIcon", Culture);
                }
            }

            public static string NoServerSession
            {
                get
                {
                    return ResourceManager.GetString("NoServerSession", Culture);
                }
            }

            public static string NoServerSessionPending
            {
                get
                {
                    return ResourceManager.GetString("NoServerSessionPending", Culture);
                }
            }

            public static string ScriptBadFormat
            {
                get
                {
                    return ResourceManager.GetString("ScriptBadFormat", Culture);
                }
            }

            public static string ScriptDirectoryNotFound
            {
                get
                {
                    return ResourceManager.GetString("ScriptDirectoryNotFound", Culture);
                }
            }

            public static string ScriptFailed
            {
                get
                {
                    return ResourceManager.GetString("ScriptFailed", Culture);
                }
            }

            public static string ScriptSucceeded
            {
                get
                {
                    return ResourceManager.GetString("ScriptSucceeded", Culture);
                }
            }

            public static string ServerSessionCannotBeActive
            {
                get
                {
                    return ResourceManager.GetString("ServerSessionCannotBeActive", Culture);
                }
            }

            public static string ServerSessionIsActive
            {
                get
                {
                    return ResourceManager.GetString("ServerSessionIsActive", Culture);
                }
            }

            public static string SscriptNoError
            {
                get
                {
                    return ResourceManager.GetString("SscriptNoError", Culture);
                }
            }

            public static string InvalidProfilePath
            {
                get
                {
                    return ResourceManager.GetString("InvalidProfilePath", Culture);
                }
            }
        }
    }
}
