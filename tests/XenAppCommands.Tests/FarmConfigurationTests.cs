/*
 * Exercises the module's farm-level cmdlets through a runspace shared by every test in the class.
 * Each test writes values with one cmdlet and reads them back with another, then compares the
 * exact message of a rejected or unreachable case. Strings asserts that a script wrote no error
 * and turns its output into strings, while Error asserts that exactly one error was written and
 * returns it. The runspace and the farm data behind it persist from test to test, so the HMR test,
 * the virtual IP range, the print server, the compatibility entry, the mapping and the client
 * printer are removed again before their tests end. The tests rely on preset servers XA-SRV01 to
 * XA-SRV03 and on preset printers and clients.
 */
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace XenAppCommands.Tests
{
    /// <summary>
    /// The printer, farm and server configuration, configuration log, licence server, HMR test and
    /// virtual IP cmdlets on the farm stand-in, one cmdlet group each.
    /// </summary>
    public sealed class FarmConfigurationTests : IClassFixture<ModuleRunspace>
    {
        /// <summary>
        /// The one ModuleRunspace that xUnit builds for the whole class, so values written by one
        /// test stay visible to the next.
        /// </summary>
        private readonly ModuleRunspace _pwsh;

        /// <summary>
        /// xUnit passes the same fixture instance to each test's new class instance.
        /// </summary>
        public FarmConfigurationTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        [Fact]
        public void FarmAndServerConfiguration_WrittenValuesAreReadBack()
        {
            // Strings is called only for its side effect, but it still fails the test if the
            // cmdlet writes any error.
            _pwsh.Strings("Set-XAFarmConfiguration -SessionReliabilityTimeout 240 -KeepAliveEnabled $true -KeepAliveTimeout 50 -LicenseServerPortNumber 27010 -RespondRasServers $true");
            // The -f format joins the five properties into a single string, so the whole read-back
            // is one array element, with booleans rendered as True.
            Assert.Equal(new[] { "240 True 50 27010 True" }, _pwsh.Strings(
                "Get-XAFarmConfiguration | ForEach-Object { '{0} {1} {2} {3} {4}' -f $_.SessionReliabilityTimeout, $_.KeepAliveEnabled, $_.KeepAliveTimeout, $_.LicenseServerPortNumber, $_.RespondRasServers }"));
            // A zero offline licence period is refused, and the full message with its code is
            // compared verbatim.
            Assert.Equal("Error writing farm configuration. (0x80000002)", _pwsh.Error("Set-XAFarmConfiguration -OfflineLicensePeriod 0").Exception.Message);

            // The second server runs its own health tests, the others take the farm's.
            Assert.Equal(new[] { "XA-SRV01 True", "XA-SRV02 False" }, _pwsh.Strings(
                "Get-XAServerConfiguration XA-SRV01,XA-SRV02 | ForEach-Object { '{0} {1}' -f $_.ServerName, $_.HmrUseFarmSettings }"));
        }

        [Fact]
        public void ConfigurationLogAndLicenseServer_AnswerFromTheServersThatAreReachable()
        {
            // Port 0 lets the system choose a free port. Whether this listener is running is the
            // only thing that differs between the passing checks and the failing ones below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The chosen port can only be read from LocalEndpoint after Start.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                // Succeeds only because something is accepting connections on that port.
                Assert.Equal(new[] { "True" }, _pwsh.Strings($"Test-XALicenseServer 127.0.0.1 -PortNumber {port}"));
                // The connection string points the log database at the listener's port, and the
                // piped report echoes back the credential's user name.
                Assert.Equal(new[] { "SqlServer cfg-test" }, _pwsh.Strings(
                    "$cred = [pscredential]::new('cfg-test', (ConvertTo-SecureString 'Secret#1' -AsPlainText -Force)); " +
                    $"Set-XAConfigurationLog -LoggingEnabled $true -DatabaseType SqlServer -DatabaseUser $cred -ConnectionString 'Server=127.0.0.1,{port};Database=log' -PassThru | " +
                    "ForEach-Object { '{0} {1}' -f $_.DatabaseType, $_.UserName }"));
                // Clearing the log is expected to write no error while the database port answers.
                _pwsh.Strings("Clear-XAConfigurationLog");
            }
            finally
            {
                // Stopping in finally releases the port even if an assertion above fails, and the
                // checks after this block depend on the port being closed.
                listener.Stop();
            }

            // StartsWith is used because the message goes on past the host name.
            Assert.StartsWith("Cannot reach the configuration logging database server 127.0.0.1", _pwsh.Error("Clear-XAConfigurationLog").Exception.Message);
            // Run is used instead of Strings or Error because this cmdlet both outputs False and
            // writes an error, and both are checked.
            var output = _pwsh.Run($"Test-XALicenseServer 127.0.0.1 -PortNumber {port}", out var errors);
            // BaseObject unwraps the PSObject so the boxed boolean compares equal to false.
            Assert.Equal(new object[] { false }, output.Select(o => o.BaseObject));
            Assert.Equal("Error reaching license server. (0x80000006)", Assert.Single(errors).Exception.Message);
            // The .invalid top-level domain is reserved and never resolves; Out-Null drops any
            // output so only the single error is checked.
            Assert.Equal("Error invalid license server. (0x80000072)", _pwsh.Error("Test-XALicenseServer no-such-host.invalid | Out-Null").Exception.Message);
        }

        [Fact]
        public void HmrTests_AreCreatedChangedRenamedAndRemoved()
        {
            // Creates an HMR test at farm level with a 60-second interval.
            _pwsh.Strings("New-XAHmrTest HMR-Test -FilePath probe.exe -Interval 60 -RecoveryAction AlertOnly");
            // PassThru returns the changed test, so the new interval is read from the Set result
            // itself.
            Assert.Equal(new[] { "120" }, _pwsh.Strings("(Set-XAHmrTest HMR-Test -Interval 120 -PassThru).Interval"));
            // The renamed test keeps the interval set above, which shows rename carries the
            // settings over.
            Assert.Equal(new[] { "HMR-Renamed 120" }, _pwsh.Strings(
                "Rename-XAHmrTest HMR-Test -NewName HMR-Renamed -PassThru | ForEach-Object { '{0} {1}' -f $_.TestName, $_.Interval }"));
            _pwsh.Strings("Remove-XAHmrTest HMR-Renamed");
            // After removal, a lookup by the new name fails with a not-found message.
            Assert.Equal("Cannot find HMR test: 'HMR-Renamed'. (0x80320007)", _pwsh.Error("Get-XAHmrTest HMR-Renamed").Exception.Message);

            // Selecting by server returns that server's own tests.
            Assert.Equal(new[] { "Spooler Check" }, _pwsh.Strings("(Get-XAHmrTest -ServerName XA-SRV02).TestName"));
            // XA-SRV01 takes the farm's tests (HmrUseFarmSettings is True in the first test), so
            // adding a test of its own is refused.
            Assert.Equal("Error server inherits tests from farm: 'XA-SRV01'. (0x80000001)",
                _pwsh.Error("New-XAHmrTest HMR-Own -FilePath probe.exe -ServerName XA-SRV01").Exception.Message);
        }

        [Fact]
        public void VirtualIPRanges_AreAddedAndRemovedAndMayNotOverlap()
        {
            // The 20 addresses of the range are split five per server between two servers.
            _pwsh.Strings("New-XAVirtualIPRange 10.9.0.1-10.9.0.20 255.255.255.0 -ServerNameAndCount XA-SRV01:5,XA-SRV03:5");
            // The nested pipeline joins each server's name and count, so the whole allotment
            // compares as one string.
            Assert.Equal(new[] { "XA-SRV01:5,XA-SRV03:5" }, _pwsh.Strings(
                "Get-XAVirtualIPRange | Where-Object IPRange -eq 10.9.0.1-10.9.0.20 | ForEach-Object { ($_.Servers | ForEach-Object { '{0}:{1}' -f $_.ServerName, $_.Count }) -join ',' }"));
            Assert.Equal("Error writing virtual IP range. (0x80000002)",
                _pwsh.Error("New-XAVirtualIPRange 10.9.0.15-10.9.0.30 255.255.255.0 -ServerNameAndCount XA-SRV02:1").Exception.Message);

            // PassThru returns the removed range.
            Assert.Equal(new[] { "10.9.0.1-10.9.0.20" }, _pwsh.Strings("(Remove-XAVirtualIPRange 10.9.0.1-10.9.0.20 -PassThru).IPRange"));
            // The wildcard confirms that no 10.9 range remains, including the refused overlapping
            // one.
            Assert.Empty(_pwsh.Strings("Get-XAVirtualIPRange | Where-Object IPRange -like 10.9.*"));
        }

        [Fact]
        public void PrintServersPrintersAndDrivers_AreImportedReplicatedAndListed()
        {
            // Importing with a credential brings in the print server's printers, and Floor2-Color
            // is read back from it.
            _pwsh.Strings("Import-XAPrintServer PRN-02 -Credential ([pscredential]::new('printadmin', (ConvertTo-SecureString 'Secret#1' -AsPlainText -Force)))");
            Assert.Equal(new[] { "PRN-02 HP Universal Printing PS" }, _pwsh.Strings(
                "Get-XAPrinter Floor2-Color | ForEach-Object { '{0} {1}' -f $_.ServerName, $_.DriverName }"));
            // The imported printer also appears under the Printers folder of the XenApp: provider
            // drive.
            Assert.Contains("Floor2-Color", _pwsh.Strings("(Get-ChildItem XenApp:/Printers).PrinterName"));
            // PassThru here returns the print server's name as a string.
            Assert.Equal(new[] { "PRN-02" }, _pwsh.Strings("Remove-XAPrintServer PRN-02 -PassThru"));
            // Removing the print server also removes its printers.
            Assert.Empty(_pwsh.Strings("Get-XAPrinter Floor2-*"));
            // A print server that cannot be imported is reported by name with an error code.
            Assert.Equal("Error importing print server: 'PRN-NONE'. (0x80000006)", _pwsh.Error(
                "Import-XAPrintServer PRN-NONE -Credential ([pscredential]::new('printadmin', (ConvertTo-SecureString 'Secret#1' -AsPlainText -Force)))").Exception.Message);

            // Copies the driver from XA-SRV01 to XA-SRV02.
            _pwsh.Strings("Replicate-XAPrinterDriver 'HP Universal Printing PS' -SourceServerName XA-SRV01 -TargetServerName XA-SRV02");
            // Sort-Object makes the comparison independent of the order servers are returned in.
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02" }, _pwsh.Strings("(Get-XAServer -DriverName 'HP Universal Printing PS').ServerName | Sort-Object"));
            Assert.Contains("HP Universal Printing PS", _pwsh.Strings("(Get-ChildItem XenApp:/PrinterDrivers).DriverName"));

            // Adds an auto-replication entry for the driver with XA-SRV03 as its server.
            _pwsh.Strings("New-XAAutoReplicatedPrinterDriver 'Canon Generic PCL6 Driver' XA-SRV03");
            // After the entry is added, the driver is expected to be listed on XA-SRV01.
            Assert.Contains("Canon Generic PCL6 Driver", _pwsh.Strings("(Get-XAPrinterDriver -ServerName XA-SRV01).DriverName"));
            Assert.Equal(new[] { "XA-SRV03" }, _pwsh.Strings("(Remove-XAAutoReplicatedPrinterDriver 'Canon Generic PCL6 Driver' XA-SRV03 -PassThru).ServerName"));
            // The wildcard lookup is empty once the only matching entry is gone.
            Assert.Empty(_pwsh.Strings("Get-XAAutoReplicatedPrinterDriver Canon*"));
        }

        [Fact]
        public void DriverListsAndClientPrinters_AreCreatedChangedAndRemoved()
        {
            // A compatibility entry is keyed by driver name, version and bitness, and starts out
            // disallowed.
            _pwsh.Strings("New-XAPrinterDriverCompatibility 'Test Driver' 6.0 -Is64Bit $true -Allowed $false");
            // Set with the same three keys flips Allowed, and PassThru reports the result.
            Assert.Equal(new[] { "True" }, _pwsh.Strings("(Set-XAPrinterDriverCompatibility 'Test Driver' 6.0 -Is64Bit $true -Allowed $true -PassThru).Allowed"));
            // Removal needs the same three keys.
            _pwsh.Strings("Remove-XAPrinterDriverCompatibility 'Test Driver' 6.0 -Is64Bit $true");
            // A lookup by name alone fails once that driver's only entry is gone.
            Assert.Equal("Driver does not exist. (0x80320007)", _pwsh.Error("Get-XAPrinterDriverCompatibility 'Test Driver'").Exception.Message);
            // 6.1 names no driver platform.
            Assert.Equal("Error creating driver: 'Test Driver'. (0x80000002)",
                _pwsh.Error("New-XAPrinterDriverCompatibility 'Test Driver' 6.1 -Is64Bit $true -Allowed $false").Exception.Message);

            // Maps a client driver name to a server driver for a given OS version and bitness.
            _pwsh.Strings("New-XAPrinterDriverMapping 'Test Client Driver' 'HP Universal Printing PCL 6' -OSVersion 6.0 -Is64Bit $true");
            // Only the server driver changes; the client driver name alone picks the mapping.
            Assert.Equal(new[] { "HP Universal Printing PS" }, _pwsh.Strings(
                "(Set-XAPrinterDriverMapping 'Test Client Driver' -ServerDriverName 'HP Universal Printing PS' -PassThru).ServerDriverName"));
            _pwsh.Strings("Remove-XAPrinterDriverMapping 'Test Client Driver'");
            // The mapping list no longer names the client driver.
            Assert.DoesNotContain("Test Client Driver", _pwsh.Strings("(Get-XAPrinterDriverMapping).ClientDriverName"));

            // The arguments are client name, printer name, driver and port.
            _pwsh.Strings("New-XAClientPrinter TEST-CLIENT 'Test Printer' 'HP LaserJet 4' LPT1:");
            // Reset reports the printer as not downloaded.
            Assert.Equal(new[] { "Test Printer False" }, _pwsh.Strings(
                "Reset-XAClientPrinter TEST-CLIENT -PassThru | ForEach-Object { '{0} {1}' -f $_.PrinterName, $_.Downloaded }"));
            // Reset also works on a preset client, not only on one created here.
            Assert.Equal(new[] { "False" }, _pwsh.Strings("(Reset-XAClientPrinter WINCE-TERM01 -PassThru).Downloaded"));
            _pwsh.Strings("Remove-XAClientPrinter TEST-CLIENT");
            // After removal, a lookup by client name fails with its code.
            Assert.Equal("Cannot find printer: 'TEST-CLIENT'. (0x80320007)", _pwsh.Error("Get-XAClientPrinter TEST-CLIENT").Exception.Message);
        }
    }
}
