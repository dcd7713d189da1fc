using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Linq;
using Obrotro.Diagnostics;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Cmdlet for getting server trace providers
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "CtxTraceProvider", SupportsShouldProcess = true), XAOutputType(typeof(CtxTraceProvider))]
    public class GetTraceProvider : DiagnosticCmdBase
    {
        #region Public Properties
        /// <summary>
        /// Get or set server computer name on which trace providers are running on
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Position = 1, ValueFromPipelineByPropertyName = true)]
        public string[] ServerName { get; set; }



        /// <summary>
        /// Get or set provider name
        /// </summary>
        [Parameter(Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByProviderName")]
        public string[] ProviderName { get; set; }
        #endregion

        #region Internal methods

        /// <summary>
        /// Convert memory from COM to .net object
        /// </summary>
        /// <param name="providers">An IntPtr instance pointed to managed memory</param>
        private void MarshalProviders(CdfSvcLib._TRACE_PROVIDERS providers)
        {
            // The count is checked before the pointer is read, because the pointer may not be
            // valid when no providers came back.
            if (providers.numOfProviders == 0) return;

            IntPtr ptr = providers.Providers;

            for (long i = 0, offset = ptr.ToInt64(); i < providers.numOfProviders;
                i++, offset += Marshal.SizeOf(typeof(CdfSvcLib._TRACE_PROVIDER)))
            {
                // Each element is copied into managed memory so the data stays valid after
                // FreeTraceProviders releases the buffer.
                CdfSvcLib._TRACE_PROVIDER p = (CdfSvcLib._TRACE_PROVIDER)Marshal.PtrToStructure(
                    (IntPtr)offset, typeof(CdfSvcLib._TRACE_PROVIDER));

                // Providers are kept by name across all servers, so a name reported by several
                // servers is stored once, with the GUID from the first server that reported it.
                if (!TraceProviders.ContainsKey(p.ProviderName))
                {
                    CtxTraceProvider provider = new CtxTraceProvider(p.ProviderName, p.Guid);
                    TraceProviders.Add(p.ProviderName, provider);
                }
            }
        }

        /// <summary>
        /// Get trace providers string information and enum log levels
        /// </summary>
        public void GetTraceProviders(string serverName)
        {
            CdfSvcLib._TRACE_PROVIDERS traceProviders = new CdfSvcLib._TRACE_PROVIDERS();
            // The count is zeroed so that the empty check below returns early, with nothing to
            // free, even if the service call leaves the struct unset.
            traceProviders.numOfProviders = 0;
            try
            {
                cdfService.GetServerTraceProviders(serverName, out traceProviders);
            }
            catch (Exception e)
            {
                // A service failure for any server stops the cmdlet; no providers are written for
                // the remaining servers.
                ThrowTerminatingError(new ErrorRecord(e, "GetTraceProviders", ErrorCategory.InvalidOperation, null));
                return;
            }

            // With no providers there is no native buffer, so marshaling and freeing are skipped.
            if (traceProviders.numOfProviders == 0)
                return;
            // Convert COM to .net object
            MarshalProviders(traceProviders);

            // Free memory
            FreeTraceProviders(traceProviders);
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Implement Process Record in BaseCmdlet
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            TraceProviders.Clear();
            // With no server given, the local machine is used.
            if (ServerName == null)
            {
                ServerName = new string[] { Environment.MachineName };
            }

            // Providers from all servers are gathered before any output, so each provider name is
            // written once per record.
            foreach (string name in ServerName)
            {
                try
                {
                    GetTraceProviders(name);
                }
                catch (Exception e)
                {
                    ThrowTerminatingError(new ErrorRecord(e, "GetTraceProviders", ErrorCategory.InvalidOperation, null));
                }
            }

            // Output
            foreach (CtxTraceProvider provider in TraceProviders.Values)
            {
                // ProviderName is null in parameter sets that do not bind it, and then every
                // provider passes the filter.
                if (FilterStrings(ProviderName, provider.ProviderName))
                {
                    WriteObject(provider);
                }
            }
        }

        #endregion

        #region Private Members
        // This is a hash table, save all retrieved providers by name.
        private Dictionary<string, CtxTraceProvider> TraceProviders = new Dictionary<string, CtxTraceProvider>();
        #endregion
    }
}
