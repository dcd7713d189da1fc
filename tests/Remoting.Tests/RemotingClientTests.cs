using System.Linq;
using System.ServiceModel;
using Obrotro.XenApp.Commands;
using Obrotro.XenApp.Commands.Remoting;
using Obrotro.XenApp.Service;
using Xunit;

namespace Remoting.Tests
{
    /// <summary>
    /// 049's RemotingClient calling the remoting contracts of the service (051) that runs under Mono in another
    /// process, over net.tcp with the chunked XAStream transfer; the service answers from the farm stand-in.
    /// </summary>
    public class RemotingClientTests : IClassFixture<RemotingServiceFixture>
    {
        private readonly RemotingClient client = new RemotingClient("localhost");

        [Fact]
        public void FarmIsReadFromTheRemoteServer()
        {
            GetFarmResults farm = this.client.GetFarm(new GetFarmParams());

            Assert.Empty(farm.ErrorItems);
            Assert.Equal("ObrotroFarm", farm.Farm.FarmName);
        }

        [Fact]
        public void NewApplicationLargerThanAChunkIsListedUntilRemoved()
        {
            // A description past 64 KiB sends the request, and the reply that lists it, in several chunks.
            string description = new string('d', 100000);
            XAApplication template = new XAApplication("Calc");
            Set(template, "ApplicationType", ApplicationType.ServerInstalled);
            Set(template, "DisplayName", "Calc");
            Set(template, "Description", description);
            Set(template, "CommandLineExecutable", @"C:\Windows\calc.exe");
            TaskResults created = this.client.NewApp(new AppTaskParams { Apps = new[] { "Calc" }, AppTemplate = template, ServerNames = new[] { "XA-SRV01" } });
            Assert.Empty(created.ErrorItems);

            XAApplication app = Assert.Single(this.client.GetApp(new GetAppParams { ParameterSetName = "ByName", Name = new[] { "Calc" } }).Apps);
            Assert.Equal(description, app.Description);

            Assert.Empty(this.client.RemoveApp(new AppTaskParams { Apps = new[] { "Calc" } }).ErrorItems);
            Assert.DoesNotContain(this.client.GetApp(new GetAppParams { ParameterSetName = "ByName" }).Apps, a => a != null && a.BrowserName == "Calc");
        }

        [Fact]
        public void ServersOfTheRemoteFarmAreListed()
        {
            GetServerResults servers = this.client.GetServer(new GetServerParams { ParameterSetName = "ByName" });

            // The service runs where the machine name is "localhost", which is a server of its farm too.
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02", "XA-SRV03", "localhost" }.OrderBy(n => n), servers.Servers.Select(s => s.ServerName).OrderBy(n => n));
        }

        [Fact]
        public void SessionsOfARemoteServerAreListed()
        {
            GetSessionResults sessions = this.client.GetSession(new GetSessionParams { ParameterSetName = "ByServerName", ServerName = "XA-SRV01" });

            Assert.Equal(new[] { @"OBROTRO\alice", @"OBROTRO\bob" }, sessions.Sessions.Select(s => s.AccountName).OrderBy(n => n));
        }

        [Fact]
        public void ProfileAndPrintersOfARemoteSessionAreRead()
        {
            // Alice's session on XA-SRV01: her profile on that server and the printers her client brought into it.
            GetSessionProfileResults profile = this.client.GetSessionProfile(new GetSessionProfileParams { ParameterSetName = "ByName", ServerName = "XA-SRV01", SessionId = 1 });
            Assert.Empty(profile.ErrorItems);
            Assert.Equal(@"C:\Users\alice", Assert.Single(profile.Profile).Path);

            GetSessionPrinterResults printers = this.client.GetSessionPrinter(new GetSessionPrinterParams { ParameterSetName = "ByName", ServerName = "XA-SRV01", SessionId = 1 });
            Assert.Empty(printers.ErrorItems);
            Assert.Contains(printers.Printers, p => p.PrinterName == "HP LaserJet 5 (from ALICE-PC) in session 1" && p.DriverName == "HP Universal Printing PCL 6");
        }

        [Fact]
        public void CommandThatFailsOnTheServerComesBackAsAFault()
        {
            // GetApp refuses a request without a parameter set; the service's exception reaches the client as a fault.
            Assert.Throws<FaultException>(() => this.client.GetApp(new GetAppParams()));
        }

        [Fact]
        public void CredentialOfARequestReachesTheServiceWithItsPassword()
        {
            // Connect-XASession's request, serialized as the client sends it and read as the service reads it.
            System.Security.SecureString password = new System.Security.SecureString();
            foreach (char c in "s3cret")
                password.AppendChar(c);
            ConnectSessionParams sent = new ConnectSessionParams { Credential = new ObrotroCredential { UserName = @"OBROTRO\alice", Password = password } };

            ConnectSessionParams received = RemotingServiceContract.DeserializeData<ConnectSessionParams>(RemotingServiceContract.SerializeData(sent));

            Assert.Equal("s3cret", new System.Net.NetworkCredential(string.Empty, received.Credential.Password).Password);
        }

        /// <summary>Sets a data member as the contract's deserializer does (its setters are internal).</summary>
        private static void Set(object target, string property, object value)
        {
            target.GetType().GetProperty(property).SetValue(target, value);
        }
    }
}
