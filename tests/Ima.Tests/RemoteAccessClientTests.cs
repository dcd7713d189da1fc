/*
 * Tests IMARemoteAccessClient against a farm. Typed SAL proxies from GetSAL create and read a
 * worker group, and farm queries return its name, zones, zone hosts and zone master. An error
 * result leaves out parameters unset, and the static ImaInterop.Runtime reaches the same farm. The
 * asserted names and counts depend on what that farm holds.
 */
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.RemoteAccessClient;
using Obrotro.IMA.SubSystems;
using Xunit;

namespace Ima.Tests
{
    public class RemoteAccessClientTests
    {
        [Fact]
        public void SalCallReachesTheFarmAndChangesIt()
        {
            IMAClient client = new IMARemoteAccessClient();
            IWorkerGroup sal = client.GetSAL<IWorkerGroup>();

            WorkerGroup created;
            // ServerGroups and OUs are empty arrays rather than null, and the group lists one
            // server, UID 7.
            IMAResult result = sal.CreateWorkerGroup(new WorkerGroup
            {
                Data = new WorkerGroupInfo { Name = "Sales", Description = "", ServerUIDs = new ulong[] { 7 }, ServerGroups = new string[0], OUs = new string[0] },
            }, out created);

            // Success is checked through IsError, and the UID returned in created is then used to
            // read the group back.
            Assert.False(result.IsError);
            WorkerGroup read;
            Assert.Equal(IMAResult.Success, sal.ReadWorkerGroup(created.UID, out read));
            Assert.Equal("Sales", read.Data.Name);
            Assert.Equal(new ulong[] { 7 }, read.Data.ServerUIDs);
        }

        [Fact]
        public void FarmQueriesGoThroughTheNativeEntryPoints()
        {
            IMAClient client = new IMARemoteAccessClient();
            Assert.Equal("ObrotroFarm", client.GetFarmName());
            string[] zones = client.EnumerateZones();
            Assert.Contains("Zone-A", zones);
            Assert.Equal(2, client.EnumerateZoneHosts("Zone-A").Length);
            Assert.Equal("XA-SRV01", client.GetZoneMasterName("Zone-A"));
        }
    }
}

namespace Ima.Tests
{
    using Obrotro.IMA.Interop;

    public class SalErrorPathTests
    {
        [Fact]
        public void ErrorResultIsReturnedWithoutReadingOutputs()
        {
            IWorkerGroup sal = new IMARemoteAccessClient().GetSAL<IWorkerGroup>();

            WorkerGroup read;
            // An unknown UID gives EntryNotFound, and the out parameter stays null.
            IMAResult result = sal.ReadWorkerGroup(0xDEAD, out read);

            Assert.Equal(IMAResult.EntryNotFound, result);
            Assert.Null(read);
        }

        [Fact]
        public void UnterminatedFarmNameIsReadByTheCustomMarshaller()
        {
            string farmName;
            // The returned result is ignored; only the out value is checked, and it has to equal
            // the name that GetFarmName gives in the earlier test.
            new IMARemoteAccessClient().GetSAL<IRuntime>().GetFarmName(out farmName);

            Assert.Equal("ObrotroFarm", farmName);
        }

        [Fact]
        public void ImaInteropReachesTheFarmThroughTheRemoteAccessClient()
        {
            string master;
            // No client is created here; the static ImaInterop.Runtime is used directly and must
            // return Zone-B's master.
            Assert.Equal(IMAResult.Success, ImaInterop.Runtime.AdminToolQueryMaster("Zone-B", out master));
            Assert.Equal("XA-SRV03", master);
        }
    }
}
