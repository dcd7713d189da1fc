using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base for commands that change load evaluators from the LoadEvaluator template. Built-in
    /// load evaluators are not written.
    /// </summary>
    public abstract class SetLoadEvaluatorCmdletBase : GetLoadEvaluatorCmdletBase
    {
        protected SetLoadEvaluatorCmdletBase()
        {
            LoadEvaluator = new XALoadEvaluator();
        }

        #region Properties to hold data from cmdlet parameters
        internal XALoadEvaluator LoadEvaluator { get; private set; }

        internal string[] InputName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        internal XALoadEvaluator[] InputLoadEvaluator
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        internal bool InputPassThru { get; set; }

        /// <summary>
        /// The rules to take off the load evaluators.
        /// </summary>
        internal List<LoadEvaluatorRuleType> RemovedRules { get; } = new List<LoadEvaluatorRuleType>();
        #endregion

        #region Override methods
        protected override void ProcessRecordInternal()
        {
            var conn = GetService<ILoadEvaluatorTasks>();
            // The farm's objects are needed to tell the built-in load evaluators apart.
            IEnumerable<XALoadEvaluator> les = ParameterSetName == "ByObject" ? InputLoadEvaluator : EnumLoadEvaluators(this, ParameterSetName);
            var names = new List<string>();
            foreach (XALoadEvaluator le in les)
            {
                if (le.IsBuiltIn)
                {
                    WriteWarning(LocalizedStrings.CannotWriteBuiltInLoadEvaluator(le.LoadEvaluatorName));
                    continue;
                }
                if (ShouldProcess(le.LoadEvaluatorName))
                {
                    WriteVerbose(LocalizedStrings.ProcessingLoadEvaluatorName(le.LoadEvaluatorName));
                    names.Add(le.LoadEvaluatorName);
                }
            }
            if (names.Count == 0)
                return;

            string[] passthru = WriteLoadEvaluator(LoadEvaluator, names.ToArray(), RemovedRules.ToArray(), false, conn, this);
            if (passthru != null && InputPassThru)
                WriteObject(GetLoadEvaluatorByName(passthru, conn, this), true);
        }
        #endregion

        #region Static helper methods
        /// <summary>
        /// Writes the template to the named load evaluators, or, as a copy, to a new load evaluator
        /// under a name made unique from the template's. Null means errors were reported.
        /// </summary>
        internal static string[] WriteLoadEvaluator(XALoadEvaluator template, string[] names, LoadEvaluatorRuleType[] removedRules, bool isCopy, ILoadEvaluatorTasks conn, IErrorHandler handler)
        {
            var serviceParams = new LoadEvaluatorTaskParams();
            serviceParams.Names = names;
            serviceParams.Template = template;
            serviceParams.RemovedRules = removedRules ?? new LoadEvaluatorRuleType[0];

            TaskResults results = isCopy ? conn.DuplicateLoadEvaluator(serviceParams) : conn.SetLoadEvaluator(serviceParams);
            if (!handler.CheckImaError(results.ErrorItems))
                return null;
            return results.PassthruItems;
        }
        #endregion
    }
}
