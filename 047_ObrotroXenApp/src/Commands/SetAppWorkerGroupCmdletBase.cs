using System.Linq;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// A common cmdlet base class for the application worker group cmdlets: the worker groups in
    /// InputParams.WorkerGroup are added to or removed from the selected applications.
    /// </summary>
    public abstract class SetAppWorkerGroupCmdletBase : GetAppCmdletBase
    {
        /// <summary>
        /// if true the application reference will be passed down the pipeline.
        /// </summary>
        protected bool InputPassThru { get; set; }

        protected abstract bool IsAddCmdlet { get; }

        /// <summary>
        /// Add always passes its applications on; remove does so only when InputPassThru is set.
        /// </summary>
        internal bool IsPassThru
        {
            get { return IsAddCmdlet || InputPassThru; }
        }

        protected override void ProcessRecordInternal()
        {
            IAppTasks appService = GetService<IAppTasks>();
            AppTaskParams parameters = new AppTaskParams();
            parameters.ParameterSetName = ParameterSetName;
            parameters.Apps = EnumShouldProcessApps().ToArray();
            if (parameters.Apps.Length == 0)
            {
                return;
            }

            parameters.AppTemplate = new XAApplication();
            parameters.WorkerGroupNames = InputParams.WorkerGroup;

            TaskResults results = IsAddCmdlet ? appService.AddAppWorkerGroup(parameters) : appService.RemoveAppWorkerGroup(parameters);

            CheckImaError(results.ErrorItems);

            if (IsPassThru)
            {
                WriteObject(GetAppReportByName(results.PassthruItems, appService, this), true);
            }
        }
    }
}
