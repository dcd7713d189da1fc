using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Obrotro.IconConverter;
using Xunit;

namespace Core.Tests
{
    public class IconConverterTests
    {
        [Fact]
        public void MultiImageIco_SplitsByFormatAndCombinesBack()
        {
            var ico = IconBuilder.Ico(IconBuilder.Dib32(32, 0, 0, 255), IconBuilder.Png(48, 0, 255, 0), IconBuilder.Dib32(16, 255, 0, 0));

            var formats = ico.GetIconFormatInfo().ToList();
            Assert.Equal(new[] { new IconFormatInfo(IconSize.S32, 32), new IconFormatInfo(IconSize.S48, 32), new IconFormatInfo(IconSize.S16, 32) }, formats);
            Assert.Equal("48x48, 32 bpp", formats[1].ToString());

            var parts = ico.SplitIcoByFormat().ToList();
            Assert.Equal(3, parts.Count);
            Assert.All(parts, part => Assert.Single(part.GetIconFormatInfo()));

            var combined = parts[0].CombineIcos(parts[1]).CombineIcos(parts[2]);
            Assert.Equal(formats, combined.GetIconFormatInfo());
        }

        [Fact]
        public void PNIconV1_IsStableThroughIco()
        {
            // Red 32 x 32 image: maps onto palette entry 9 (bright red), no mask bits.
            var v1 = IconBuilder.Ico(IconBuilder.Dib32(32, 0, 0, 255)).ToPNIconV1();
            Assert.Equal(640, v1.Length);
            Assert.All(v1.Take(128), b => Assert.Equal(0, b));
            Assert.All(v1.Skip(128), b => Assert.Equal(0x99, b));

            var ico = v1.ToIco();
            Assert.Equal(new IconFormatInfo(IconSize.S32, 4), ico.GetIconFormatInfo().Single());
            Assert.Equal(v1, ico.ToPNIconV1());
        }

        [Fact]
        public void PngImage_ScaledIntoPNIconV2KeepsColourAndTransparency()
        {
            // A 64 x 64 green PNG whose first two columns are transparent, shrunk to 32 x 32.
            var v2 = IconBuilder.Ico(IconBuilder.Png(64, 0, 255, 0, transparentColumns: 2)).ToPNIconV2();
            Assert.Equal(128 + 4096, v2.Length);

            // Top row is stored last; pixel (5, 0) is opaque green (B, G, R, A).
            var topRow = 128 + 31 * 32 * 4;
            Assert.Equal(new byte[] { 0, 255, 0, 255 }, v2.Skip(topRow + 5 * 4).Take(4));
            // The transparent columns shrink to target column 0 alone: masked there only.
            Assert.Equal(0x80, v2[31 * 4]);
        }

        [Fact]
        public void ExtractIcon_ReadsIconGroupOfProgramFile()
        {
            var expected = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Sample.ico")).GetIconFormatInfo();

            // The test assembly carries Sample.ico as its Win32 icon resource.
            var groups = ExtractIcon.FromFile(typeof(IconConverterTests).Assembly.Location);

            Assert.Equal(expected, Assert.Single(groups).GetIconFormatInfo());
        }

        [Fact]
        public void BrokenOrUnknownData_IsRejected()
        {
            var ico = IconBuilder.Ico(IconBuilder.Dib32(16, 0, 0, 0));
            ico[6 + 12] = 0xFF; // image offset past the end

            Assert.Throws<ArgumentException>(() => ico.GetIconFormatInfo());
            Assert.Throws<ArgumentException>(() => new byte[] { 1, 2, 3 }.ToIco());

            var text = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(text, "not an icon");
            try
            {
                Assert.Empty(ExtractIcon.FromFile(text));
            }
            finally
            {
                File.Delete(text);
            }
        }
    }
}
