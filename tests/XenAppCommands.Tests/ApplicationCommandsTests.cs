/*
 * Runs the application cmdlets as PowerShell scripts in one ModuleRunspace shared by the class.
 * Tests cover where applications are published, their file types, per-server command lines, launch
 * files, content items, streamed applications, copies and a legacy XML import. Each test uses its
 * own application names, and most leave their applications in place. Checks that must allow other
 * objects use Contains or Intersect. Files on disk go to temporary paths, which the tests delete
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace XenAppCommands.Tests
{
    /// <summary>
    /// The application cmdlets on the farm stand-in, one job group each: where applications are
    /// published (servers, worker groups), their file types, their per-server command lines, the
    /// launch file, content items, streamed applications, copies and the legacy import.
    /// </summary>
    public sealed class ApplicationCommandsTests : IClassFixture<ModuleRunspace>
    {
        private readonly ModuleRunspace _pwsh;

        public ApplicationCommandsTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        [Fact]
        public void Applications_AreListedByTheServersAndWorkerGroupsTheyArePublishedTo()
        {
            // Sketch starts on XA-SRV03. Add-XAApplicationServer adds XA-SRV01 and returns the
            // application; the list is sorted so its stored order does not matter.
            _pwsh.Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Sketch -CommandLineExecutable mspaint.exe -ServerNames XA-SRV03");
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV03" }, _pwsh.Strings("(Add-XAApplicationServer Sketch -ServerNames XA-SRV01).ServerNames | Sort-Object"));
            // Contains allows for other applications also published to XA-SRV01.
            Assert.Contains("Sketch", _pwsh.Strings("(Get-XAApplication -ServerName XA-SRV01).BrowserName"));

            _pwsh.Strings("New-XAWorkerGroup SketchGroup");
            // The worker group then shows in the application, in the listing by worker group and
            // in the report.
            Assert.Equal(new[] { "SketchGroup" }, _pwsh.Strings("(Add-XAApplicationWorkerGroup Sketch -WorkerGroupNames SketchGroup).WorkerGroupNames"));
            Assert.Equal(new[] { "Sketch" }, _pwsh.Strings("(Get-XAApplication -WorkerGroupName SketchGroup).BrowserName"));
            Assert.Equal(new[] { "SketchGroup" }, _pwsh.Strings("(Get-XAApplicationReport Sketch).WorkerGroupNames"));

            // An unknown server gives an error whose message starts with the name; StartsWith
            // ignores the rest of the message.
            Assert.StartsWith("Cannot find server name: 'NO-SUCH-SRV'", _pwsh.Error("Get-XAApplication -ServerName NO-SUCH-SRV").Exception.Message);
        }

        [Fact]
        public void FileTypes_AreAddedListedAndRemoved()
        {
            _pwsh.Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Notes -CommandLineExecutable notepad.exe -ServerNames XA-SRV02");
            // Names come back as given; sorting puts htmlfile before txtfile.
            Assert.Equal(new[] { "htmlfile", "txtfile" }, _pwsh.Strings("(Add-XAApplicationFileType Notes -FileTypeNames txtfile,htmlfile).FileTypes.FileTypeName | Sort-Object"));
            // TXTFILE finds an application with txtfile, so the file type filter ignores case.
            Assert.Contains("Notes", _pwsh.Strings("(Get-XAApplication -FileTypeName TXTFILE).BrowserName"));

            // -PassThru returns the updated application, and the report that follows confirms the
            // change was stored.
            Assert.Equal(new[] { "txtfile" }, _pwsh.Strings("(Remove-XAApplicationFileType Notes -FileTypeNames htmlfile -PassThru).FileTypes.FileTypeName"));
            Assert.Equal(new[] { "txtfile" }, _pwsh.Strings("(Get-XAApplicationReport Notes).FileTypes.FileTypeName"));

            Assert.StartsWith("Cannot find file type name: 'nosuchtype'", _pwsh.Error("Add-XAApplicationFileType Notes -FileTypeNames nosuchtype").Exception.Message);
        }

        [Fact]
        public void ServerBindings_KeepTheCommandLineSetForOneServer()
        {
            _pwsh.Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Pad -CommandLineExecutable notepad.exe -ServerNames XA-SRV01,XA-SRV02");
            // Only XA-SRV02 gets its own executable and working directory.
            _pwsh.Strings(@"Set-XAApplicationServerBinding Pad -ServerName XA-SRV02 -CommandLineExecutable C:\Tools\pad2.exe -WorkingDirectory D:\Work");

            // Each binding is joined as server|executable|directory; XA-SRV01 has empty fields,
            // giving XA-SRV01||.
            Assert.Equal(new[] { "XA-SRV01||", @"XA-SRV02|C:\Tools\pad2.exe|D:\Work" },
                _pwsh.Strings("Get-XAApplicationServerBinding Pad | ForEach-Object { $_.ServerName, $_.CommandLineExecutable, $_.WorkingDirectory -join '|' } | Sort-Object"));
            // XA-SRV03 is not a server of Pad, so there is no binding to set.
            Assert.Equal("Cannot find any bindings for the server.", _pwsh.Error("Set-XAApplicationServerBinding Pad -ServerName XA-SRV03 -CommandLineExecutable x.exe").Exception.Message);
        }

        [Fact]
        public void IcaFile_IsWrittenFromTheApplication()
        {
            // A GUID file name keeps the file apart from other runs, and the finally deletes it
            // even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ica");
            try
            {
                _pwsh.Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Viewer -CommandLineExecutable mspaint.exe -ServerNames XA-SRV03");
                // The expected file is INI-style text: a header with the application's name, then
                // keys for the server, the program and the window size.
                _pwsh.Strings($"New-XAIcaFile Viewer -FilePath '{path}' -WindowType 1024x768");

                string[] lines = File.ReadAllLines(path);
                Assert.Equal("[Viewer]", lines[0]);
                Assert.Contains("Servers=XA-SRV03", lines);
                Assert.Contains("InitialProgram=mspaint.exe", lines);
                Assert.Contains("WindowSize=1024x768", lines);

                Assert.StartsWith("Cannot find app browser name: 'NoSuchApp'", _pwsh.Error($"New-XAIcaFile NoSuchApp -FilePath '{path}.none'").Exception.Message);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>A relative ICA file path is taken from the current location.</summary>
        [Fact]
        public void IcaFile_WithARelativePathIsWrittenInTheCurrentLocation()
        {
            // CreateTempSubdirectory makes a unique empty folder, and Push-Location makes it the
            // location that the relative -FilePath is resolved against.
            string dir = Directory.CreateTempSubdirectory().FullName;
            // Test-Path runs after Pop-Location with the full path, so it finds the file only if
            // it was written in the pushed location.
            Assert.Equal(new[] { "True" }, _pwsh.Strings($"Push-Location '{dir}'; New-XAIcaFile Calculator -FilePath launch.ica; Pop-Location; Test-Path '{dir}/launch.ica'"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ContentItems_ArePublishedAndChanged()
        {
            // A content item has a content address instead of a program; its type and address are
            // read back from the created object.
            Assert.Equal(new[] { "Content http://intranet.obrotro.test/" },
                _pwsh.Strings("New-XAApplication -ApplicationType Content -DisplayName Intranet -ContentAddress http://intranet.obrotro.test/ | ForEach-Object { \"$($_.ApplicationType) $($_.ContentAddress)\" }"));
            Assert.Equal(new[] { "portal" }, _pwsh.Strings("(Set-XAApplication Intranet -Description portal -PassThru).Description"));
            Assert.Equal(new[] { "http://intranet.obrotro.test/" }, _pwsh.Strings("(Get-XAApplication Intranet).ContentAddress"));

            // A second content item with the name Intranet already taken fails with a write error.
            Assert.StartsWith("Error writing app: 'Intranet'", _pwsh.Error("New-XAApplication -ApplicationType Content -DisplayName Intranet -ContentAddress http://other.obrotro.test/").Exception.Message);
        }

        [Fact]
        public void StreamedApplications_OfEachTypeArePublishedFromAProfileReadChangedCopiedListedAndRemoved()
        {
            // A unique root holds an Office folder with the profile and an empty icons.bin; the
            // finally deletes it with everything in it.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(root, "Office");
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllBytes(Path.Combine(folder, "icons.bin"), new byte[0]);
                File.WriteAllText(Path.Combine(folder, "Office.profile"), "<Profile><Apps><App><Name>Writer</Name></App><App><Name>Sheet</Name></App></Apps></Profile>");
                // One application per streamed type, each named after its type, all using the
                // profile program Sheet.
                string[] types = { "StreamedToClient", "StreamedToServer", "StreamedToClientOrInstalled", "StreamedToClientOrStreamedToServer" };
                // Builds a PowerShell list of quoted names, e.g.
                // 'StreamedToClient','StreamedToServer' and so on, for use in the scripts below.
                string names = "'" + String.Join("','", types) + "'";
                // the types that also run on servers name one, and the installed one its program too
                _pwsh.Strings($"foreach ($t in {names}) {{ $a = @{{}}; if ($t -ne 'StreamedToClient') {{ $a.ServerNames = 'XA-SRV01' }}; if ($t -eq 'StreamedToClientOrInstalled') {{ $a.CommandLineExecutable = 'sheet.exe' }}; " +
                    $"New-XAApplication -ApplicationType $t -DisplayName $t -ProfileLocation '{folder}/Office.profile' -ProfileProgramName Sheet @a }}");

                // Each browser name equals its type, so every expected line reads type, type,
                // Sheet.
                Assert.Equal(types.Select(t => t + " " + t + " Sheet"), _pwsh.Strings($"Get-XAApplication {names} | ForEach-Object {{ \"$($_.BrowserName) $($_.ApplicationType) $($_.ProfileProgramName)\" }}"));
                // Set changes all four in one call, and -PassThru returns them in the order given.
                Assert.Equal(types.Select(t => "/x"), _pwsh.Strings($"Set-XAApplication {names} -ProfileProgramArguments /x -PassThru | ForEach-Object ProfileProgramArguments"));
                Assert.Equal(types.Select(t => "/x"), _pwsh.Strings($"Get-XAApplicationReport {names} | ForEach-Object ProfileProgramArguments"));
                // Intersect keeps the listing's order but only these four names, so other
                // applications do not matter, but the order must match types.
                Assert.Equal(types, _pwsh.Strings("(Get-ChildItem XenApp:/Applications).BrowserName").Intersect(types));
                // a copy in the same folder takes a new name, also of the types that run from servers
                Assert.Equal(types.Select(t => t + "-1"), _pwsh.Strings($"Copy-XAApplication {names} | ForEach-Object BrowserName"));

                // Paint is not a program in the profile, so writing the application fails.
                Assert.StartsWith("Error writing app: 'Odd'", _pwsh.Error($"New-XAApplication -ApplicationType StreamedToClient -DisplayName Odd -ProfileLocation '{folder}/Office.profile' -ProfileProgramName Paint").Exception.Message);

                // The originals and their -1 copies are both removed, so the final check finds
                // none of the names.
                _pwsh.Strings($"Remove-XAApplication {names}");
                _pwsh.Strings($"Remove-XAApplication {String.Join(",", types.Select(t => "'" + t + "-1'"))}");
                Assert.Empty(_pwsh.Strings("(Get-ChildItem XenApp:/Applications).BrowserName").Intersect(types));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Copy_ToAnotherFolderTakesABrowserNameThatTheFarmChooses()
        {
            _pwsh.Strings("New-XAApplication -ApplicationType ServerInstalled -DisplayName Jotter -CommandLineExecutable notepad.exe -ServerNames XA-SRV01");
            // Copying to another folder returns one application with a browser name the farm
            // picks; the test only checks that it differs from Jotter.
            string copy = Assert.Single(_pwsh.Strings("Copy-XAApplication Jotter -FolderPath Applications/Finance | ForEach-Object BrowserName"));

            Assert.NotEqual("Jotter", copy);
            // The copy keeps the display name and sits in the target folder.
            Assert.Equal(new[] { "Jotter Applications/Finance" }, _pwsh.Strings($"Get-XAApplication '{copy}' | ForEach-Object {{ \"$($_.DisplayName) $($_.FolderPath)\" }}"));
            Assert.StartsWith("Cannot find app browser name: 'NoSuchApp'", _pwsh.Error("Copy-XAApplication NoSuchApp -FolderPath Applications/Finance").Exception.Message);
        }

        [Fact]
        public void LegacyImport_OfAnExportWithoutIconsPublishesTheApplications()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // Builds one legacy application record in PowerShell, with no icon data, and
                // serializes it in an array with XmlSerializer, so the file has the shape the
                // import reads.
                _pwsh.Strings(@"$t = [Obrotro.XenApp.Core.AppCmoBaseState]
                    $a = $t::new(); $a.AppName = 'Legacy Tool'; $a.BrowserName = 'LegacyTool'; $a.CommandLine = 'tool.exe'; $a.AppType = 'ServerInstalled'; $a.AppTypes = @('InstalledIca')
                    $b = [Obrotro.XenApp.Core.AppServerBinding]::new(); $b.ServerName = 'XA-SRV01'; $a.ServerBindings = @($b)
                    $w = [IO.StreamWriter]::new('" + path + @"'); [Xml.Serialization.XmlSerializer]::new($t.MakeArrayType()).Serialize($w, [Obrotro.XenApp.Core.AppCmoBaseState[]]@($a)); $w.Close()");

                // The import publishes the record under its browser name, and its command line
                // reads back as the executable.
                _pwsh.Strings($"Import-XALegacyApplication '{path}'");
                Assert.Equal(new[] { "tool.exe" }, _pwsh.Strings("(Get-XAApplication LegacyTool).CommandLineExecutable"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
