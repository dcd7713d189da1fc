// Stand-in for the health monitoring and recovery part of the common server subsystem (IComSrv)
// of the XenApp farm behind the native remote access client: the farm's tests, each server's own
// tests, whether a server takes the farm's tests and runs monitoring at all, and the farm-wide
// switch, held in memory. The tests are not run here. The calls are declared as the product's
// IComSrv (042) declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>
    /// A health test as the farm stores it, in the wire layout of 042's HcaTestConfig (which this
    /// project cannot reference: 042 references it). HostId 0 marks a farm test; Action counts
    /// the recovery actions from 0.
    /// </summary>
    internal sealed class HcaTestConfig : ImaCustomData
    {
        public UInt64 HcaTestUid { get; set; }
        public UInt32 HostId { get; set; }
        public String TestName { get; set; }
        public String Description { get; set; }
        public String TestFile { get; set; }
        public String Arguments { get; set; }
        public UInt32 Interval { get; set; }
        public UInt32 Threshold { get; set; }
        public UInt32 Timeout { get; set; }
        public UInt32 Action { get; set; }
    }

    internal partial interface IFarmCommonServers
    {
        // IMA_EVENT_GET_HEALTH_CHECK_TESTS
        [EventHandler(0x1010, Routing = EventRouting.Best)]
        IMAResult GetHcaTests(IList<uint> hostIds, bool readLhc, out HcaTestConfig[] tests, out IList<int> results);

        // IMA_EVENT_GET_SERVER_HEALTH_CHECK_SETTINGS
        [EventHandler(0x101A, Routing = EventRouting.Best)]
        IMAResult GetServerHcaSettings(IList<uint> hostIds, bool readLhc, out IList<bool> inheritFarm, out IList<bool> enableHca, out IList<int> results);

        // IMA_EVENT_SET_SERVER_HEALTH_CHECK_SETTINGS
        [EventHandler(0x101B, Routing = EventRouting.Best)]
        IMAResult SetServerHcaSettings(IList<uint> hostIds, IList<bool> inheritFarm, IList<bool> enableHca, out IList<int> results);

        // IMA_EVENT_DELETE_HEALTH_CHECK_TESTS
        [EventHandler(0x1013, Routing = EventRouting.Best)]
        IMAResult DeleteHcaTests(IList<ulong> uids, IList<uint> hostIds, out IList<int> results);

        // IMA_EVENT_SAVE_HEALTH_CHECK_TESTS
        [EventHandler(0x1011, Routing = EventRouting.Best)]
        IMAResult SaveHcaTests(HcaTestConfig[] tests, out IList<int> results);

        // IMA_EVENT_CREATE_HEALTH_CHECK_TESTS
        [EventHandler(0x1012, Routing = EventRouting.Best)]
        IMAResult CreateHcaTests(HcaTestConfig[] tests, out IList<int> results);

        // IMA_EVENT_GET_FARM_HEALTH_CHECK_SETTINGS
        [EventHandler(0x1018, Routing = EventRouting.Best)]
        IMAResult GetFarmHcaSettings(bool readLhc, out bool enableHca, out uint maxPercentServers, out IList<uint> supportedActions);

        // IMA_EVENT_SET_FARM_HEALTH_CHECK_SETTINGS
        [EventHandler(0x1019, Routing = EventRouting.Best)]
        IMAResult SetFarmHcaSettings(bool enableHca, uint maxPercentServers);

        // IMA_EVENT_GET_FARM_HEALTH_CHECK_TESTS
        [EventHandler(0x1014, Routing = EventRouting.Best)]
        IMAResult GetFarmHcaTests(bool readLhc, out HcaTestConfig[] tests);

        // IMA_EVENT_DELETE_FARM_HEALTH_CHECK_TESTS
        [EventHandler(0x1017, Routing = EventRouting.Best)]
        IMAResult DeleteFarmHcaTests(IList<ulong> uids, out IList<int> results);

        // IMA_EVENT_SAVE_FARM_HEALTH_CHECK_TESTS
        [EventHandler(0x1015, Routing = EventRouting.Best)]
        IMAResult SaveFarmHcaTests(HcaTestConfig[] tests, out IList<int> results);

        // IMA_EVENT_CREATE_FARM_HEALTH_CHECK_TESTS
        [EventHandler(0x1016, Routing = EventRouting.Best)]
        IMAResult CreateFarmHcaTests(HcaTestConfig[] tests, out IList<int> results);
    }

    internal sealed partial class CommonServerService
    {
        /// <summary>The recovery actions, from alert only (0) to restarting the server (4).</summary>
        private const uint RecoveryActions = 5;

        private readonly object health = new object();
        private readonly List<HcaTestConfig> tests = new List<HcaTestConfig>();
        private readonly Dictionary<uint, bool[]> serverHealth = new Dictionary<uint, bool[]>();
        private bool healthEnabled = true;
        private uint healthMaxPercent = 10;
        private uint nextTestId;

        public IMAResult GetFarmHcaTests(bool readLhc, out HcaTestConfig[] tests)
        {
            lock (this.health)
                tests = Tests().Where(t => t.HostId == 0).Select(CopyOf).ToArray();
            return IMAResult.Success;
        }

        /// <summary>The servers' own tests, with one result per host.</summary>
        public IMAResult GetHcaTests(IList<uint> hostIds, bool readLhc, out HcaTestConfig[] tests, out IList<int> results)
        {
            lock (this.health)
            {
                tests = Tests().Where(t => t.HostId != 0 && hostIds.Contains(t.HostId)).Select(CopyOf).ToArray();
                results = hostIds.Select(id => Known(id).Value).ToList();
            }
            return IMAResult.Success;
        }

        public IMAResult CreateFarmHcaTests(HcaTestConfig[] tests, out IList<int> results)
        {
            return Create(tests, true, out results);
        }

        public IMAResult CreateHcaTests(HcaTestConfig[] tests, out IList<int> results)
        {
            return Create(tests, false, out results);
        }

        public IMAResult SaveFarmHcaTests(HcaTestConfig[] tests, out IList<int> results)
        {
            return Save(tests, true, out results);
        }

        public IMAResult SaveHcaTests(HcaTestConfig[] tests, out IList<int> results)
        {
            return Save(tests, false, out results);
        }

        public IMAResult DeleteFarmHcaTests(IList<ulong> uids, out IList<int> results)
        {
            lock (this.health)
                results = uids.Select(uid => Tests().RemoveAll(t => t.HcaTestUid == uid && t.HostId == 0) > 0 ? 0 : IMAResult.EntryNotFound.Value).ToList();
            return IMAResult.Success;
        }

        public IMAResult DeleteHcaTests(IList<ulong> uids, IList<uint> hostIds, out IList<int> results)
        {
            lock (this.health)
                results = uids.Select(uid => Tests().RemoveAll(t => t.HcaTestUid == uid && t.HostId != 0 && hostIds.Contains(t.HostId)) > 0 ? 0 : IMAResult.EntryNotFound.Value).ToList();
            return IMAResult.Success;
        }

        /// <summary>Per host: whether it takes the farm's tests, and whether it monitors at all.</summary>
        public IMAResult GetServerHcaSettings(IList<uint> hostIds, bool readLhc, out IList<bool> inheritFarm, out IList<bool> enableHca, out IList<int> results)
        {
            lock (this.health)
            {
                inheritFarm = hostIds.Select(id => ServerHealth(id)[0]).ToList();
                enableHca = hostIds.Select(id => ServerHealth(id)[1]).ToList();
                results = hostIds.Select(id => Known(id).Value).ToList();
            }
            return IMAResult.Success;
        }

        public IMAResult SetServerHcaSettings(IList<uint> hostIds, IList<bool> inheritFarm, IList<bool> enableHca, out IList<int> results)
        {
            results = new List<int>();
            if (inheritFarm.Count != hostIds.Count || enableHca.Count != hostIds.Count)
                return IMAResult.InvalidArgument;
            lock (this.health)
            {
                Tests();
                for (int i = 0; i < hostIds.Count; i++)
                {
                    IMAResult result = Known(hostIds[i]);
                    if (!result.IsError)
                        this.serverHealth[hostIds[i]] = new[] { inheritFarm[i], enableHca[i] };
                    results.Add(result.Value);
                }
            }
            return results.Any(r => r != 0) ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult GetFarmHcaSettings(bool readLhc, out bool enableHca, out uint maxPercentServers, out IList<uint> supportedActions)
        {
            lock (this.health)
            {
                enableHca = this.healthEnabled;
                maxPercentServers = this.healthMaxPercent;
            }
            supportedActions = Enumerable.Range(0, (int)RecoveryActions).Select(a => (uint)a).ToList();
            return IMAResult.Success;
        }

        /// <summary>At most that share of the farm's servers may be taken out by recovery actions.</summary>
        public IMAResult SetFarmHcaSettings(bool enableHca, uint maxPercentServers)
        {
            if (maxPercentServers > 100)
                return IMAResult.InvalidArgument;
            lock (this.health)
            {
                this.healthEnabled = enableHca;
                this.healthMaxPercent = maxPercentServers;
            }
            return IMAResult.Success;
        }

        /// <summary>
        /// Adds tests to the farm or to the server each names; names are unique among the tests of
        /// one farm or server.
        /// </summary>
        private IMAResult Create(HcaTestConfig[] created, bool farmTests, out IList<int> results)
        {
            results = new List<int>();
            lock (this.health)
            {
                foreach (HcaTestConfig test in created)
                {
                    IMAResult result = Check(test, farmTests, 0);
                    if (!result.IsError)
                    {
                        HcaTestConfig added = CopyOf(test);
                        added.HcaTestUid = new UID(1, (ushort)SubSystemId.COMSrv, ++this.nextTestId).Value;
                        Tests().Add(added);
                    }
                    results.Add(result.Value);
                }
            }
            return IMAResult.Success;
        }

        /// <summary>Replaces stored tests, found by UID; a test keeps its farm or server.</summary>
        private IMAResult Save(HcaTestConfig[] saved, bool farmTests, out IList<int> results)
        {
            results = new List<int>();
            lock (this.health)
            {
                foreach (HcaTestConfig test in saved)
                {
                    int index = Tests().FindIndex(t => t.HcaTestUid == test.HcaTestUid && (t.HostId == 0) == farmTests);
                    IMAResult result = index < 0 ? IMAResult.EntryNotFound : Check(test, farmTests, test.HcaTestUid);
                    if (!result.IsError)
                    {
                        HcaTestConfig replaced = CopyOf(test);
                        replaced.HostId = Tests()[index].HostId;
                        Tests()[index] = replaced;
                    }
                    results.Add(result.Value);
                }
            }
            return IMAResult.Success;
        }

        private IMAResult Check(HcaTestConfig test, bool farmTests, ulong self)
        {
            if (test == null || String.IsNullOrEmpty(test.TestName) || String.IsNullOrEmpty(test.TestFile) || test.Action >= RecoveryActions)
                return IMAResult.InvalidArgument;
            if (farmTests ? test.HostId != 0 : Known(test.HostId).IsError)
                return IMAResult.EntryNotFound;
            bool taken = Tests().Any(t => t.HcaTestUid != self && t.HostId == test.HostId && String.Equals(t.TestName, test.TestName, StringComparison.OrdinalIgnoreCase));
            return taken ? IMAResult.InvalidArgument : IMAResult.Success;
        }

        private IMAResult Known(uint hostId)
        {
            return hostId != 0 && this.farm.Hosts.Any(h => h.Id == hostId) ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        /// <summary>Servers take the farm's tests and monitor, until set otherwise.</summary>
        private bool[] ServerHealth(uint hostId)
        {
            bool[] settings;
            Tests();
            return this.serverHealth.TryGetValue(hostId, out settings) ? settings : new[] { true, true };
        }

        /// <summary>
        /// The tests (call under the health lock). The farm comes with two tests of its own, and
        /// its second server runs one test of its own instead of the farm's.
        /// </summary>
        private List<HcaTestConfig> Tests()
        {
            if (this.nextTestId == 0)
            {
                AddTest(0, "Logon Monitor", "Checks that a user can log on.", "LogonMonitor.exe", String.Empty, 60, 5, 30, 0);
                AddTest(0, "XML Service Check", "Checks that the XML service answers requests.", "XmlServiceCheck.exe", String.Empty, 60, 5, 30, 1);
                FarmHost second = this.farm.Hosts[1];
                AddTest(second.Id, "Spooler Check", "Checks that the print spooler answers.", "SpoolerCheck.exe", "/quick", 120, 3, 60, 0);
                this.serverHealth[second.Id] = new[] { false, true };
            }
            return this.tests;
        }

        private void AddTest(uint hostId, string name, string description, string file, string arguments, uint interval, uint threshold, uint timeout, uint action)
        {
            this.tests.Add(new HcaTestConfig
            {
                HcaTestUid = new UID(1, (ushort)SubSystemId.COMSrv, ++this.nextTestId).Value,
                HostId = hostId,
                TestName = name,
                Description = description,
                TestFile = file,
                Arguments = arguments,
                Interval = interval,
                Threshold = threshold,
                Timeout = timeout,
                Action = action,
            });
        }

        private static HcaTestConfig CopyOf(HcaTestConfig test)
        {
            return new HcaTestConfig
            {
                HcaTestUid = test.HcaTestUid,
                HostId = test.HostId,
                TestName = test.TestName,
                Description = test.Description ?? String.Empty,
                TestFile = test.TestFile,
                Arguments = test.Arguments ?? String.Empty,
                Interval = test.Interval,
                Threshold = test.Threshold,
                Timeout = test.Timeout,
                Action = test.Action,
            };
        }
    }
}
