using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Obrotro.IconConverter;

namespace Obrotro.Streaming.Profiles
{
    // ReSharper disable MemberCanBePrivate.Global
    /// <summary>
    /// An application component of a streaming profile
    /// </summary>
    public class App
    {
        /// <summary>
        /// The name of the application
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The description of the application
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// The handled file types of the application
        /// </summary>
        public IEnumerable<FileType> FileTypes { get { return _fileTypes; } }

        /// <summary>
        /// The application's default icon
        /// </summary>
        public byte[] DefaultIcon { get; private set; }

        /// <summary>
        /// The icons of the application
        /// </summary>
        public IEnumerable<byte[]> Icons { get { return _icons; } }

        /// <summary>
        /// Materialized once in the constructor, so enumerating FileTypes never re-reads the XML.
        /// </summary>
        private readonly IEnumerable<FileType> _fileTypes;
        private readonly List<byte[]> _icons;

        /// <summary>
        /// Throws InvalidProfileException when the Name element is missing or empty, or when an
        /// icon entry points outside icons.bin.
        /// </summary>
        internal App(Uri profilePathUri, XElement appNode)
        {
            Name = appNode.ElementString("Name");
            if (string.IsNullOrEmpty(Name))
            {
                throw new InvalidProfileException("Name");
            }
            Description = appNode.ElementString("Description");
            // A missing FTAs element yields an empty list rather than null.
            _fileTypes = appNode.SubElements("FTAs")
                .Select(x => new FileType(x))
                .TakeNow();
            _icons = new List<byte[]>();
            ReadIcons(profilePathUri, appNode);
        }

        /// <summary>
        /// Every app reads the whole icons.bin beside its profile, so a profile with N apps
        /// downloads the file N times.
        /// </summary>
        private void ReadIcons(Uri profilePathUri, XElement appNode)
        {
            var buffer = Helpers.ReadBytes(Helpers.UriAppend(profilePathUri, "icons.bin"));

            var v1Icons = new List<byte[]>();
            var v2Icons = new List<byte[]>();
            ReadV1AndV2Icons(appNode, buffer, v1Icons, v2Icons);

            var v3Icons = new List<byte[]>();
            ReadV3Icons(appNode, buffer, v3Icons);

            // V3 icons win over V2, and V1 icons are used only when neither V2 nor V3 produced
            // anything; the lists are never mixed.
            if (v2Icons.Count > 0 || v3Icons.Count > 0)
            {
                // Icons.bin contains V2 or V3 icons
                if (v3Icons.Count > 0)
                {
                    _icons.AddRange(v3Icons);
                }
                else
                {
                    _icons.AddRange(v2Icons);
                }
                // There is no way around the following check because there is no way to tell the difference
                // between a V2 or V3 icons.bin and thus a default icon index might not exist while an old
                // one did.  The method used to parse V2 icons is much less stringent when parsing and might
                // have inferred the default icon when it really wasn't meant to be.
                if (null != DefaultIcon && !_icons.Contains(DefaultIcon))
                {
                    // Re-encodes each kept icon so it can be compared by content with DefaultIcon,
                    // which may have come from a V1 or V2 entry that the V3 set replaced.
                    var mergedIcons = _icons
                        .Select(icon => new { icon, png = icon.ToPNIconV1() })
                        .Select(x => new { x, ico = x.png.ToIco() });
                    var ico = mergedIcons
                        .Where(x => x.ico.SequenceEqual(DefaultIcon))
                        .Select(x => x.x.icon)
                        .FirstOrDefault();
                    // If a match is found, DefaultIcon points at the kept copy; otherwise the
                    // default is appended so it is always one of Icons.
                    if (null != ico)
                    {
                        DefaultIcon = ico;
                    }
                    else
                    {
                        _icons.Add(DefaultIcon);
                    }
                }
            }
            else
            {
                // Icons.bin must be a V1 icon list
                _icons.AddRange(v1Icons);
            }
        }

