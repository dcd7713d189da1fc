/*
 * Runs the server, counter, hotfix and session cmdlets in one ModuleRunspace shared by the class
 * and checks their output against the farm's fixed data. Most assertions compare the string arrays
 * from Strings, which also fails on any written error. Where an error is expected, Run or ErrorId
 * returns it. Some tests change farm state that later tests see: a server's edition and logon
 * mode, and a stopped session. The worker group created here is removed in the same test.
 */
using System;
using System.Linq;
using Xunit;

namespace XenAppCommands.Tests
{
    /// <summary>
    /// The server, counter and session cmdlets on the farm stand-in, whose connected server is this
    /// machine's own (named by the machine name, in Zone-B).
    /// </summary>
    public sealed class ServersAndSessionsTests : IClassFixture<ModuleRunspace>
    {
        private readonly ModuleRunspace _pwsh;

        public ServersAndSessionsTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        [Fact]
        public void Servers_AreSelectedByApplicationWorkerGroupAndLocalhost()
        {
            // Sort-Object makes the comparison independent of the order in which the servers are
            // listed.
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02" }, _pwsh.Strings("(Get-XAServer -BrowserName Calculator).ServerName | Sort-Object"));

            // The worker group's own read-back of its server names is not this test's job.
            _pwsh.Run("New-XAWorkerGroup WG-Servers -ServerNames XA-SRV02,XA-SRV03", out _);
            // The two servers given to New-XAWorkerGroup above are the ones selected through the
            // group.
            Assert.Equal(new[] { "XA-SRV02", "XA-SRV03" }, _pwsh.Strings("(Get-XAServer -WorkerGroupName WG-Servers).ServerName | Sort-Object"));
            // The group is removed so that Get-XAWorkerGroup WG-* in XenAppCommandsTests still
            // finds nothing on the same farm.
            _pwsh.Run("Remove-XAWorkerGroup WG-Servers", out _);

            // The script joins each server's name, zone and edition with spaces, so one string
            // checks all three for the local machine.
            Assert.Equal(new[] { Environment.MachineName + " Zone-B Enterprise" },
                _pwsh.Strings("Get-XAServer -LocalhostOnly | ForEach-Object { \"$($_.ServerName) $($_.ZoneName) $($_.ObrotroEdition)\" }"));
            // -Full adds the FQDN, here the machine name under obrotro.test.
            Assert.Equal(new[] { Environment.MachineName + ".obrotro.test" }, _pwsh.Strings("(Get-XAServer -LocalhostOnly -Full).ServerFqdn"));
        }

        [Fact]
        public void ServerEditionAndLogOnMode_AreWrittenAndReadBack()
        {
            // -PassThru makes the cmdlet write the changed server, so the new edition is read from
            // its result.
            Assert.Equal(new[] { "Platinum" }, _pwsh.Strings("(Set-XAServerEdition XA-SRV02 -Edition Platinum -PassThru).ObrotroEdition"));
            // The same edition is read back in its short string form.
            Assert.Equal(new[] { "PLT" }, _pwsh.Strings("(Get-XAServer XA-SRV02).ObrotroEditionString"));

            // Strings is called only to fail the test if the cmdlet writes an error.
            _pwsh.Strings("Disable-XAServerLogOn XA-SRV03");
            // Disable-XAServerLogOn shows up as LogOnMode ProhibitLogOns on the next read.
            Assert.Equal(new[] { "ProhibitLogOns" }, _pwsh.Strings("(Get-XAServer XA-SRV03).LogOnMode"));

            // The error for an unknown server is reported under the id SetServerData.
            Assert.Equal("SetServerData", _pwsh.ErrorId("Set-XAServerEdition NO-SUCH-SRV -Edition Platinum"));
        }

        /// <summary>A server name that names no server does not keep the hotfixes of the next ones from being read.</summary>
        [Fact]
        public void Hotfixes_OfTheServersAfterAnUnknownNameAreRead()
        {
            // Run is used instead of Strings because one error is expected. The output still holds
            // the hotfix of the valid server that follows the unknown name.
            Assert.Equal(new[] { "XA650W2K8R2X64R01" },
                _pwsh.Run("(Get-XAServerHotfix -ServerName NO-SUCH-SRV,XA-SRV03).HotfixName", out var errors).Select(o => o.ToString()));
            // The single error comes from resolving the unknown name; the part after the comma,
            // the cmdlet name, is dropped.
            Assert.Equal("GetUidByName", Assert.Single(errors).FullyQualifiedErrorId.Split(',')[0]);
        }

