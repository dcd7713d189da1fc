/*
 * Reads, creates, updates and deletes HcaTestConfig test definitions through ImaInterop.ComSrv,
 * working either on the farm-wide set when the server name is null or empty, or on one named
 * server resolved to a host id. Query methods fetch every test once with GetHcaTests, convert each
 * to an XAHmrTest, filter by name and pass matches to Add; GetHmrTestResults then packages the
 * collected Items with the handler's errors. Write methods first call CheckServerSettings, which
 * refuses a server that inherits its tests from the farm. They then build or fetch an
 * HcaTestConfig, overlay the template's non-null fields with ApplyTestChanges, and save it.
 * Failures are recorded on Handler instead of thrown, apart from null-argument checks, and each
 * successful name is passed to AddPassThruItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using System.Management.Automation;

using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Every operation shares the base model's Handler, so errors and pass-thru items from several
    /// calls collect in one place.
    /// </summary>
    internal class HmrTestModel : TraceModel<XAHmrTest>
    {
        public HmrTestModel(string msg)
            : base(msg)
        { }

        // our return item
        public GetHmrTestResults GetHmrTestResults
        {
            get
            {
                // A new result object is built on each read, so it reflects whatever Items and
                // Handler.Errors hold at that moment.
                return new GetHmrTestResults { Tests = this.Items, ErrorItems = this.Handler.Errors };
            }
        }

        /// <summary>
        /// Adds tests matching the name patterns, then reports each requested name that matched
        /// nothing. That check is skipped for a null list or a wildcard list, so a pattern that
        /// matches nothing is not an error.
        /// </summary>
        internal void GetHmrTests(string[] name, string serverName)
        {
            GetHmrTestsByFarm(name, serverName);

            // check to see if they asked for tests that don't exist...
            if (name != null && !CommandsService.IsWildcard(name))
            {
                foreach (String s in name)
                {
                    // The comparison is ordinal and case-insensitive, so a request for "cpu" is
                    // satisfied by a test named "CPU". Items may also hold tests added by earlier
                    // calls on this model.
                    if (!this.Items.Any(le => le.TestName.Equals(s, StringComparison.OrdinalIgnoreCase)))
                        Handler.AddError(LocalizedStrings.CannotFindHmrTest(s), "GetHmrTests", ImaUtil.ImaResultEntryNotFound, s);
                }
            }
        }

        internal void GetHmrTestsByFarm(string[] name, string serverName)
        {
            // enumerate ALL HCA tests
            XAHmrTest[] allTests = GetHcaTests(serverName);

            foreach (XAHmrTest tst in allTests)
            {
                // Each test name is wrapped in a one-element array so FilterStrings can match it
                // against the requested patterns.
                if (CommandsService.FilterStrings(name, new string[] { tst.TestName }))
                    this.Add(tst);
            }
        }

        /// <summary>
        /// Unlike GetHmrTests, each name is looked up exactly, and every miss adds one not-found
        /// error. The full test list is fetched once and reused for all names.
        /// </summary>
        internal void GetHmrTestsByName(string[] names, string serverName)
        {
            XAHmrTest[] allTests = GetHcaTests(serverName);
            XAHmrTest foundTest;

            foreach (string name in names)
            {
                foundTest = FindTestByName(name, allTests);

                if (foundTest == null)
                {
                    this.Handler.AddError(LocalizedStrings.CannotFindHmrTest(name), "FindTestByName", ImaUtil.ImaResultEntryNotFound, name);
                }
                else
                {
                    this.Add(foundTest);
                }
            }
        }

        /// <summary>
        /// Uses == on strings, an ordinal case-sensitive match, and returns the first test with
        /// that name or null.
        /// </summary>
        private static XAHmrTest FindTestByName(string name, XAHmrTest[] tests)
        {
            IEnumerable<XAHmrTest> found = tests.Where(test => test.TestName == name);
            return found.FirstOrDefault();
        }

        /// <summary>
        /// Returns an empty array whenever enumeration or host resolution fails, so callers just
        /// see no tests; the failure itself is left on Handler.
        /// </summary>
        private XAHmrTest[] GetHcaTests(string serverName)
        {
            List<XAHmrTest> newTests = new List<XAHmrTest>();
            HcaTestConfig[] oldTests = null;
            uint hostId;
            IList<int> resultCodes;

            if (String.IsNullOrEmpty(serverName))
            {
                // A false result from CheckImaError is treated as failure: the error is recorded
                // and an empty array is returned.
                if (!this.Handler.CheckImaError(ImaInterop.ComSrv.GetFarmHcaTests(false, out oldTests), LocalizedStrings.ErrorEnumeratingHmrTests, "GetFarmHcaTests", null))
                    return newTests.ToArray();

                foreach (HcaTestConfig t in oldTests) newTests.Add(ToXAHmrTest(t, null));
            }
            else
            {
                // A host id of 0 means the server could not be resolved, and the code then returns
                // no tests.
                hostId = ServerConverter.ResolveHostId(serverName, this.Handler);
                if (hostId != 0)
                {
                    // Only the overall call result is checked here; the per-host resultCodes are
                    // not examined.
                    if (Handler.CheckImaError(ImaInterop.ComSrv.GetHcaTests(new uint[] { hostId }, false, out oldTests, out resultCodes), LocalizedStrings.ErrorEnumeratingHmrTests, "GetHcaTests", serverName))
                    {
                        foreach (HcaTestConfig t in oldTests) newTests.Add(ToXAHmrTest(t, serverName));
                    }
                }
            }
            return newTests.ToArray();
        }

        /// <summary>
        /// Farm tests get a null ServerName. Server tests get the name upper-cased, so "srv1" is
        /// stored as "SRV1".
        /// </summary>
        private static XAHmrTest ToXAHmrTest(HcaTestConfig test, string serverName)
        {
            if (serverName != null)
                serverName = serverName.ToUpperInvariant();

            // The uint fields are cast to int, which wraps values above int.MaxValue to negatives
            // in an unchecked context. RecoveryAction is the stored Action plus one, so Action 0
            // becomes enum value 1; ApplyTestChanges subtracts the one again.
            return new XAHmrTest
            {
                TestName = test.TestName,
                Description = test.Description,
                ServerName = serverName,
                FilePath = test.TestFile,
                Arguments = test.Arguments,
                Interval = (int)test.Interval,
                Threshold = (int)test.Threshold,
                Timeout = (int)test.Timeout,
                RecoveryAction = (RecoveryAction)(test.Action + 1)
            };
        }

        /// <summary>
        /// Only TestName is taken from the input objects. Their ServerName is ignored, and the
        /// serverName argument alone picks farm or server scope.
        /// </summary>
        internal void GetHmrTestsByObject(XAHmrTest[] inputTests, string serverName)
        {
            if (inputTests == null) throw new ArgumentNullException("inputTests");
            GetHmrTestsByName(inputTests.Select(test => test.TestName).ToArray(), serverName);
        }

        /// <summary>
        /// Creates one test in farm scope or on the template's server, depending on
        /// template.ServerName.
        /// </summary>
        internal void NewHmrTest(XAHmrTest template)
        {
            // check to see if we're inheriting. If so, we can't continue...
            if (!CheckServerSettings(template.ServerName))
                return;

            string server = template.ServerName;

            // For a server test the config carries the resolved HostId.
            HcaTestConfig test = ToHcaTestConfig(template, server, this.Handler);
            IList<Int32> resultCodes;

            if (String.IsNullOrEmpty(server))
            {
                IMAResult result = ImaInterop.ComSrv.CreateFarmHcaTests(new HcaTestConfig[] { test }, out resultCodes);
                // When the call itself succeeds, the single per-item code replaces the result, so
                // a rejection of this one test still surfaces as an error.
                if (!result.IsError)
                    result = new IMAResult(resultCodes[0]);

                if (this.Handler.CheckImaError(result, LocalizedStrings.ErrorCreatingHmrTest(template.TestName), "CreateFarmHcaTests", template))
                    this.Handler.AddPassThruItem(template.TestName);
            }
            else
            {
                server = server.ToUpperInvariant();
                IMAResult result = ImaInterop.ComSrv.CreateHcaTests(new HcaTestConfig[] { test }, out resultCodes);
                if (!result.IsError)
                    result = new IMAResult(resultCodes[0]);

                if (this.Handler.CheckImaError(result, LocalizedStrings.ErrorCreatingHmrTest(template.TestName), "CreateHcaTests", template))
                    this.Handler.AddPassThruItem(template.TestName);
            }
        }

        /// <summary>
        /// For each name, the current config is fetched, the template's non-null fields are
        /// overlaid on it, and it is saved back in the scope given by template.ServerName.
        /// </summary>
        internal void SetHmrTest(string[] names, XAHmrTest template)
        {
            // check to see if we're inheriting. If so, we can't continue...
            if (!CheckServerSettings(template.ServerName))
                return;

            IList<Int32> resultCodes = default(IList<Int32>);

            foreach (string name in names)
            {
                HcaTestConfig oldTest = GetTestConfig(name, template.ServerName);

                // The first name that cannot be found stops the loop, and later names are not
                // processed. GetTestConfig has already recorded the error.
                if (oldTest == null)
                    break;

                ApplyTestChanges(oldTest, template);

                if (String.IsNullOrEmpty(template.ServerName))
                {
                    IMAResult result = ImaInterop.ComSrv.SaveFarmHcaTests(new HcaTestConfig[] { oldTest }, out resultCodes);
                    // As in NewHmrTest, the per-item code is checked after a successful call.
                    if (!result.IsError)
                        result = new IMAResult(resultCodes[0]);

                    if (this.Handler.CheckImaError(result, LocalizedStrings.ErrorCreatingHmrTest(template.TestName), "SaveFarmHcaTests", template))
                        this.Handler.AddPassThruItem(oldTest.TestName);
                }
                else
                {
                    IMAResult result = ImaInterop.ComSrv.SaveHcaTests(new HcaTestConfig[] { oldTest }, out resultCodes);
                    if (!result.IsError)
                        result = new IMAResult(resultCodes[0]);

                    if (this.Handler.CheckImaError(result, LocalizedStrings.ErrorCreatingHmrTest(template.TestName), "SaveHcaTests", template))
                        this.Handler.AddPassThruItem(oldTest.TestName);
                }
            }
        }

        /// <summary>
        /// Returns true for farm scope. For a server it returns false when the host cannot be
        /// resolved, the settings cannot be read, or the server uses the farm's tests, and it
        /// records an error in that last case.
        /// </summary>
        private bool CheckServerSettings(string serverName)
        {
            if (!String.IsNullOrEmpty(serverName))
            {
                serverName = serverName.ToUpperInvariant();
                uint hostid = ServerConverter.ResolveHostId(serverName, this.Handler);
                if (hostid == 0)
                    return false;

                IList<bool> useHcaTestsFromFarmInh;
                IList<bool> useHcaSettingsFromFarmInh;
                IList<int> reslutCodes;

                if (!Handler.CheckImaError(ImaInterop.ComSrv.GetServerHcaSettings(new uint[] { hostid }, false, out useHcaTestsFromFarmInh, out useHcaSettingsFromFarmInh, out reslutCodes), LocalizedStrings.ErrorReadingServerConfiguration, "GetServerHcaSettings", serverName))
                    return false;

                // Only one host was queried, so element 0 is that server's inheritance flag.
                if (useHcaTestsFromFarmInh[0])
                {
                    Handler.AddError(LocalizedStrings.ErrorServerInheritsTestsFromFarm(serverName), "SaveHcaTests", IMAResult.Failure, serverName);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null template field leaves the matching config field unchanged, so a template with
        /// only Timeout set changes only Timeout. RecoveryAction value 3 is stored as Action 2, the
        /// inverse of ToXAHmrTest. A negative int cast to uint wraps in an unchecked context.
        /// </summary>
        private static void ApplyTestChanges(HcaTestConfig test, XAHmrTest template)
        {
            if (template.TestName != null)
                test.TestName = template.TestName;

            if (template.FilePath != null)
                test.TestFile = template.FilePath;

            if (template.Arguments != null)
                test.Arguments = template.Arguments;

            if (template.Description != null)
                test.Description = template.Description;

            if (template.Interval != null)
                test.Interval = (uint)template.Interval.Value;

            if (template.RecoveryAction != null)
                test.Action = (uint)(template.RecoveryAction.Value) - 1;

            if (template.Threshold != null)
                test.Threshold = (uint)template.Threshold.Value;

            if (template.Timeout != null)
                test.Timeout = (uint)template.Timeout.Value;
        }

        /// <summary>
        /// Finds a config by exact, case-sensitive name in farm or server scope. If enumeration
        /// fails, it returns null with only CheckImaError's error. If no test matches, it adds a
        /// not-found error and returns null.
        /// </summary>
        private HcaTestConfig GetTestConfig(string name, string server)
        { 
            HcaTestConfig[] oldTests;
            if (String.IsNullOrEmpty(server))
            {
                if (!Handler.CheckImaError(ImaInterop.ComSrv.GetFarmHcaTests(false, out oldTests), LocalizedStrings.ErrorEnumeratingHmrTests, "GetFarmHcaTests", null))
                    return null;

                foreach (HcaTestConfig test in oldTests)
                    if (test.TestName == name)
                        return test;
            }
            else
            {
                uint hostId = ServerConverter.ResolveHostId(server, this.Handler);
                if (hostId == 0)
                    return null;

                IList<int> resultCodes;
                if (!Handler.CheckImaError(ImaInterop.ComSrv.GetHcaTests(new uint[] { hostId }, false, out oldTests, out resultCodes), LocalizedStrings.ErrorEnumeratingHmrTests, "GetHcaTests", server))
                    return null;

                foreach (HcaTestConfig test in oldTests)
                    if (test.TestName == name)
                        return test;
            }

            Handler.AddError(LocalizedStrings.CannotFindHmrTest(name), "GetTestConfig", ImaUtil.ImaResultEntryNotFound, name);

            return null;
        }

        /// <summary>
        /// Farm configs keep the default HostId. Server configs get the resolved id, or the method
        /// returns null when the server cannot be resolved.
        /// </summary>
        private static HcaTestConfig ToHcaTestConfig(XAHmrTest template, string server, ErrorHandler handler)
        {
            HcaTestConfig test = new HcaTestConfig();

            uint hostId = 0;
            if (!String.IsNullOrEmpty(server))
            {
                hostId = ServerConverter.ResolveHostId(server, handler);
                if (hostId == 0)
                    return null;
                else
                    test.HostId = hostId;
            }

            ApplyTestChanges(test, template);

            return test;
        }

        /// <summary>
        /// Names are checked for null before anything else. Inheriting servers and unresolved hosts
        /// stop the whole removal before any delete is attempted.
        /// </summary>
        internal void RemoveHmrTests(string[] names, string serverName)
        {
            if (names == null) throw new ArgumentNullException("names");

            // check to see if we're inheriting. If so, we can't continue...
            if (!CheckServerSettings(serverName))
                return;

            // The host id is kept in a list because DeleteHcaTests takes a collection of host ids;
            // in farm scope the list stays empty.
            List<uint> hostId = new List<uint>();

            if (!string.IsNullOrEmpty(serverName))
            {
                uint hid = ServerConverter.ResolveHostId(serverName, this.Handler);
                if (hid == 0)
                    return;
                else
                    hostId.Add(hid);
            }

            IList<Int32> resultCodes = default(IList<Int32>);

            foreach (string test in names)
            {
                // go through each name, resolve to uids...
                HcaTestConfig tst = GetTestConfig(test, serverName);
                if (tst != null)
                {
                    // Each test is deleted by its HcaTestUid in its own one-element call, so each
                    // name's success is recorded separately. The per-item resultCodes are not
                    // examined.
                    List<ulong> TestUids = new List<ulong>();
                    TestUids.Add(tst.HcaTestUid);

                    if (String.IsNullOrEmpty(serverName))
                    {
                        // no server name; handle as a farm config
                        if (Handler.CheckImaError(ImaInterop.ComSrv.DeleteFarmHcaTests(TestUids, out resultCodes), LocalizedStrings.ErrorRemovingHmrTest(test), "DeleteFarmHcaTests", test ))
                            Handler.AddPassThruItem(test);
                    }
                    else if (Handler.CheckImaError(ImaInterop.ComSrv.DeleteHcaTests(TestUids, hostId, out resultCodes), LocalizedStrings.ErrorRemovingHmrTest(test), "DeleteHcaTests", test))
                        Handler.AddPassThruItem(test);
                }

            }
        }
    }
}
