/*
 * Provides the common create and update path for HMR test cmdlets. Derived cmdlets fill HmrTest as
 * a template and either report IsAddCmdlet or supply names, objects and a server through the Input
 * properties. ProcessRecordInternal first runs PreprocessHmrTest, which resolves and confirms the
 * target names and checks that a new or renamed test name is not already taken. WriteHmrTest then
 * sends the template to NewHmrTest or SetHmrTest. The names the service returns are looked up
 * again for output when adding or when PassThru is set.
 */
using System.Management.Automation;
using System.Linq;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;
using System.Collections.Generic;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para>Set properties of a HMR test</para>
    /// </summary>
    public abstract class SetHmrTestCmdletBase : ObrotroCmdletBase
    {
        #region Constructor

        internal SetHmrTestCmdletBase()
        {
            this.HmrTest = new XAHmrTest();
            this.HmrTest.ServerName = "";
            this.InputServerName = "";
        }

        #endregion

        #region Properties

        protected virtual bool IsAddCmdlet
        {
            get { return false; }
        }

        /// <summary>
        /// Adding always writes the created test back; updating writes it back only when
        /// InputPassThru was set.
        /// </summary>
        internal bool IsPassThru
        {
            get { return this.IsAddCmdlet || this.InputPassThru; }
        }

        internal XAHmrTest HmrTest { get; set; }

        internal XAHmrTest[] InputHmrTest { get; set; }
        internal bool InputPassThru { get; set; }
        internal string[] InputName { get; set; }
        internal string InputServerName { get; set; }
        internal string[] HmrTestName { get; set; }

        #endregion

        #region Process
        private bool ApplyInputHmrTest()
        {
            if (IsAddCmdlet)
            {
                // When adding, the target is the template's own name: it is confirmed once, then
                // checked for uniqueness on the template's server before anything is created.
                this.HmrTestName = new string[] { this.HmrTest.TestName };
                if (!this.ShouldProcess(this.HmrTest.TestName))
                {
                    return false;
                }
                IFarmTasks conn = GetService<IFarmTasks>();
                ValidateUniqueName(conn, this.HmrTest.TestName, this.HmrTest.ServerName);
            }
            else
            {
                IFarmTasks conn = this.GetService<IFarmTasks>();
                if (this.ParameterSetName == "ByObject")
                {
                    this.HmrTestName = InputHmrTest.Select(a => a.TestName).ToArray();
                    // Only the first piped object's server is used for the lookup of all piped
                    // names.
                    this.InputServerName = InputHmrTest.First().ServerName;
                }
                else if (this.ParameterSetName == "ByName")
                {
                    this.HmrTestName = InputName;
                }

                // Errors from this lookup are reported through this cmdlet. Afterwards the
                // confirmed names replace HmrTestName.
                XAHmrTest[] hmrtests = GetHmrTestCmdletBase.GetHmrTestByName(this.HmrTestName, this.InputServerName, conn, this);
                List<string> lst = new List<string>();
                foreach (XAHmrTest test in hmrtests)
                {
                    if (this.ShouldProcess(test.TestName))
                    {
                        this.WriteDebug(Commands.LocalizedStrings.ProcessingHmrTestName(test.TestName));
                        if (!string.IsNullOrEmpty(test.ServerName))
                        {
                            // Each confirmed test that has a server overwrites the template's
                            // server. With tests on SRV1 and then SRV2, SRV2 is the server used by
                            // the uniqueness check, the write and the PassThru lookup.
                            this.HmrTest.ServerName = test.ServerName;
                        }
                        lst.Add(test.TestName);
                    }
                }
                this.HmrTestName = lst.ToArray();
                if (this.HmrTestName.Length == 0)
                {
                    return false;
                }
                // A TestName on the template means a rename, so the new name must not already
                // exist on that server.
                if (this.HmrTest.TestName != null)
                {
                    ValidateUniqueName(conn, this.HmrTest.TestName, this.HmrTest.ServerName);
                }
            }
            return true;
        }

        private void ValidateUniqueName(IFarmTasks conn, string name, string server)
        {
            // Passing a null handler keeps errors from this probe out of the output. Any test
            // found under that name and server ends the cmdlet with a terminating argument error.
            XAHmrTest[] tests = GetHmrTestCmdletBase.GetHmrTestByName(new string[] { name }, server, conn, null);
            if (tests.Length > 0)
            {
                this.ThrowArgumentError(LocalizedStrings.ErrorHmrTestNameIsNotUnique, "ValidateUniqueName", name);
            }
        }

        protected static bool ValidateParameters()
        {
            return true;
        }

        protected bool PreprocessHmrTest()
        {
            // The && short-circuits, so ValidateParameters runs only after the target names have
            // been resolved and confirmed.
            return ApplyInputHmrTest() && ValidateParameters();
        }

        protected override void ProcessRecordInternal()
        {
            if (PreprocessHmrTest())
            {
                IFarmTasks conn = this.GetService<IFarmTasks>();
                string[] test = WriteHmrTest(this.HmrTest, this.HmrTestName, IsAddCmdlet, conn, this);
                // A null from WriteHmrTest means errors were already reported, so nothing is
                // written back.
                if (test != null && IsPassThru)
                {
                    WriteObject(GetHmrTestCmdletBase.GetHmrTestByName(test, this.HmrTest.ServerName, conn, this), true);
                }
            }
        }

        /// <summary>
        /// The handler is dereferenced here, so unlike in GetHmrTestByName it must not be null. On
        /// failure this returns null; on success it returns the names the service reports in
        /// PassthruItems.
        /// </summary>
        internal static string[] WriteHmrTest(XAHmrTest hmrtest, string[] name, bool isNew, IFarmTasks conn, IErrorHandler handler)
        {
            HmrTestTaskParams input = new HmrTestTaskParams();
            input.Names = name;
            input.Template = hmrtest;
            TaskResults results = null;
            if (isNew)
            {
                results = conn.NewHmrTest(input);
            }
            else
            {
                results = conn.SetHmrTest(input);
            }
            if (!handler.CheckImaError(results.ErrorItems))
            {
                return null;
            }
            return results.PassthruItems;
        }
        #endregion
    }
}