        /// <summary>A server name that names no server does not keep the counters of the next ones from being read.</summary>
        [Fact]
        public void Counters_OfTheServersAfterAnUnknownNameAreRead()
        {
            Assert.Equal(new[] { "XA-SRV01" },
                _pwsh.Run("(Get-XAServerCounter -ServerName NO-SUCH-SRV,XA-SRV01).ServerName", out var errors).Select(o => o?.ToString()));
            // The message names the server that could not be found.
            Assert.Contains("NO-SUCH-SRV", Assert.Single(errors).Exception.Message);
        }

        [Fact]
        public void Counters_OfAServerAreItsSessionsTotalsAndACapIsKept()
        {
            // One script writes three numbers, parsed as long: the server's bytes sent before and
            // after compression, then the sum of the before-compression bytes over that server's
            // session counters.
            var totals = _pwsh.Strings("$s = Get-XAServerCounter XA-SRV01; $s.BytesSentPreCompression; $s.BytesSentPostCompression; " +
                "((Get-XASession -ServerName XA-SRV01 | Get-XASessionCounter).BytesSentPreCompression | Measure-Object -Sum).Sum").Select(long.Parse).ToArray();
            // The server's before-compression total equals the sum over its sessions.
            Assert.Equal(totals[2], totals[0]);
            // The after-compression figure differs from the before-compression one, so the two are
            // not the same value.
            Assert.NotEqual(totals[1], totals[0]);

            // Sets the bandwidth cap of session 1 on XA-SRV02 and reads it from the object passed
            // through.
            Assert.Equal(new[] { "512" }, _pwsh.Strings("(Set-XASessionCounter XA-SRV02 1 -BandwidthCap 512 -PassThru).BandwidthCap"));
            // A fresh read shows the cap was kept.
            Assert.Equal(new[] { "512" }, _pwsh.Strings("(Get-XASessionCounter XA-SRV02 1).BandwidthCap"));

            // Session 99 does not exist on XA-SRV02, and the error carries GetSmcSessionCounters.
            Assert.Equal("GetSmcSessionCounters", _pwsh.ErrorId("Get-XASessionCounter XA-SRV02 99"));
        }

        [Fact]
        public void Sessions_AreFoundAcrossTheFarmMessagedAndStopped()
        {
            // Without a filter, sessions are listed across the whole farm.
            var farm = _pwsh.Strings("(Get-XASession).AccountName");
            // Assert.Subset checks that alice, carol and dave are all among the accounts listed.
            Assert.Subset(farm.ToHashSet(), new[] { @"OBROTRO\alice", @"OBROTRO\carol", @"OBROTRO\dave" }.ToHashSet());
            // -Farm lists the same number of sessions as the unfiltered call.
            Assert.Equal(farm.Length, _pwsh.Strings("Get-XASession -Farm").Length);
            Assert.Equal(new[] { @"OBROTRO\alice", @"OBROTRO\bob", @"OBROTRO\carol" }, _pwsh.Strings("(Get-XASession -BrowserName Calculator).AccountName | Sort-Object"));
            // The account name is single-quoted by nothing in PowerShell, and the backslash is
            // kept as part of the argument.
            Assert.Equal(new[] { "XA-SRV02" }, _pwsh.Strings(@"(Get-XASession -AccountDisplayName OBROTRO\carol).ServerName"));
            // XA-SRV02 has exactly one session, and its client address is filled in when -Full is
            // given.
            Assert.NotEmpty(Assert.Single(_pwsh.Strings("(Get-XASession -ServerName XA-SRV02 -Full).ClientAddress")));

            // Only the absence of errors is checked for the message.
            _pwsh.Strings("Send-XASessionMessage -ServerName XA-SRV02 -SessionId 1 -MessageBody 'Restart at 18:00'");
            Assert.Contains(@"OBROTRO\erin", _pwsh.Strings("(Get-XASession -LocalhostOnly).AccountName"));
            // The C# "\\" becomes a single backslash inside a single-quoted PowerShell string.
            // Each of erin's local sessions is then stopped by its id.
            _pwsh.Strings("Get-XASession -LocalhostOnly | Where-Object AccountName -eq 'OBROTRO\\erin' | ForEach-Object { Stop-XASession -LocalhostOnly -SessionId $_.SessionId }");
            // After the stop, dave is the only account left on the local server.
            Assert.Equal(new[] { @"OBROTRO\dave" }, _pwsh.Strings("(Get-XASession -LocalhostOnly).AccountName"));

            // Stopping a session id that XA-SRV01 does not have reports SessionIdNotFound.
            Assert.Equal("SessionIdNotFound", _pwsh.ErrorId("Stop-XASession -ServerName XA-SRV01 -SessionId 77"));
        }
    }
}