        /// <summary>
        /// DefaultIcon is set by the last entry marked Default that yields an icon, whether V1 or
        /// V2.
        /// </summary>
        private void ReadV1AndV2Icons(XElement appNode, byte[] buffer, ICollection<byte[]> v1Icons, ICollection<byte[]> v2Icons)
        {
            foreach (var icon in appNode.SubElements("Icons"))
            {
                // Missing or non-numeric Size, Offset, Default or MultiImage read as 0, so a
                // malformed entry is skipped or treated as V1 rather than failing here.
                var size = icon.ElementInt("Size");
                var offset = icon.ElementInt("Offset");

                // if size is 0 don't bother reading
                if (0 == size)
                {
                    continue;
                }

                // V1 should be single icons at an offset, V2 should be multiple icons starting at an offset
                var isDefault = (icon.ElementInt("Default") == 1) ? true : false;
                var multiImage = icon.ElementInt("MultiImage");

                if (0 == multiImage)
                {
                    // Offset and size come from the profile, so they are checked against the
                    // buffer before copying; a bad pair throws InvalidProfileException.
                    CheckRange(buffer, offset, size);
                    var iBuf = new byte[size];
                    System.Buffer.BlockCopy(buffer, offset, iBuf, 0, size);
                    var ico = iBuf.ToIco();
                    v1Icons.Add(ico);
                    if (isDefault)
                    {
                        DefaultIcon = ico;
                    }
                }
                else
                {
                    var index = 0;
                    byte[] finalIcon = null;
                    // Each record is a 4-byte little-endian length followed by that many bytes.
                    // For Size 20 holding records of 6 and 6 bytes, index goes 0, 10, 20 and the
                    // loop ends.
                    while (index < size)
                    {
                        // Read the size of each icon and build one big ico file with all the icons inside
                        CheckRange(buffer, (long)offset + index, 4);
                        var iSize = BitConverter.ToInt32(buffer, offset + index);

                        // If the size is less then 0 we have finished reading the icons
                        if (0 > iSize)
                        {
                            // A negative length ends the list early; the icons read so far are
                            // still kept.
                            break;
                        }
                        index += 4;
                        // The sum of the records may run past Size; only the buffer end is
                        // checked, not Size.
                        CheckRange(buffer, (long)offset + index, iSize);
                        var iBuf = new byte[iSize];
                        System.Buffer.BlockCopy(buffer, offset + index, iBuf, 0, iSize);

                        // Combine this icon with the next one if we have already read one.
                        finalIcon = (finalIcon == null) ? iBuf.ToIco() : finalIcon.CombineIcos(iBuf.ToIco());
                        index += iSize;
                    }

                    // Null when the first length was negative, so the entry adds no icon.
                    if(null != finalIcon)
                    {
                        // Can't guarantee the types are in sequence or not
                        v2Icons.Add(finalIcon);
                        if (isDefault)
                        {
                            DefaultIcon = finalIcon;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the V3 icons, each a list of size-prefixed icons combined into one ico file.
        /// </summary>
        private static void ReadV3Icons(XElement appNode, byte[] buffer, ICollection<byte[]> v3Icons)
        {
            // Same record layout as multi-image V2 entries, but these never set DefaultIcon.
            foreach (var icon in appNode.SubElements("Icons3"))
            {
                var size = icon.ElementInt("Size");
                var offset = icon.ElementInt("Offset");

                // if size is 0 don't bother reading
                if (0 == size)
                {
                    continue;
                }

                var index = 0;
                byte[] finalIcon = null;
                while (index < size)
                {
                    // Read the size of each icon and build one big ico file with all the icons inside
                    CheckRange(buffer, (long)offset + index, 4);
                    var iSize = BitConverter.ToInt32(buffer, offset + index);

                    // If the size is less then 0 we have finished reading the icons
                    if (0 > iSize)
                    {
                        break;
                    }
                    index += 4;
                    CheckRange(buffer, (long)offset + index, iSize);
                    var iBuf = new byte[iSize];
                    System.Buffer.BlockCopy(buffer, offset + index, iBuf, 0, iSize);

                    // Combine this icon with the next one if we have already read one.
                    finalIcon = (finalIcon == null) ? Obrotro.IconConverter.ConvertIcon.ToIco(iBuf) : finalIcon.CombineIcos(Obrotro.IconConverter.ConvertIcon.ToIco(iBuf));
                    index += iSize;
                }

                if(null != finalIcon)
                {
                    // Can't guarantee the types are in sequence or not
                    v3Icons.Add(finalIcon);
                }

            }
        }

        /// <summary>
        /// Long arithmetic keeps start + count from wrapping, so a huge count cannot pass the
        /// check.
        /// </summary>
        private static void CheckRange(byte[] buffer, long start, long count)
        {
            if (start < 0 || count < 0 || start + count > buffer.Length)
            {
                throw new InvalidProfileException("Icons");
            }
        }
    }
}
