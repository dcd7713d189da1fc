using System;
using System.Linq;
using Obrotro.XenApp.Service;


namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// A common base class for application FileType parameter sets cmdlets.
    /// </summary>
    public abstract class SetAppFileTypeCmdletBase : GetAppCmdletBase
    {
        protected abstract bool IsAddCmdlet { get; }
        
        /// <summary>
        /// Specifies to output a application reference object for the application parameter.
        /// </summary>
        protected bool InputPassThru { get; set; }

        /// <summary>
        /// Add cmdlets always pass their applications on; remove cmdlets do so only when
        /// InputPassThru is set.
        /// </summary>
        internal bool IsPassThru
        {
            get { return IsAddCmdlet || InputPassThru; }
        }

        /// <summary>
        /// Specifies to force the action. By default, only applications which their file type doesn't conflict
        /// with the file types of other published applications on the farm can be added.
        /// If this parameter is true, conflicting file type configuration among published application will be
        /// resolved heuristically.
        /// </summary>
        protected bool InputForce { get; set; }

        protected override void ProcessRecordInternal()
        {
            IAppTasks appService = GetService<IAppTasks>();
            AppTaskParams parameters = new AppTaskParams();
            // ToArray runs the confirming enumeration once and in full, so every application is
            // confirmed before one request covering all of them is sent.
            parameters.Apps = EnumShouldProcessApps().ToArray();
            // If nothing was confirmed or matched, there is no service call and no output.
            if (parameters.Apps.Length == 0)
            {
                return;
            }

            parameters.AppTemplate = new XAApplication();
            // Convert file types
            parameters.FileTypes = DataConverter.GetFileTypesFromInputStrings(InputParams.FileTypeName);

            parameters.Force = InputForce;

            TaskResults results;

            if (IsAddCmdlet)
            {
                results = appService.AddAppFileType(parameters);
            }
            else
            {
                results = appService.RemoveAppFileType(parameters);
            }

            // Errors are handled before any application is written out.
            CheckImaError(results.ErrorItems);

            if (IsPassThru)
            {
                // The true argument enumerates the returned collection, so each application goes
                // down the pipeline as its own object.
                WriteObject(GetAppReportByName(results.PassthruItems, appService, this), true);
            }
        }
    }
}
