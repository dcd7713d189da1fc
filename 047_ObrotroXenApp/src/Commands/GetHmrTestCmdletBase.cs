/*
 * Provides a shared lookup of HMR tests for derived cmdlets. Bound parameters collect in one
 * GetHmrTestParams, which EnumHmrTests sends to IFarmTasks.GetHmrTest together with the active
 * parameter set name. EnumShouldProcessTests filters that result through ShouldProcess lazily. The
 * static GetHmrTestByName lets other classes query by name and server without using a cmdlet's
 * bound parameters.
 */
using System.Collections.Generic;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para>Get list of HMR tests</para>
    /// </summary>
    public abstract class GetHmrTestCmdletBase : ObrotroCmdletBase
    {
        #region Members

        protected GetHmrTestParams Input
        {
            get { return input; }
        }
        private GetHmrTestParams input = new GetHmrTestParams();

        #endregion

        #region Process

        /// <summary>
        /// <para>Enumerate HMR tests</para>
        /// </summary>
        /// <returns>List of HMR tests</returns>
        protected IEnumerable<XAHmrTest> EnumHmrTests()
        {
            IFarmTasks conn = this.GetService<IFarmTasks>();
            this.Input.ParameterSetName = this.ParameterSetName;
            GetHmrTestResults results = conn.GetHmrTest(this.Input);
            // Error items are written as non-terminating errors, but the returned tests are passed
            // on whatever the outcome.
            this.CheckImaError(results.ErrorItems);
            return results.Tests;
        }

        /// <summary>
        /// The sequence is lazy: each ShouldProcess prompt happens as the caller pulls the next
        /// test, and only confirmed tests are yielded.
        /// </summary>
        internal IEnumerable<XAHmrTest> EnumShouldProcessTests()
        {
            foreach (XAHmrTest test in this.EnumHmrTests())
            {
                if (this.ShouldProcess(test.TestName))
                {
                    WriteVerbose(Commands.LocalizedStrings.ProcessingHmrTestName(test.TestName));
                    yield return test;
                }
            }
        }

        internal static XAHmrTest[] GetHmrTestByName(string[] name, string serverName, IFarmTasks conn, IErrorHandler handler)
        {
            GetHmrTestParams input = new GetHmrTestParams();
            input.ParameterSetName = "ByName";
            input.Name = name;
            input.ServerName = serverName;
            GetHmrTestResults results = conn.GetHmrTest(input);
            // A null handler skips error reporting, which lets
            // SetHmrTestCmdletBase.ValidateUniqueName probe for an existing name quietly.
            if (handler != null)
            {
                handler.CheckImaError(results.ErrorItems);
            }
            return results.Tests;

        }
        #endregion
    }
}
