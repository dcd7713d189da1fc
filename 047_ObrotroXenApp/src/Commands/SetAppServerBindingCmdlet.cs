/*
 * Changes the command line and working directory of application bindings on chosen servers.
 * EnumBindings either takes the binding objects piped in or, by name, resolves applications
 * through EnumApps, fetches all their bindings and keeps those whose server matches the ServerName
 * patterns. EnumShouldProcessBindings asks for confirmation per server, and ProcessRecordInternal
 * sends the confirmed bindings with the new values in a single SetAppServerBinding call. With
 * PassThru, the bindings are enumerated again and those named in the result's passthrough list are
 * written.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para>Specify app information for load balancing policy on a specific server.</para>
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XAApplicationServerBinding", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example("C:\\\\PS>{0} notepad -ServerName SERVER1 -CommandLineExecutable c:\\local\\notepad.exe", 1)]
    [RelatedLink(typeof(GetAppCmdlet))]
    [RelatedLink(typeof(GetAppServerBindingCmdlet))]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class SetAppServerBindingCmdlet : GetAppCmdletBase
    {
        [Parameter(
            Mandatory = true,
            Position = 0,
            ParameterSetName = "ByName",
            ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] BrowserName
        {
            get { return this.InputParams.Name; }
            set { this.InputParams.Name = value; }
        }

        /// <summary>
        /// This parameter is not stored in InputParams; it is used only by EnumBindings, as
        /// wildcard patterns matched against each binding's server name.
        /// </summary>
        [Parameter(
            Mandatory = true,
            Position = 1,
            ParameterSetName = "ByName",
            ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        { get; set; }

        [Parameter(
            Mandatory=true,
            ParameterSetName = "ByObject",
            ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAApplicationServerBinding[] InputObject
        { get; set; }

        /// <summary>
        /// Left null when not given, and copied into the request unchanged.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("CommandLine")]
        public string CommandLineExecutable
        { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string WorkingDirectory
        { get; set; }

        [Parameter]
        public SwitchParameter PassThru
        { get; set; }

        private IEnumerable<XAApplicationServerBinding> EnumBindings()
        {
            // Piped binding objects are used directly, with no service lookup and no server
            // filtering.
            if (ParameterSetName == "ByObject")
            {
                return this.InputObject;
            }

            List<XAApplicationServerBinding> bindingList = new List<XAApplicationServerBinding>();
            IAppTasks conn = this.GetService<IAppTasks>();
            GetAppParams input = new GetAppParams();
            input.Name = EnumApps().Select(app => app.BrowserName).ToArray();
            GetAppServerBindingResults results = conn.GetAppServerBinding(input);
            if (CheckImaError(results.ErrorItems))
            {
                foreach(XAApplicationServerBinding bind in results.Bindings)
                {
                    // Server names are upper-cased before matching, though FilterStrings ignores
                    // case anyway. For example, ServerName SRV* keeps a binding on srv01 and drops
                    // one on WEB01.
                    if (FilterStrings(this.ServerName, bind.ServerName.ToUpper(CultureInfo.CurrentUICulture)))
                    {
                        bindingList.Add(bind);
                    }
                }
            }
            // When nothing matched by name, the cmdlet ends with a terminating argument error
            // naming the requested servers. This also happens when the lookup reported errors,
            // because the list then stays empty.
            if (bindingList.Count == 0 && this.ServerName != null)
            {
                this.ThrowArgumentError(LocalizedStrings.CannotFindServerBinding, "EnumBindings", this.ServerName);
            }


            return bindingList;
        }

        private IEnumerable<XAApplicationServerBinding> EnumShouldProcessBindings()
        {
            foreach (XAApplicationServerBinding bind in EnumBindings())
            {
                if (ShouldProcess(bind.ServerName))
                {
                    yield return bind;
                }
            }
        }

        protected override void ProcessRecordInternal()
        {
            IAppTasks conn = this.GetService<IAppTasks>();
            SetAppServerBindingParams input = new SetAppServerBindingParams();
            // ToArray drains the lazy sequence, so every confirmation prompt happens before
            // anything changes. If every prompt is declined, the method returns without a service
            // call.
            input.Bindings = EnumShouldProcessBindings().ToArray();
            if (input.Bindings.Length == 0)
            {
                return;
            }
            input.CommandLineExecutable = this.CommandLineExecutable;
            input.WorkingDirectory = this.WorkingDirectory;
            TaskResults results = conn.SetAppServerBinding(input);
            if (! CheckImaError(results.ErrorItems))
            {
                return;
            }
            // PassThru re-runs EnumBindings to show the updated values, which by name means a
            // second lookup. A binding is written when its ToString text appears in PassthruItems.
            if ((bool)this.PassThru)
            {
                foreach (XAApplicationServerBinding bind in EnumBindings())
                {
                    if (results.PassthruItems.Contains(bind.ToString()))
                    {
                        WriteObject(bind);
                    }
                }
            }
        }
    }
}
