/*
 * Builds bundle files with BundleFile and checks what BundleCodeRetriever.GetMsiInfoFromBundle
 * reads from them. It reads the fields of the one .msi payload in the attached container, together
 * with the registration tag and the chain package's install condition. A file that starts with
 * "MZ" but is not a bundle yields no packages and logs an error.
 */
using System.IO;
using System.Linq;
using Obrotro.CloudServices.WindowsInstaller.Bundle;
using Xunit;

namespace WindowsInstaller.Tests
{
    /// <summary>Reading the MSI packages of a bundle offline, through the cabinet and database stand-ins.</summary>
    public class BundleTests
    {
        /// <summary>
        /// The attached payloads have the source paths "a0" and "a1", which are the names the test
        /// gives the files it puts in the attached cabinet.
        /// </summary>
        private const string Manifest =
            "<BurnManifest xmlns=\"http://schemas.microsoft.com/wix/2008/Burn\">" +
            "<UX><Payload Id=\"ux.dll\" FilePath=\"ux.dll\" FileSize=\"4\" SourcePath=\"u0\" /></UX>" +
            "<Registration Id=\"{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}\" Tag=\"Connector\" />" +
            "<Chain><MsiPackage Id=\"agent.msi\" InstallCondition=\"NOT (WixBundleTag=&quot;Lite&quot;)\" /></Chain>" +
            "<Payload Id=\"Agent.msi\" FilePath=\"Agent.msi\" FileSize=\"200\" SourcePath=\"a0\" Container=\"WixAttachedContainer\" />" +
            "<Payload Id=\"readme\" FilePath=\"readme.txt\" FileSize=\"5\" SourcePath=\"a1\" Container=\"WixAttachedContainer\" />" +
            "</BurnManifest>";

        /// <summary>
        /// The content of payload a0: a JSON table of MSI properties whose values the first test
        /// checks.
        /// </summary>
        private const string AgentMsi =
            "{ \"Property\": { \"ProductName\": \"Agent\", \"ProductCode\": \"{0F8FAD5B-D9CB-469F-A165-70867728950E}\"," +
            " \"UpgradeCode\": \"{12345678-ABCD-EF01-2345-6789ABCDEF01}\", \"ProductVersion\": \"7.1.2.0\" } }";

        [Fact]
        public void GetMsiInfoFromBundle_ReadsTheMsiPackagesOfTheAttachedContainer()
        {
            // The manifest goes into the UX cabinet as file "0", and the two payloads go into the
            // attached cabinet under their source paths.
            var bundle = BundleFile.Write(Manifest, ("a0", AgentMsi), ("a1", "hello"));

            var msis = new BundleCodeRetriever(new TestLogContext()).GetMsiInfoFromBundle(bundle).ToList();

            // readme.txt is an attached payload too, but only .msi files are opened as databases.
            var msi = Assert.Single(msis);
            Assert.Equal("Agent.msi", msi.Id);
            Assert.Equal("Agent", msi.ProductName);
            Assert.Equal("{0F8FAD5B-D9CB-469F-A165-70867728950E}", msi.ProductCode);
            Assert.Equal("{12345678-ABCD-EF01-2345-6789ABCDEF01}", msi.UpgradeCode);
            Assert.Equal("7.1.2.0", msi.ProductVersion);
            // Tag is taken from the Registration element of the manifest.
            Assert.Equal("Connector", msi.Tag);
            // The package id matches the payload id case-insensitively.
            Assert.Equal("NOT (WixBundleTag=\"Lite\")", msi.InstallCondition);
        }

        [Fact]
        public void GetMsiInfoFromBundle_FileThatIsNoBundle_YieldsNothingAndLogs()
        {
            var path = Path.Combine(TestEnvironment.Root, "not-a-bundle.exe");
            Directory.CreateDirectory(TestEnvironment.Root);
            // The file has the "MZ" start of an executable but none of the bundle structure behind
            // it.
            File.WriteAllText(path, "MZ this is no bundle");
            var log = new TestLogContext();

            Assert.Empty(new BundleCodeRetriever(log).GetMsiInfoFromBundle(path));
            // The failure is not thrown: the enumeration is empty and a line starting with
            // "BundleReader error" is logged.
            Assert.Contains(log.Lines, l => l.StartsWith("BundleReader error"));
        }
    }
}
