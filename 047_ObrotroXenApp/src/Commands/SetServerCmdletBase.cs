using System.Linq;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base for commands that change servers from the TemplateServer settings, which LoadTemplate
    /// fills from the parameters before the change is sent.
    /// </summary>
    public abstract class SetServerCmdletBase : GetServerCmdletBase
    {
        protected SetServerCmdletBase()
        {
            TemplateServer = new XAServer();
        }

        protected XAServer TemplateServer { get; private set; }

        protected bool InputPassThru { get; set; }

        /// <summary>
        /// Puts the parameters into TemplateServer.
        /// </summary>
        protected virtual void LoadTemplate()
        {
        }

        protected override void ProcessRecordInternal()
        {
            LoadTemplate();

            ServerTaskParams parameters = new ServerTaskParams();
            parameters.ParameterSetName = ParameterSetName;
            parameters.ServerTemplate = TemplateServer;
            if (ParameterSetName == "ByInstance")
            {
                // The local server only; the service ignores the server list.
                if (!ShouldProcess(System.Environment.MachineName))
                {
                    return;
                }
                parameters.LocalhostOnly = true;
                parameters.Servers = new string[0];
            }
            else
            {
                parameters.Servers = EnumShouldProcessServers().Select(server => server.ServerName).ToArray();
                if (parameters.Servers.Length == 0)
                {
                    return;
                }
            }

            IServerTasks conn = GetService<IServerTasks>();
            TaskResults results = conn.SetServer(parameters);
            CheckImaError(results.ErrorItems);

            if (InputPassThru)
            {
                WriteObject(GetServersByName(results.PassthruItems, true, conn, this), true);
            }
        }
    }
}
