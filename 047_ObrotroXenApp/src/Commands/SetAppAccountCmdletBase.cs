using System.Linq;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// A common base class for application account cmdlet.
    /// </summary>
    public abstract class SetAppAccountCmdletBase : GetAppCmdletBase
    {
        protected abstract bool IsAddCmdlet { get; }
        
        /// <summary>
        /// if true the results of the cmdlet will be passed down the pipeline.
        /// </summary>
        protected bool InputPassThru { get; set; }

        /// <summary>
        /// Gets or sets whether the user account is forced to be added. By default if user accounts are restricted
        /// and the primary user group is not 'everyone', the attempt to add new user accounts to this application
        /// will be denied.
        /// </summary>
        internal bool InputForce { get; set; }

        /// <summary>
        /// Add cmdlets always pass their applications on; remove cmdlets do so only when
        /// InputPassThru is set.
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
            // The active parameter set name travels with the request.
            parameters.ParameterSetName = ParameterSetName;
            // ToArray finishes every confirmation before the single add or remove request is
            // built.
            parameters.Apps = EnumShouldProcessApps().ToArray();
            // If nothing was confirmed or matched, there is no service call and no output.
            if (parameters.Apps.Length == 0)
            {
                return;
            }

            parameters.AppTemplate = new XAApplication();

            // In Add-XAApplicationAccount, the Accounts setter has already turned the input
            // strings into account objects.
            parameters.Accounts = InputParams.Account;
            parameters.Force = InputForce;

            TaskResults results;

            if (IsAddCmdlet)
            {
                results = appService.AddAppAccount(parameters);
            }
            else
            {
                results = appService.RemoveAppAccount(parameters);
            }

            CheckImaError(results.ErrorItems);

            if (IsPassThru)
            {
                // The true argument enumerates the result, so each application is written as its
                // own object.
                WriteObject(GetAppReportByName(results.PassthruItems, appService, this), true);
            }
        }
    }
}
