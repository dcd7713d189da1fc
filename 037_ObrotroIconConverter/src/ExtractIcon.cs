using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection.PortableExecutable;
using Microsoft.Win32;

namespace Obrotro.IconConverter
{
    /// <summary>
    /// Gets the icons of files, file types and web resources as ICO files.
    /// </summary>
    public static class ExtractIcon
    {
        private const int ResourceTypeIcon = 3;
        private const int ResourceTypeGroupIcon = 14;

        /// <summary>
        /// Returns the icons in a file: each icon group of a program or library (in resource
        /// order), or the icon of an ICO or PNG file. Other files give an empty list.
        /// </summary>
        /// <exception cref="IOException">The file cannot be read.</exception>
        public static IList<byte[]> FromFile(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            return FromData(File.ReadAllBytes(fileName)).Select(group => group.Value).ToList();
        }

        /// <summary>
        /// Returns the icon registered for a file type (".txt") or URL scheme ("ftp"): the
        /// DefaultIcon of the type's class in HKEY_CLASSES_ROOT, as "file,index" where a
        /// negative index names a resource id.
        /// </summary>
        /// <exception cref="NotSupportedException">No icon is registered for the type.</exception>
        public static IList<byte[]> FromFileType(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                throw new ArgumentNullException(nameof(extension));
            }

            var location = ReadDefaultIcon(extension);
            if (string.IsNullOrWhiteSpace(location))
            {
                throw new NotSupportedException(Properties.Resources.NoAssociatedIcon(extension));
            }

            var index = 0;
            var comma = location.LastIndexOf(',');
            if (comma > 0 && int.TryParse(location.Substring(comma + 1).Trim(), out var parsed))
            {
                index = parsed;
                location = location.Substring(0, comma);
            }
            location = Environment.ExpandEnvironmentVariables(location.Trim().Trim('"'));
            // "%1" stands for each file's own icon, which no type-wide icon can give.
            if (location == "%1")
            {
                throw new NotSupportedException(Properties.Resources.NoAssociatedIcon(extension));
            }

            var groups = FromData(File.ReadAllBytes(location));
            var icon = index >= 0
                ? groups.Skip(index).Select(group => group.Value).FirstOrDefault()
                : groups.Where(group => group.Key == -index).Select(group => group.Value).FirstOrDefault();
            if (icon == null)
            {
                throw new NotSupportedException(Properties.Resources.NoAssociatedIcon(extension));
            }
            return new List<byte[]> { icon };
        }

        /// <summary>
        /// Downloads the resource (e.g. a site's favicon.ico) and returns it as an icon if it is
        /// an ICO or PNG image; anything else gives an empty list.
        /// </summary>
        /// <exception cref="WebException">The resource cannot be downloaded.</exception>
        public static IList<byte[]> FromUri(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            byte[] data;
            using (var client = new WebClient())
            {
                data = client.DownloadData(uri);
            }
            return FromData(data).Select(group => group.Value).ToList();
        }

        /// <summary>
        /// Icon groups keyed by resource id (0 for a plain ICO or PNG file).
        /// </summary>
        private static List<KeyValuePair<int, byte[]>> FromData(byte[] data)
        {
            var groups = new List<KeyValuePair<int, byte[]>>();
            if (IcoFile.IsIco(data) || PngDecoder.IsPng(data))
            {
                groups.Add(new KeyValuePair<int, byte[]>(0, ConvertIcon.ToIco(data)));
            }
            else if (data.Length > 64 && data[0] == 'M' && data[1] == 'Z')
            {
                groups.AddRange(ReadIconGroups(data));
            }
            return groups;
        }

        private static string ReadDefaultIcon(string extension)
        {
            using (var typeKey = Registry.ClassesRoot.OpenSubKey(extension))
            {
                if (typeKey == null)
                {
                    return null;
                }
                using (var iconKey = typeKey.OpenSubKey("DefaultIcon"))
                {
                    if (iconKey != null)
                    {
                        return iconKey.GetValue(null) as string;
                    }
                }
                // The type names its class in its default value; the class holds the icon.
                if (!(typeKey.GetValue(null) is string className) || className.Length == 0)
                {
                    return null;
                }
                using (var iconKey = Registry.ClassesRoot.OpenSubKey(className + @"\DefaultIcon"))
                {
                    return iconKey?.GetValue(null) as string;
                }
            }
        }

