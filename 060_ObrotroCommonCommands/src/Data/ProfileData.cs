namespace Obrotro.Common.Commands.Data
{
    /// <summary>
    /// One application of a streaming profile, as Get-CtxProfileApplication returns it.
    /// </summary>
    public sealed class CtxProfileApplication
    {
        public string ProgramName { get; internal set; }

        public CtxIcon DefaultIcon { get; internal set; }

        public CtxIcon[] Icons { get; internal set; }

        public ProfileFileType[] FileTypes { get; internal set; }

        public override string ToString()
        {
            return ProgramName;
        }
    }

    /// <summary>
    /// A file type that a profiled application opens.
    /// </summary>
    public sealed class ProfileFileType
    {
        public string FileTypeName { get; internal set; }

        public string Description { get; internal set; }

        public string[] Extensions { get; internal set; }

        public string[] MimeTypes { get; internal set; }

        public string[] Executables { get; internal set; }

        public override string ToString()
        {
            return FileTypeName;
        }
    }
}
