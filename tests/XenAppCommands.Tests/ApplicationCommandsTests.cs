using System;
using System.IO;
using System.Linq;
using Xunit;

namespace XenAppCommands.Tests
{
    /// <summary>
    /// The application cmdlets on the farm stand-in, one job group each: where applications are
    /// published (servers, worker groups), their file types, their per-server command lines, the
    /// launch file, content items and the legacy import.
    /// </summary>
    public sealed class ApplicationCommandsTests : IClassFixture<ModuleRunspace>
    {
        private readonly ModuleRunspace _pwsh;

        public ApplicationCommandsTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        private string[] Strings(string script)
        {
            var output = _pwsh.Run(script, out var errors);
            Assert.Empty(errors);
            return output.Select(o => o.BaseObject.ToString()).ToArray();
        }

        private string SingleError(string script)
        {
            _pwsh.Run(script, out var errors);
            return Assert.Single(errors).Exception.Message;
        }

        [Fact]
        public void Applications_AreListedByTheServersAndWorkerGroupsTheyArePublishedTo()
        {
            Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Sketch -CommandLineExecutable mspaint.exe -ServerNames XA-SRV03");
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV03" }, Strings("(Add-XAApplicationServer Sketch -ServerNames XA-SRV01).ServerNames | Sort-Object"));
            Assert.Contains("Sketch", Strings("(Get-XAApplication -ServerName XA-SRV01).BrowserName"));

            Strings("New-XAWorkerGroup SketchGroup");
            Assert.Equal(new[] { "SketchGroup" }, Strings("(Add-XAApplicationWorkerGroup Sketch -WorkerGroupNames SketchGroup).WorkerGroupNames"));
            Assert.Equal(new[] { "Sketch" }, Strings("(Get-XAApplication -WorkerGroupName SketchGroup).BrowserName"));
            Assert.Equal(new[] { "SketchGroup" }, Strings("(Get-XAApplicationReport Sketch).WorkerGroupNames"));

            Assert.StartsWith("Cannot find server name: 'NO-SUCH-SRV'", SingleError("Get-XAApplication -ServerName NO-SUCH-SRV"));
        }

        [Fact]
        public void FileTypes_AreAddedListedAndRemoved()
        {
            Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Notes -CommandLineExecutable notepad.exe -ServerNames XA-SRV02");
            Assert.Equal(new[] { "htmlfile", "txtfile" }, Strings("(Add-XAApplicationFileType Notes -FileTypeNames txtfile,htmlfile).FileTypes.FileTypeName | Sort-Object"));
            Assert.Contains("Notes", Strings("(Get-XAApplication -FileTypeName TXTFILE).BrowserName"));

            Assert.Equal(new[] { "txtfile" }, Strings("(Remove-XAApplicationFileType Notes -FileTypeNames htmlfile -PassThru).FileTypes.FileTypeName"));
            Assert.Equal(new[] { "txtfile" }, Strings("(Get-XAApplicationReport Notes).FileTypes.FileTypeName"));

            Assert.StartsWith("Cannot find file type name: 'nosuchtype'", SingleError("Add-XAApplicationFileType Notes -FileTypeNames nosuchtype"));
        }

        [Fact]
        public void ServerBindings_KeepTheCommandLineSetForOneServer()
        {
            Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Pad -CommandLineExecutable notepad.exe -ServerNames XA-SRV01,XA-SRV02");
            Strings(@"Set-XAApplicationServerBinding Pad -ServerName XA-SRV02 -CommandLineExecutable C:\Tools\pad2.exe -WorkingDirectory D:\Work");

            Assert.Equal(new[] { "XA-SRV01||", @"XA-SRV02|C:\Tools\pad2.exe|D:\Work" },
                Strings("Get-XAApplicationServerBinding Pad | ForEach-Object { $_.ServerName, $_.CommandLineExecutable, $_.WorkingDirectory -join '|' } | Sort-Object"));
            Assert.Equal("Cannot find any bindings for the server.", SingleError("Set-XAApplicationServerBinding Pad -ServerName XA-SRV03 -CommandLineExecutable x.exe"));
        }

        [Fact]
        public void IcaFile_IsWrittenFromTheApplication()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ica");
            try
            {
                Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Viewer -CommandLineExecutable mspaint.exe -ServerNames XA-SRV03");
                Strings($"New-XAIcaFile Viewer -FilePath '{path}' -WindowType 1024x768");

                string[] lines = File.ReadAllLines(path);
                Assert.Equal("[Viewer]", lines[0]);
                Assert.Contains("Servers=XA-SRV03", lines);
                Assert.Contains("InitialProgram=mspaint.exe", lines);
                Assert.Contains("WindowSize=1024x768", lines);

                Assert.StartsWith("Cannot find app browser name: 'NoSuchApp'", SingleError($"New-XAIcaFile NoSuchApp -FilePath '{path}.none'"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ContentItems_ArePublishedAndChanged()
        {
            Assert.Equal(new[] { "Content http://intranet.obrotro.test/" },
                Strings("New-XAApplication -ApplicationType Content -DisplayName Intranet -ContentAddress http://intranet.obrotro.test/ | ForEach-Object { \"$($_.ApplicationType) $($_.ContentAddress)\" }"));
            Assert.Equal(new[] { "portal" }, Strings("(Set-XAApplication Intranet -Description portal -PassThru).Description"));
            Assert.Equal(new[] { "http://intranet.obrotro.test/" }, Strings("(Get-XAApplication Intranet).ContentAddress"));

            Assert.StartsWith("Error writing app: 'Intranet'", SingleError("New-XAApplication -ApplicationType Content -DisplayName Intranet -ContentAddress http://other.obrotro.test/"));
        }

        [Fact]
        public void LegacyImport_OfAnExportWithoutIconsPublishesTheApplications()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                Strings(@"$t = [Obrotro.XenApp.Core.AppCmoBaseState]
                    $a = $t::new(); $a.AppName = 'Legacy Tool'; $a.BrowserName = 'LegacyTool'; $a.CommandLine = 'tool.exe'; $a.AppType = 'ServerInstalled'; $a.AppTypes = @('InstalledIca')
                    $b = [Obrotro.XenApp.Core.AppServerBinding]::new(); $b.ServerName = 'XA-SRV01'; $a.ServerBindings = @($b)
                    $w = [IO.StreamWriter]::new('" + path + @"'); [Xml.Serialization.XmlSerializer]::new($t.MakeArrayType()).Serialize($w, [Obrotro.XenApp.Core.AppCmoBaseState[]]@($a)); $w.Close()");

                Strings($"Import-XALegacyApplication '{path}'");
                Assert.Equal(new[] { "tool.exe" }, Strings("(Get-XAApplication LegacyTool).CommandLineExecutable"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
