/*
 * Applies one shared application template to every application the user confirms, through the app
 * task service, and can write the updated applications back to the pipeline. Derived cmdlets fill
 * in the template before processing runs.
 */
using System.Linq;
using Obrotro.XenApp.Service;
using System.Management.Automation;
using Serv = Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    public abstract class CommonAppCmdletBase : GetAppCmdletBase
    {
        protected CommonAppCmdletBase()
        {
            this.App = new XAApplication();
        }

        protected XAApplication App { get; private set; }

        protected bool InputPassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            var conn = GetService<IAppTasks>();
            var taskParams = new AppTaskParams { ParameterSetName = ParameterSetName, Apps = EnumShouldProcessApps().ToArray() };

            // If no application was confirmed or matched, the service is never called and nothing
            // is written.
            if (taskParams.Apps.Length == 0)
                return;

            taskParams.AppTemplate = App;

            TaskResults results = conn.SetApp(taskParams);
            CheckImaError(results.ErrorItems);
            if (InputPassThru)
                WriteObject(GetAppByName(results.PassthruItems, conn, this), true);
        }
    }
}
