/*
 * Tests ProfileReader against profile folders built in a temporary root for each test instance and
 * deleted by Dispose. WriteProfile creates a folder named after the profile holding
 * "<name>.profile" XML and an icons.bin file. The XML entries locate icons in that file by offset
 * and size. The tests check that apps, file types, icons and sub-profiles are read correctly, and
 * that a profile with no Apps element or an icon entry beyond the data raises
 * InvalidProfileException.
 */
using System;
using System.IO;
using System.Linq;
using Obrotro.IconConverter;
using Obrotro.Streaming.Profiles;
using Xunit;

namespace Core.Tests
{
    public sealed class StreamingProfilesTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "profiles-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private void WriteProfile(string name, string xml, byte[] icons)
        {
            var folder = Path.Combine(_root, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".profile"), xml);
            File.WriteAllBytes(Path.Combine(folder, "icons.bin"), icons);
        }

        /// <summary>
        /// Size and Offset give the icon's byte range in icons.bin. MultiImage 1 marks a range that
        /// holds several size-prefixed icons.
        /// </summary>
        private static string IconEntry(string element, int size, int offset, int multiImage) =>
            $"<{element}><Icon><Size>{size}</Size><Offset>{offset}</Offset><Default>1</Default><MultiImage>{multiImage}</MultiImage></Icon></{element}>";

        [Fact]
        public void ReadProfileApps_ReadsAppsFileTypesIconsAndSubProfiles()
        {
            // This single icon is a PNIconV1 block converted from a red 32 x 32 bitmap.
            var pnIcon = IconBuilder.Ico(IconBuilder.Dib32(32, 0, 0, 255)).ToPNIconV1();
            WriteProfile("Main",
                "<Profile><Apps><App><Name>Editor</Name><Description>Edits text</Description>" +
                "<FTAs><FTA><Name>Text</Name><Extensions><Extension>.txt</Extension></Extensions>" +
                "<MimeTypes><MimeType>text/plain</MimeType></MimeTypes><Executables><Executable>edit.exe</Executable></Executables></FTA></FTAs>" +
                IconEntry("Icons", pnIcon.Length, 0, 0) + "</App></Apps>" +
                "<SubProfiles><SubProfile>Sub</SubProfile></SubProfiles></Profile>",
                pnIcon);

            // A multi-image entry: size-prefixed icons, combined into one ICO file.
            var small = IconBuilder.Ico(IconBuilder.Dib32(16, 0, 255, 0));
            var large = IconBuilder.Ico(IconBuilder.Dib32(32, 0, 255, 0));
            // Each icon is preceded by its length as a four-byte integer in BitConverter's machine
            // byte order.
            var records = BitConverter.GetBytes(small.Length).Concat(small).Concat(BitConverter.GetBytes(large.Length)).Concat(large).ToArray();
            // Sub names Main as its sub-profile while Main names Sub, so the profiles refer to
            // each other.
            WriteProfile("Sub",
                "<Profile><Apps><App><Name>Viewer</Name>" + IconEntry("Icons", records.Length, 0, 1) + "</App></Apps>" +
                "<SubProfiles><SubProfile>Main</SubProfile></SubProfiles></Profile>",
                records);

            var apps = ProfileReader.ReadProfileApps(new Uri(_root + "/"), "Main").ToList();

            // Each app is read once, Editor before Viewer, even though the two profiles refer to
            // each other.
            Assert.Equal(new[] { "Editor", "Viewer" }, apps.Select(a => a.Name));
            var fileType = Assert.Single(apps[0].FileTypes);
            Assert.Equal(new[] { ".txt" }, fileType.Extensions);
            Assert.Equal(new[] { "text/plain" }, fileType.MimeTypes);
            // The single-image entry reads back as a 32 x 32, 4-bpp icon and converts back to the
            // same PNIconV1 bytes.
            Assert.Equal(new IconFormatInfo(IconSize.S32, 4), apps[0].DefaultIcon.GetIconFormatInfo().Single());
            Assert.Equal(pnIcon, apps[0].DefaultIcon.ToPNIconV1());
            Assert.Equal(new[] { IconSize.S16, IconSize.S32 }, Assert.Single(apps[1].Icons).GetIconFormatInfo().Select(f => f.ImageSize));
            // With one icon in a multi-image entry, the default icon is that same object.
            Assert.Same(apps[1].DefaultIcon, apps[1].Icons.Single());
        }

        [Fact]
        public void BrokenProfiles_RaiseInvalidProfileException()
        {
            WriteProfile("NoApps", "<Profile><Other/></Profile>", new byte[0]);
            var noApps = Assert.Throws<InvalidProfileException>(() => ProfileReader.ReadProfileApps(new Uri(_root + "/"), "NoApps"));
            Assert.EndsWith("NoApps.profile is an invalid profile.", noApps.Message);

            // The entry reaches 100 + 640 = 740 bytes into a 640-byte icons.bin. The exception
            // message is the element name.
            WriteProfile("BadIcon", "<Profile><Apps><App><Name>A</Name>" + IconEntry("Icons", 640, 100, 0) + "</App></Apps></Profile>", new byte[640]);
            var badIcon = Assert.Throws<InvalidProfileException>(() => ProfileReader.ReadProfileApps(new Uri(_root + "/"), "BadIcon"));
            Assert.Equal("Icons", badIcon.Message);
        }
    }
}
