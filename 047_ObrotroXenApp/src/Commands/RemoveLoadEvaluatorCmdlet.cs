using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Removes load evaluators chosen by name or by object. Built-in evaluators are refused.
    /// </summary>
    [XAOutputTypeAttribute(typeof(XALoadEvaluator))]
    [Cmdlet(VerbsCommon.Remove, "XALoadEvaluator", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    public class RemoveLoadEvaluatorCmdlet : GetLoadEvaluatorCmdletBase
    {
        #region Parameters
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [Alias("Name")]
        public string[] LoadEvaluatorName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull()]
        public XALoadEvaluator[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        [Parameter]
        public SwitchParameter PassThru { get; set; }
        #endregion

        #region Private worker methods
        private IEnumerable<XALoadEvaluator> EnumShouldDeleteLoadEvaluators()
        {
            IEnumerable<XALoadEvaluator> les = PassThru ? EnumLoadEvaluators(this, ParameterSetName) : EnumLoadEvaluators();
            // lets filter the list out to things which will be removed
            foreach (var le in les)
            {
                // A declined prompt or WhatIf drops the evaluator from the removal list.
                if (ShouldProcess(le.LoadEvaluatorName))
                {
                    WriteVerbose(LocalizedStrings.ProcessingLoadEvaluatorName(le.LoadEvaluatorName));
                    yield return le;
                }
            }
        }

        /// <summary>
        /// Returns the name of the first built-in evaluator among LoadEvaluatorName, or null if
        /// none of them is built in.
        /// </summary>
        private string ValidateLoadEvaluatorNames()
        {
            XALoadEvaluator[] les = GetLoadEvaluatorByName(LoadEvaluatorName, GetService<ILoadEvaluatorTasks>(), this);
            foreach (var le in les)
            {
                if (le.IsBuiltIn)
                {
                    return le.LoadEvaluatorName;
                }
            }
            return null;
        }
        #endregion

        #region Override methods
        protected override void ProcessRecordInternal()
        {
            // The built-in check runs before any confirmation. One built-in name among several
            // stops the whole record, and nothing is removed.
            string builtInLoadEvaluatorName = ValidateLoadEvaluatorNames();
            if (!string.IsNullOrEmpty(builtInLoadEvaluatorName))
            {
                // This is a non-terminating error, so later pipeline records are still processed.
                WriteError(new ObrotroErrorRecord(LocalizedStrings.CannotRemoveBuiltInLoadEvaluator(builtInLoadEvaluatorName), "RemoveLoadEvaluator", LoadEvaluatorName, ErrorCategory.InvalidArgument));
                return;
            }

            var conn = GetService<ILoadEvaluatorTasks>();

            // The array is used twice: once for the name list and once to match the PassThru
            // output.
            var les = EnumShouldDeleteLoadEvaluators().ToArray();
            if (les.Length == 0)
                return;

            var taskParams = new LoadEvaluatorTaskParams { ParameterSetName = ParameterSetName, Names = les.Select(le => le.LoadEvaluatorName).ToArray() };

            TaskResults results = conn.RemoveLoadEvaluator(taskParams);
            CheckImaError(results.ErrorItems);

            // Only evaluators that the service reports as removed are written, in the order they
            // were enumerated.
            if (PassThru)
                foreach (var le in les)
                    if (results.PassthruItems.Contains(le.LoadEvaluatorName))
                        WriteObject(le);
        }
        #endregion
    }
}
