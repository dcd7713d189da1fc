using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Attaching a load evaluator to applications, or clearing it (no load evaluator name). The
    /// applications are the load evaluator's targets.
    /// </summary>
    public class ClearOrAttachApplicationLoadEvaluatorTasksParams : AttachLoadEvaluatorParams
    {
        public enum Mode
        {
            Attach,
            Clear
        }

        public Mode Action { get; set; }
    }

    /// <summary>
    /// Base for the commands that attach a load evaluator to applications or clear it: the
    /// applications come from InputParams, the load evaluator from InputLEName.
    /// </summary>
    public abstract class SetAppLoadEvaluatorCmdletBase : GetAppCmdletBase
    {
        /// <summary>
        /// The load evaluator to attach; none clears the applications' load evaluator.
        /// </summary>
        internal string InputLEName { get; set; }

        internal bool InputPassThru { get; set; }

        /// <summary>
        /// The action shown by ShouldProcess: attaching without a load evaluator name clears it.
        /// </summary>
        protected string GetActionName(ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode mode)
        {
            if (InputLEName == null)
            {
                mode = ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode.Clear;
            }
            return mode.ToString();
        }

        /// <summary>
        /// Attaches (or clears) the load evaluator of the applications the cmdlet selects; with
        /// PassThru the changed applications are returned.
        /// </summary>
        internal static IEnumerable<XAApplication> AttachOrClearLoadEvaluatorByName(SetAppLoadEvaluatorCmdletBase cmdlet, string actionName, ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode mode)
        {
            var names = new List<string>();
            foreach (XAApplication app in cmdlet.EnumApps())
            {
                if (cmdlet.ShouldProcess(app.BrowserName, actionName))
                {
                    names.Add(app.BrowserName);
                }
            }
            return AttachOrClear(names.ToArray(), mode, cmdlet);
        }

        /// <summary>
        /// Attaches (or clears) the load evaluator of the given applications.
        /// </summary>
        internal static IEnumerable<XAApplication> AttachOrClearApplicationLoadEvaluators(XAApplication[] apps, SetAppLoadEvaluatorCmdletBase cmdlet)
        {
            var mode = ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode.Attach;
            string actionName = cmdlet.GetActionName(mode);
            string[] names = apps.Where(app => cmdlet.ShouldProcess(app.BrowserName, actionName)).Select(app => app.BrowserName).ToArray();
            return AttachOrClear(names, mode, cmdlet);
        }

        private static IEnumerable<XAApplication> AttachOrClear(string[] names, ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode mode, SetAppLoadEvaluatorCmdletBase cmdlet)
        {
            if (names.Length == 0)
            {
                return new XAApplication[0];
            }

            var input = new ClearOrAttachApplicationLoadEvaluatorTasksParams
            {
                ParameterSetName = cmdlet.ParameterSetName,
                Action = mode,
                Name = mode == ClearOrAttachApplicationLoadEvaluatorTasksParams.Mode.Clear ? null : cmdlet.InputLEName,
                TargetNames = names,
                IsTargetApp = true
            };
            TaskResults results = cmdlet.GetService<ILoadEvaluatorTasks>().AttachLoadEvaluator(input);
            if (!cmdlet.CheckImaError(results.ErrorItems) || !cmdlet.InputPassThru)
            {
                return new XAApplication[0];
            }
            return GetAppByName(results.PassthruItems, cmdlet.GetService<IAppTasks>(), cmdlet);
        }
    }
}
