/*
 * TaskParams subclass holding icon inputs: file, server, content and profile locations, profile
 * program details, flags, a default application type, an optional index and raw image bytes.
 */
using System;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetIconStreamParams : TaskParams
    {
        public string FileName { get; set; }
        public string ServerName { get; set; }
        public string ContentLocation { get; set; }
        public bool IgnoreFavIcon { get; set; }
        public string ProfileLocation { get; set; }
        public string ProfileProgramName { get; set; }
        public bool ProfileDefault { get; set; }
        public ApplicationType TypeDefault { get; set; }
        public bool ObrotroProvided { get; set; }
        /// <summary>
        /// Nullable, so an index that was never set differs from index 0.
        /// </summary>
        public int? Index { get; set; }

        /// <summary>
        /// Contains the complete image data
        /// </summary>
        public byte[] IconData { get; set; }
    }
}