        /// <summary>
        /// Builds one ICO file per RT_GROUP_ICON resource of a PE image, from the RT_ICON
        /// resources its entries name.
        /// </summary>
        private static IEnumerable<KeyValuePair<int, byte[]>> ReadIconGroups(byte[] image)
        {
            PEHeaders headers;
            try
            {
                using (var stream = new MemoryStream(image, false))
                {
                    headers = new PEHeaders(stream);
                }
            }
            catch (BadImageFormatException)
            {
                yield break;
            }

            var directory = headers.PEHeader?.ResourceTableDirectory;
            if (directory == null || directory.Value.Size == 0
                || !headers.TryGetDirectoryOffset(directory.Value, out var root))
            {
                yield break;
            }

            var reader = new ResourceReader(image, root, headers);
            var icons = reader.ReadType(ResourceTypeIcon).ToDictionary(x => x.Key, x => x.Value);
            foreach (var group in reader.ReadType(ResourceTypeGroupIcon))
            {
                var dir = group.Value;
                if (dir.Length < 6)
                {
                    continue;
                }
                int count = BitConverter.ToUInt16(dir, 4);
                var images = new List<byte[]>();
                for (var i = 0; i < count && 6 + i * 14 + 14 <= dir.Length; i++)
                {
                    int id = BitConverter.ToUInt16(dir, 6 + i * 14 + 12);
                    if (icons.TryGetValue(id, out var icon))
                    {
                        images.Add(icon);
                    }
                }
                if (images.Count > 0)
                {
                    yield return new KeyValuePair<int, byte[]>(group.Key, IcoFile.Write(images));
                }
            }
        }

        /// <summary>
        /// Walks the resource directory (type, name, language) of a PE image.
        /// </summary>
        private sealed class ResourceReader
        {
            private readonly byte[] _image;
            private readonly int _root;
            private readonly PEHeaders _headers;

            public ResourceReader(byte[] image, int root, PEHeaders headers)
            {
                _image = image;
                _root = root;
                _headers = headers;
            }

            /// <summary>
            /// The data of each resource of a type, keyed by its id (named resources get -1), in
            /// directory order, first language only.
            /// </summary>
            public IEnumerable<KeyValuePair<int, byte[]>> ReadType(int type)
            {
                foreach (var typeEntry in Entries(_root))
                {
                    if (typeEntry.Id != type || !typeEntry.IsDirectory)
                    {
                        continue;
                    }
                    foreach (var nameEntry in Entries(_root + typeEntry.Offset))
                    {
                        var data = nameEntry.IsDirectory
                            ? Entries(_root + nameEntry.Offset).Where(x => !x.IsDirectory).Select(x => ReadData(_root + x.Offset)).FirstOrDefault()
                            : ReadData(_root + nameEntry.Offset);
                        if (data != null)
                        {
                            yield return new KeyValuePair<int, byte[]>(nameEntry.Id, data);
                        }
                    }
                }
            }

            private IEnumerable<(int Id, bool IsDirectory, int Offset)> Entries(int directory)
            {
                if (directory < 0 || directory + 16 > _image.Length)
                {
                    yield break;
                }
                var count = BitConverter.ToUInt16(_image, directory + 12) + BitConverter.ToUInt16(_image, directory + 14);
                for (var i = 0; i < count; i++)
                {
                    var entry = directory + 16 + i * 8;
                    if (entry + 8 > _image.Length)
                    {
                        yield break;
                    }
                    var name = BitConverter.ToUInt32(_image, entry);
                    var offset = BitConverter.ToUInt32(_image, entry + 4);
                    yield return ((name & 0x80000000) != 0 ? -1 : (int)name,
                                  (offset & 0x80000000) != 0,
                                  (int)(offset & 0x7FFFFFFF));
                }
            }

            private byte[] ReadData(int dataEntry)
            {
                if (dataEntry < 0 || dataEntry + 16 > _image.Length)
                {
                    return null;
                }
                var rva = BitConverter.ToInt32(_image, dataEntry);
                var size = BitConverter.ToInt32(_image, dataEntry + 4);
                foreach (var section in _headers.SectionHeaders)
                {
                    var extent = Math.Max(section.VirtualSize, section.SizeOfRawData);
                    if (rva >= section.VirtualAddress && rva < section.VirtualAddress + extent)
                    {
                        var offset = section.PointerToRawData + (rva - section.VirtualAddress);
                        if (size < 0 || offset < 0 || (long)offset + size > _image.Length)
                        {
                            return null;
                        }
                        var data = new byte[size];
                        Buffer.BlockCopy(_image, offset, data, 0, size);
                        return data;
                    }
                }
                return null;
            }
        }
    }
}
