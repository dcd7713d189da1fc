namespace Obrotro.Common.Commands.Data
{
    using System;
    using System.Linq;

    /// <summary>
    /// One icon returned by Get-CtxIcon: the ICO data, base64-encoded, and the formats it holds.
    /// EncodedIconData has the name of Get-CtxIcon's ByInstance parameter, so an icon can be piped
    /// back into it; the raw bytes stay internal, or the ByObject set would match the same object.
    /// </summary>
    public class CtxIcon
    {
        public CtxIcon(byte[] iconData)
        {
            IconData = iconData;
        }

        internal byte[] IconData { get; private set; }

        public string EncodedIconData
        {
            get
            {
                return IconData == null ? null : Convert.ToBase64String(IconData);
            }
        }

        public string[] IconFormats { get; internal set; }

        public override string ToString()
        {
            return IconFormats == null ? null : string.Join(",", IconFormats.ToArray());
        }
    }

    /// <summary>
    /// The kinds of application whose built-in default icon Get-CtxIcon -TypeDefault returns.
    /// </summary>
    public enum ApplicationIconType
    {
        Content,
        PublishedDesktop,
        PublishedApplication,
        Server,
        SetupFile,
        Streaming,
        UserConfigured,
        All
    }
}
