using System.Linq;
using Obrotro.XenApp.Service;


namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// A common cmdlet base class for application servers paramset cmdlets.
    /// </summary>
    public abstract class SetAppServerCmdletBase : GetAppCmdletBase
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

        /// <summary>
        /// Processes the record and makes we call to Server TaskService
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            IAppTasks appService = GetService<IAppTasks>();
            AppTaskParams parameters = new AppTaskParams();
            parameters.ParameterSetName = ParameterSetName;
            // Every confirmation finishes before one request for all applications is sent.
            parameters.Apps = EnumShouldProcessApps().ToArray();
            // If nothing is confirmed, the service is not called.
            if (parameters.Apps.Length == 0)
            {
                return;
            }

            parameters.AppTemplate = new XAApplication();
            // Server names go through as given. This request carries no Force flag.
            parameters.ServerNames = InputParams.Server;

            TaskResults results;

            if (IsAddCmdlet)
            {
                results = appService.AddAppServer(parameters);
            }
            else
            {
                results = appService.RemoveAppServer(parameters);
            }

            CheckImaError(results.ErrorItems);

            if (IsPassThru)
            {
                // The true argument enumerates the result, so each application is its own pipeline
                // object.
                WriteObject(GetAppReportByName(results.PassthruItems, appService, this), true);
            }
        }
    }
}
