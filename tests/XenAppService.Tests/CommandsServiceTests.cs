/*
 * Calls CommandsService directly with the same parameter objects the cmdlets pass and checks its
 * result objects. Each result carries the items found or passed through, plus ErrorItems that name
 * each failed target and its category. The "Farm" collection runs these tests one after another
 * against the one farm in the process. Tests that create worker groups or applications remove them
 * again. One test reads the stored privileges through ImaInterop, and another invokes an internal
 * conversion by reflection. Icon16x16 builds an icon file in memory for the icon test.
 */
using System;
using System.IO;
using System.Linq;
using Obrotro.XenApp.Commands;
using Obrotro.XenApp.Service;
using Xunit;

namespace XenAppService.Tests
{
    /// <summary>
    /// The service jobs that the farm stand-in answers, run through CommandsService as the cmdlets
    /// call it in process. The farm is one per process, so these run one after another.
    /// </summary>
    [Collection("Farm")]
    public class CommandsServiceTests
    {
        /// <summary>
        /// xUnit makes a new class instance per test, so each test gets its own service object
        /// while the farm behind it is shared.
        /// </summary>
        private readonly CommandsService service = new CommandsService();

        [Fact]
        public void ImaIsReportedInitializedThroughTheFarmContract()
        {
            // The call is made through the IFarmTasks interface, not through a member of
            // CommandsService itself.
            Assert.True(((IFarmTasks)this.service).IsImaNetInitialized());
        }

        [Fact]
        public void ZonesOfTheFarmAreListed()
        {
            // Empty parameters select every zone.
            GetZoneResults zones = this.service.GetZone(new GetZoneParams());

            Assert.Empty(zones.ErrorItems);
            Assert.Equal(new[] { "Zone-A", "Zone-B" }, zones.Zones.Select(z => z.ZoneName).OrderBy(n => n));
        }

        [Fact]
        public void HostsOfAZoneAreListed()
        {
            // Only the zone's host names come back, as strings.
            GetZoneHostResults hosts = this.service.GetZoneHosts(new GetZoneParams { ZoneName = "Zone-A" });

            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02" }, hosts.Hosts.OrderBy(h => h));
        }

        [Fact]
        public void AdministratorsOfTheFarmAreListed()
        {
            // The ByName set with no Name lists every administrator.
            GetAdministratorResults admins = this.service.GetAdministrator(new GetAdministratorParams { ParameterSetName = "ByName" });

            Assert.Contains(admins.Administrators, a => a.AdministratorName == "FarmAdmin");
        }

        [Fact]
        public void NewWorkerGroupIsListedUntilRemoved()
        {
            // PassthruItems holds the names of the groups created.
            TaskResults created = this.service.NewWorkerGroup(new WorkerGroupTaskParams { Names = new[] { "Sales" }, Template = new XAWorkerGroup("Sales") });
            Assert.Equal(new[] { "Sales" }, created.PassthruItems);

            // The lookup with "sales" finds the group named "Sales", so name matching ignores
            // case.
            GetWorkerGroupResults found = this.service.GetWorkerGroup(new GetWorkerGroupParams { ParameterSetName = "ByName", Name = new[] { "sales" } });
            Assert.Equal("Sales", Assert.Single(found.WorkerGroups).WorkerGroupName);

            // A failed removal would show up in ErrorItems, not as an exception.
            TaskResults removed = this.service.RemoveWorkerGroup(new WorkerGroupTaskParams { ParameterSetName = "ByName", Names = new[] { "Sales" } });
            Assert.Empty(removed.ErrorItems);
            // Listing every group shows that Sales is gone.
            Assert.DoesNotContain(this.service.GetWorkerGroup(new GetWorkerGroupParams { ParameterSetName = "ByName" }).WorkerGroups,
                wg => wg.WorkerGroupName == "Sales");
        }

        [Fact]
        public void IconDataComesBackWithItsFormats()
        {
            // The ByObject set takes raw icon file bytes instead of a name.
            GetIconStreamResults icons = this.service.GetIconStream(new GetIconStreamParams { ParameterSetName = "ByObject", IconData = Icon16x16() });

            XAIcon icon = Assert.Single(icons.Icons);
            // The icon's formats are parsed from the bytes passed in.
            Assert.NotEmpty(icon.IconFormats);
        }

        [Fact]
        public void WorkerGroupNameThatMatchesNothingIsANotFoundError()
        {
            // A name that matches nothing gives an error item instead of an exception.
            GetWorkerGroupResults found = this.service.GetWorkerGroup(new GetWorkerGroupParams { ParameterSetName = "ByName", Name = new[] { "NoSuchGroup" } });

            Assert.Empty(found.WorkerGroups);
            ErrorItem error = Assert.Single(found.ErrorItems);
            Assert.Equal("NoSuchGroup", error.Target);
            Assert.Equal(13, error.ErrorCategory); // ObjectNotFound
        }

