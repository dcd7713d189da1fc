using System;
using System.Management.Automation;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;
using System.Linq;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para>Retrieves server logon counters.</para>
    /// </summary>
    [Cmdlet("Get", "XAServerCounter")]
    [Example("C:\\PS>{0} SERVER1", 1)]
    [RelatedLink(typeof(GetSessionCounterCmdlet))]
    [RelatedLink(typeof(GetServerConfigurationCmdlet))]
    public class GetServerCounterCmdlet : GetServerCmdletBase
    {
        /// <summary>
        /// <para>Server name(s).</para>
        /// <para>Like other parameters supporting wild cards, the ServerName also supports wild cards.</para>
        /// <para>Type: System.String[]</para>
        /// <para>Position: 0</para>
        /// <para>Mandatory: true</para>
        /// <para>Accept pipeline input: true</para>
        /// <para>Accept wild card characters: true</para>
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [AcceptWildcard]
        public string[] ServerName 
        {
            // ServerName and InputObject both write into InputParams, which the base class uses to
            // find the servers.
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        /// <summary>
        /// <para>server object(s).</para>
        /// <para>Type: XAServer[]</para>
        /// <para>Parameter Sets: ByObject</para>
        /// <para>Position: named</para>
        /// <para>Mandatory: true</para>
        /// <para>Accept pipeline input: true</para>
        /// <para>Accept wild card characters: false</para>
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject
        {
            get { return this.InputParams.InputServer; }
            set { this.InputParams.InputServer = value; }
        }

        protected override void ProcessRecordInternal()
        {
            IServerTasks conn = this.GetService<IServerTasks>();
            ServerTaskParams input = new ServerTaskParams();
            // Only servers confirmed by ShouldProcess are queried, by name, whether they came in
            // as names or as objects.
            input.Servers = EnumShouldProcessServers().Select(srv => srv.ServerName).ToArray();
            // If no server is left, no request is made at all.
            if (input.Servers.Length == 0)
            {
                return;
            }
            GetServerCounterResults results = conn.GetServerCounter(input);
            // Errors are reported without stopping, so counters returned for the other servers are
            // still written, one object per counter.
            CheckImaError(results.ErrorItems);
            WriteObject(results.Counters, true);
        }
    }
}
