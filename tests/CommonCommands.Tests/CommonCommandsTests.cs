/*
 * Runs the cmdlets of the common-commands PowerShell module in one shared ModuleRunspace and
 * checks their output objects and error records. Each test gets its own temp folder for the files
 * it writes, created in the constructor and deleted in Dispose; tests that touch the registry set
 * OBROTRO_REGISTRY_ROOT under that folder and restore the old value afterwards. Icons are compared
 * by their IconFormats list, such as "32x32, 4 bpp" and "16x16, 32 bpp" for Sample.ico, and
 * failures by exact exception message.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Win32;
using Obrotro.Common.Commands;
using Obrotro.Common.Commands.Data;
using Xunit;

namespace CommonCommands.Tests
{
    /// <summary>
    /// IClassFixture shares one ModuleRunspace across the class while xUnit builds a new instance
    /// per test, so the constructor and Dispose run around every test but runspace state such as
    /// the current location carries over.
    /// </summary>
    public sealed class CommonCommandsTests : IClassFixture<ModuleRunspace>, IDisposable
    {
        private static readonly string SampleIco = Path.Combine(AppContext.BaseDirectory, "Sample.ico");
        private readonly ModuleRunspace _pwsh;
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each instance gets its own
        /// folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "common-commands-" + Guid.NewGuid().ToString("N"));

        public CommonCommandsTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static string[] Formats(object icon)
        {
            // The cast throws InvalidCastException if the cmdlet returned anything other than a
            // CtxIcon.
            return ((CtxIcon)icon).IconFormats;
        }

        [Fact]
        public void ImportModule_ExportsTheCommonCmdlets()
        {
            var names = _pwsh.Run("(Get-Command -Module Obrotro.Common.Commands).Name", out var errors).Select(o => (string)o.BaseObject);

            Assert.Empty(errors);
            // Names are sorted ordinally so the check does not depend on the order Get-Command
            // lists them in; all eleven must match exactly.
            Assert.Equal(new[]
            {
                "Clear-CtxTraceSession", "Copy-CtxSystemInformation", "Copy-CtxTraceLog", "Get-CtxConfigurationLogReport", "Get-CtxIcon",
                "Get-CtxProfileApplication", "Get-CtxTraceProvider", "Get-CtxTraceSession", "New-CtxInformationPackage",
                "Start-CtxTraceSession", "Stop-CtxTraceSession",
            }, names.OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void TraceServiceCmdlets_RefuseToRunInA64BitProcess()
        {
            // One script calls eight trace and support cmdlets, after building a provider for
            // Start-CtxTraceSession.
            _pwsh.Run(
                "$p = [Obrotro.Common.Commands.Data.CtxTraceProvider]::new('Provider', '')\n" +
                "Get-CtxTraceSession\nStart-CtxTraceSession -TraceProviders $p\nStop-CtxTraceSession\nClear-CtxTraceSession\n" +
                "Get-CtxTraceProvider\nCopy-CtxTraceLog\nCopy-CtxSystemInformation\nNew-CtxInformationPackage -SupportNumber 42",
                out var errors);

            // One error per cmdlet, all with the same message.
            Assert.Equal(8, errors.Length);
            Assert.All(errors, e => Assert.Equal("This cmdlet must run in a 32-bit PowerShell process.", e.Exception.Message));
        }

        [Fact]
        public void GetCtxIcon_ReturnsTheBuiltInIcons()
        {
            var desktop = _pwsh.Run("Get-CtxIcon -TypeDefault PublishedDesktop", out var errors);
            Assert.Empty(errors);
            // The desktop default is a single icon with one 32x32 format.
            Assert.Equal(new[] { "32x32, 32 bpp" }, Formats(Assert.Single(desktop).BaseObject));

            Assert.Equal(9, _pwsh.Run("Get-CtxIcon -ObrotroProvided", out errors).Count);

            _pwsh.Run("Get-CtxIcon -TypeDefault All", out errors);
            // All is refused as a TypeDefault value with ArgumentOutOfRangeException.
            Assert.IsType<ArgumentOutOfRangeException>(Assert.Single(errors).Exception);
        }

        [Fact]
        public void GetCtxIcon_ReadsAFileAndReportsOneItCannotRead()
        {
            // Two calls in one script: the sample file gives one icon, the missing file the only
            // error, whose message names the path.
            var icons = _pwsh.Run($"Get-CtxIcon -FileName '{SampleIco}'; Get-CtxIcon -FileName '{_dir}/none.exe'", out var errors);

            Assert.Equal(new[] { "32x32, 4 bpp", "16x16, 32 bpp" }, Formats(Assert.Single(icons).BaseObject));
            Assert.Equal($"Cannot read the location {_dir}/none.exe.", Assert.Single(errors).Exception.Message);
        }

        [Fact]
        public void GetCtxIcon_TakesBackItsOwnIconsAndRawIconData()
        {
            // A CtxIcon piped back into Get-CtxIcon comes out as one icon with one 32x32 format.
            var piped = _pwsh.Run("Get-CtxIcon -TypeDefault Content | Get-CtxIcon", out var errors);
            var raw = _pwsh.Run($"Get-CtxIcon -IconData ([IO.File]::ReadAllBytes('{SampleIco}')) -Index 0", out errors);

            Assert.Empty(errors);
            Assert.Equal(new[] { "32x32, 32 bpp" }, Formats(Assert.Single(piped).BaseObject));
            // EncodedIconData is base64 of the bytes passed with -IconData, so decoding it gives
            // back Sample.ico unchanged.
            Assert.Equal(File.ReadAllBytes(SampleIco), Convert.FromBase64String(((CtxIcon)Assert.Single(raw).BaseObject).EncodedIconData));
        }

        [Fact]
        public async Task GetCtxIcon_FindsTheIconOfAContentLocation()
        {
            // The variable is set for the whole process, cmdlets included, and its previous value
            // is restored in finally.
            var previousRoot = Environment.GetEnvironmentVariable("OBROTRO_REGISTRY_ROOT");
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(_dir, "registry"));
            // Binding to port 0 lets the OS pick a free loopback port; the listener is stopped at
            // once so HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var web = new HttpListener();
            web.Prefixes.Add($"http://127.0.0.1:{port}/");
            web.Start();
            try
            {
                // DefaultIcon for ".txt" names Sample.ico at icon index 0, in the "path,index"
                // form.
                using (var key = Registry.ClassesRoot.CreateSubKey(@".txt\DefaultIcon"))
                {
                    key.SetValue(null, SampleIco + ",0");
                }
                // Answers exactly one request: "/favicon.ico" gets the sample bytes, any other
                // path a 404; GetContext blocks until that request arrives.
                var served = Task.Run(() =>
                {
                    var context = web.GetContext();
                    var ok = context.Request.Url.AbsolutePath == "/favicon.ico";
                    context.Response.StatusCode = ok ? 200 : 404;
                    if (ok)
                    {
                        context.Response.OutputStream.Write(File.ReadAllBytes(SampleIco));
                    }
                    context.Response.Close();
                });

                // A file URL ending in .txt should yield one icon through the DefaultIcon key set
                // above.
                var fileType = _pwsh.Run("Get-CtxIcon -ContentLocation file:///docs/readme.txt", out var errors);
                Assert.Empty(errors);
                Assert.Single(fileType);

                // For an http page the icon comes from /favicon.ico on the same host, so the
                // formats match Sample.ico.
                var favicon = _pwsh.Run($"Get-CtxIcon -ContentLocation http://127.0.0.1:{port}/docs/index.html", out errors);
                Assert.Empty(errors);
                Assert.Equal(new[] { "32x32, 4 bpp", "16x16, 32 bpp" }, Formats(Assert.Single(favicon).BaseObject));
                // Awaiting the server task surfaces any fault in it; WaitAsync throws
                // TimeoutException after 10 seconds instead of hanging.
                await served.WaitAsync(TimeSpan.FromSeconds(10));

                // With -IgnoreFavIcon the same page yields no icon and one "has no icon" error.
                Assert.Empty(_pwsh.Run($"Get-CtxIcon -ContentLocation http://127.0.0.1:{port}/docs/index.html -IgnoreFavIcon", out errors));
                Assert.Equal($"http://127.0.0.1:{port}/docs/index.html has no icon.", Assert.Single(errors).Exception.Message);
            }
            finally
            {
                // Closing the listener releases the port even when an assertion failed.
                web.Close();
                Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", previousRoot);
            }
        }

        [Fact]
        public void GetCtxIcon_SeparatesTheProgramFromACommandLine()
        {
            // A folder name with a space tests how the command line is split; app.exe is a copy of
            // the sample icon, so it has an icon to read.
            Directory.CreateDirectory(Path.Combine(_dir, "my apps"));
            File.Copy(SampleIco, Path.Combine(_dir, "my apps", "app.exe"));
            File.WriteAllText(Path.Combine(_dir, "notes.txt"), "no icon here");

            // Four forms: a quoted path followed by an argument, an unquoted path with a space
            // followed by -x, the same path without ".exe", and a text file.
            var icons = _pwsh.Run(
                $"Get-CtxIcon -FileName '\"{_dir}/my apps/app.exe\" /quiet'\n" +
                $"Get-CtxIcon -FileName '{_dir}/my apps/app.exe -x'\n" +
                $"Get-CtxIcon -FileName '{_dir}/my apps/app'\n" +
                $"Get-CtxIcon -FileName '{_dir}/notes.txt'",
                out var errors);

            // Three icons and a single error, for the text file only.
            Assert.Equal(3, icons.Count);
            Assert.Equal($"{_dir}/notes.txt has no icon.", Assert.Single(errors).Exception.Message);
        }

        [Fact]
        public void GetCtxProfileApplication_ReadsTheAppsOfAProfileFolder()
        {
            var folder = Path.Combine(_dir, "Office");
            Directory.CreateDirectory(folder);
            var icon = File.ReadAllBytes(SampleIco);
            File.WriteAllBytes(Path.Combine(folder, "icons.bin"), icon);
            // Size equals the file length and Offset is 0, so the entry covers all of icons.bin;
            // both apps use it.
            var iconEntry = $"<Icons><Icon><Size>{icon.Length}</Size><Offset>0</Offset><Default>1</Default><MultiImage>0</MultiImage></Icon></Icons>";
            File.WriteAllText(Path.Combine(folder, "Office.profile"),
                "<Profile><Apps><App><Name>Editor</Name><FTAs><FTA><Name>Text</Name><Description>Text file</Description>" +
                "<Extensions><Extension>.txt</Extension></Extensions><MimeTypes><MimeType>text/plain</MimeType></MimeTypes>" +
                "<Executables><Executable>edit.exe</Executable></Executables></FTA></FTAs>" + iconEntry + "</App>" +
                "<App><Name>Viewer</Name>" + iconEntry + "</App></Apps></Profile>");
            var profile = Path.Combine(folder, "Office.profile");

            // Three paths: the real profile, one in a folder that does not exist, and a relative
            // one.
            var apps = _pwsh.Run($"Get-CtxProfileApplication '{profile}', '{_dir}/Gone/Gone.profile', 'relative.profile'", out var errors)
                .Select(o => (CtxProfileApplication)o.BaseObject).ToArray();

            Assert.Equal(new[] { "Editor", "Viewer" }, apps.Select(a => a.ProgramName));
            var fileType = Assert.Single(apps[0].FileTypes);
            Assert.Equal(new[] { ".txt" }, fileType.Extensions);
            Assert.Equal(new[] { "edit.exe" }, fileType.Executables);
            Assert.Equal(new[] { "32x32, 4 bpp", "16x16, 32 bpp" }, apps[1].DefaultIcon.IconFormats);
            Assert.Equal(2, errors.Length);
            Assert.StartsWith($"Error reading the profile {_dir}/Gone/Gone.profile: ", errors[0].Exception.Message);
            // The relative path fails argument checking on fileName, and the cmdlet prefixes that
            // message with its own.
            Assert.Equal("Error reading the profile relative.profile: relative.profile is not a valid profile path. (Parameter 'fileName')", errors[1].Exception.Message);

            // "viewer" matches the app "Viewer", so the program name is compared without regard to
            // case.
            var viewerIcon = _pwsh.Run($"Get-CtxIcon -ProfileLocation '{profile}' -ProfileProgramName viewer -ProfileDefault", out errors);
            Assert.Empty(errors);
            Assert.Single(viewerIcon);
        }

        [Fact]
        public void GetCtxConfigurationLogReport_ReadsTheConnectionFromTheDataLinkFile()
        {
            var udl = Path.Combine(_dir, "log.udl");
            // A data link file: the [oledb] header, a comment line, then the connection string.
            File.WriteAllText(udl, "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\nProvider=SQLOLEDB.1;Data Source=127.0.0.1\r\n");

            Assert.Empty(_pwsh.Run($"Get-CtxConfigurationLogReport -DataLinkPath '{udl}' -ItemType Application", out var errors));

            // OLE DB exists only on Windows: the report's own error path says so.
            var error = Assert.Single(errors);
            // TargetObject is the connection string read from the file, not the file path.
            Assert.Equal("Provider=SQLOLEDB.1;Data Source=127.0.0.1", error.TargetObject);
            Assert.Equal("An unexpected error occurred while reading the configuration log.\nSystem.Data.OleDb is not supported on this platform.", error.Exception.Message);
        }

        [Fact]
        public void GetCtxConfigurationLogReport_FindsADataLinkFileRelativeToTheShellLocation()
        {
            File.WriteAllText(Path.Combine(_dir, "log.udl"), "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\nProvider=SQLOLEDB.1;Data Source=127.0.0.1\r\n");

            // Push-Location makes the relative path resolve against the shell's location;
            // Pop-Location in finally keeps the shared runspace from staying there for later
            // tests.
            _pwsh.Run($"Push-Location '{_dir}'; try {{ Get-CtxConfigurationLogReport -DataLinkPath log.udl -ItemType Application }} finally {{ Pop-Location }}", out var errors);

            Assert.Equal("Provider=SQLOLEDB.1;Data Source=127.0.0.1", Assert.Single(errors).TargetObject);
        }

        [Fact]
        public void EnvironmentVariableExpansion_ExpandsTheReferencesInARemoteValue()
        {
            var previousRoot = Environment.GetEnvironmentVariable("OBROTRO_REGISTRY_ROOT");
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(_dir, "registry"));
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    key.SetValue("SystemRoot", @"C:\Windows");
                }
                using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment"))
                {
                    // The ExpandString kind marks TEMP as holding references to be expanded.
                    key.SetValue("TEMP", @"%SystemRoot%\TEMP", RegistryValueKind.ExpandString);
                }

                using (var expansion = new EnvironmentVariableExpansion("localhost"))
                {
                    // %TEMP% becomes %SystemRoot%\TEMP from the session environment key,
                    // SystemRoot becomes C:\Windows, giving C:\Windows\TEMP\setup.exe.
                    Assert.Equal(@"C:\Windows\TEMP\setup.exe", expansion.ExpandEnvironmentVariables(@"%TEMP%\setup.exe"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", previousRoot);
            }
        }
    }
}