        [Fact]
        public void SecondWorkerGroupWithTheSameNameIsRefused()
        {
            WorkerGroupTaskParams input = new WorkerGroupTaskParams { Names = new[] { "Twice" }, Template = new XAWorkerGroup("Twice") };
            // The first create is expected to succeed; its result is not checked.
            this.service.NewWorkerGroup(input);

            // The same input a second time is refused for the duplicate name.
            TaskResults again = this.service.NewWorkerGroup(input);

            Assert.Empty(again.PassthruItems);
            Assert.Equal("Twice", Assert.Single(again.ErrorItems).Target);
            // The first group is removed so that the name is free for later tests.
            this.service.RemoveWorkerGroup(new WorkerGroupTaskParams { ParameterSetName = "ByName", Names = new[] { "Twice" } });
        }

        [Fact]
        public void HostsOfAnUnknownZoneAreAnError()
        {
            // An unknown zone is reported as an error item that names it.
            GetZoneHostResults hosts = this.service.GetZoneHosts(new GetZoneParams { ZoneName = "Zone-X" });

            Assert.Equal("Zone-X", Assert.Single(hosts.ErrorItems).Target);
        }

        [Fact]
        public void FarmIsReadWithItsVersionAndSessionCount()
        {
            GetFarmResults farm = this.service.GetFarm(new GetFarmParams());

            Assert.Empty(farm.ErrorItems);
            Assert.Equal("ObrotroFarm", farm.Farm.FarmName);
            Assert.NotNull(farm.Farm.ServerVersion);
            // The farm is expected to report five sessions in this process.
            Assert.Equal(5, farm.Farm.SessionCount);
        }

        [Fact]
        public void NewApplicationIsListedUntilRemoved()
        {
            // The setters are internal, so the template's properties are set through Set.
            XAApplication template = new XAApplication("Notepad");
            Set(template, "ApplicationType", ApplicationType.ServerInstalled);
            Set(template, "DisplayName", "Notepad");
            Set(template, "CommandLineExecutable", @"C:\Windows\notepad.exe");
            // ServerNames publishes the application on XA-SRV01.
            TaskResults created = this.service.NewApp(new AppTaskParams { Apps = new[] { "Notepad" }, AppTemplate = template, ServerNames = new[] { "XA-SRV01" } });
            Assert.Empty(created.ErrorItems);
            Assert.Single(created.PassthruItems);

            GetAppResults found = this.service.GetApp(new GetAppParams { ParameterSetName = "ByName", Name = new[] { "Notepad" } });
            Assert.Empty(found.ErrorItems);
            XAApplication app = Assert.Single(found.Apps);
            // The type and executable are read back as they were set on the template.
            Assert.Equal(ApplicationType.ServerInstalled, app.ApplicationType);
            Assert.Equal(@"C:\Windows\notepad.exe", app.CommandLineExecutable);

            TaskResults removed = this.service.RemoveApp(new AppTaskParams { Apps = new[] { "Notepad" } });
            Assert.Empty(removed.ErrorItems);
            // Null entries are skipped before the browser name is compared.
            Assert.Empty(this.service.GetApp(new GetAppParams { ParameterSetName = "ByName" }).Apps.Where(a => a != null && a.BrowserName == "Notepad"));
        }

        [Fact]
        public void RemovingAnUnknownApplicationIsAnError()
        {
            // Removing a name that does not exist passes nothing through and reports the name as
            // the error target.
            TaskResults removed = this.service.RemoveApp(new AppTaskParams { Apps = new[] { "NoSuchApp" } });

            Assert.Empty(removed.PassthruItems);
            Assert.Equal("NoSuchApp", Assert.Single(removed.ErrorItems).Target);
        }

        [Fact]
        public void ServersOfTheFarmAreListed()
        {
            // The ByName set with no names lists every server, including the local machine.
            GetServerResults servers = this.service.GetServer(new GetServerParams { ParameterSetName = "ByName" });

            Assert.Empty(servers.ErrorItems);
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02", "XA-SRV03", System.Environment.MachineName }.OrderBy(n => n), servers.Servers.Select(s => s.ServerName).OrderBy(n => n));
            Assert.Equal("Zone-B", servers.Servers.Single(s => s.ServerName == "XA-SRV03").ZoneName);
        }

        [Fact]
        public void SessionsOfAServerAreListed()
        {
            // The ByServerName set limits the listing to XA-SRV01.
            GetSessionResults sessions = this.service.GetSession(new GetSessionParams { ParameterSetName = "ByServerName", ServerName = "XA-SRV01" });

            Assert.Empty(sessions.ErrorItems);
            Assert.Equal(new[] { @"OBROTRO\alice", @"OBROTRO\bob" }, sessions.Sessions.Select(s => s.AccountName).OrderBy(n => n));
            // Every session returned belongs to the server asked for.
            Assert.All(sessions.Sessions, s => Assert.Equal("XA-SRV01", s.ServerName));
        }

        [Fact]
        public void PrivilegesAreStoredUnderTheFarmsOwnTaskCodes()
        {
            // Two farm privileges and two folder privileges on the Servers folder are granted to
            // one account.
            AdministratorPrivilegeParams privileges = new AdministratorPrivilegeParams
            {
                Names = new[] { @"OBROTRO\operator" },
                FarmPrivileges = new[] { FarmPrivilege.EditConfigurationLog, FarmPrivilege.AssignLoadEvaluators },
                FolderPrivileges = new[] { FolderPrivilege.SendMessages, FolderPrivilege.DisconnectSessions },
                FolderPath = new[] { "Servers" },
            };
            Assert.Empty(this.service.AddAdministratorPrivilege(privileges).ErrorItems);
            // The administrator's id is a string UID, which is converted to UInt64 for the direct
            // read below.
            string id = this.service.GetAdministrator(new GetAdministratorParams { ParameterSetName = "ByName", Name = new[] { @"OBROTRO\operator" } }).Administrators.Single().AdministratorId;
            // The privilege record is read straight from the farm, bypassing the service, to see
            // the task codes that were actually stored.
            Obrotro.IMA.Interop.ImaInterop.AdminTool.GetPrivilege3(Obrotro.IMA.ImaUtil.UidStringToUInt64(id), out Obrotro.IMA.ImaAdminUpdateInfo stored);
            // The privileges are removed before the assertions, so a failed assertion does not
            // leave them behind.
            this.service.RemoveAdministratorPrivilege(privileges);

            // Each enum value must be stored as the matching ImaUtil constant, both in the farm
            // list and in the folder's task array.
            Assert.Contains((uint)Obrotro.IMA.ImaUtil.AdminCapEditConfigurationLogging, stored.Info.Privileges);
            Assert.Contains((uint)Obrotro.IMA.ImaUtil.AdminCapAssignLoadEvaluators, stored.Info.Privileges);
            Assert.Contains((uint)Obrotro.IMA.ImaUtil.AdminCapSendMessage, stored.Folders.Single().TaskArray);
            Assert.Contains((uint)Obrotro.IMA.ImaUtil.AdminCapDisconnectUser, stored.Folders.Single().TaskArray);
        }

        [Fact]
        public void IdleProcessLeftOutOfTheCpuTotalGetsNoShareOfIt()
        {
            // The conversion is internal and static, so reflection is used to call it.
            System.Reflection.MethodInfo convert = typeof(CommandsService).Assembly.GetType("Obrotro.XenApp.Service.SessionProcessModel")
                .GetMethod("ToXASessionProcess", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // Process id 0 with image name Idle is the case under test.
            Obrotro.IMA.ImaProcessMinimum minimum = new Obrotro.IMA.ImaProcessMinimum { ProcessId = 0, ImageName = "Idle", State = "run" };
            Obrotro.IMA.ImaProcess idle = new Obrotro.IMA.ImaProcess { UniqueProcessId = 0 };

            // The arguments are the server name, both process records, two nulls and 1000D as the
            // last value.
            XASessionProcess process = (XASessionProcess)convert.Invoke(null, new object[] { "XA-SRV01", minimum, idle, null, null, 1000D });

            // No CPU load is given to the process, rather than a number computed from the total.
            Assert.Null(process.PercentCpuLoad);
        }

        /// <summary>Sets a data member as the contract's deserializer does (its setters are internal).</summary>
        private static void Set(object target, string property, object value)
        {
            // GetProperty returns null for a misspelt name, so such a call fails with a
            // NullReferenceException.
            target.GetType().GetProperty(property).SetValue(target, value);
        }

        /// <summary>A one-image icon file: 16x16, 32 bits per pixel, with its AND mask.</summary>
        private static byte[] Icon16x16()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            // 40 header bytes + 16*16*4 = 1024 pixel bytes + 16 rows of 4 mask bytes = 1128 bytes
            // for the image.
            int imageSize = 40 + 16 * 16 * 4 + 16 * 4;
            // Icon file header: reserved 0, type 1, and a count of one image.
            w.Write((short)0); w.Write((short)1); w.Write((short)1);
            // Directory entry: width 16, height 16, then colour count and reserved byte, both
            // zero.
            w.Write((byte)16); w.Write((byte)16); w.Write((byte)0); w.Write((byte)0);
            // Planes 1, 32 bits per pixel, the image size, and the image offset 6 + 16 = 22, just
            // past the header and its one entry.
            w.Write((short)1); w.Write((short)32); w.Write(imageSize); w.Write(6 + 16);
            // The bitmap header has height 32, twice 16, because an icon bitmap counts its pixel
            // rows and its mask rows together.
            w.Write(40); w.Write(16); w.Write(32); w.Write((short)1); w.Write((short)32);
            // No compression, 1024 bytes of pixels, and zero for the remaining four header fields.
            w.Write(0); w.Write(16 * 16 * 4); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            for (int i = 0; i < 16 * 16; i++)
                w.Write(unchecked((int)0xFF2060A0));
            // The AND mask is all zero bytes, 4 bytes for each of the 16 rows.
            w.Write(new byte[16 * 4]);
            return stream.ToArray();
        }
    }
}
