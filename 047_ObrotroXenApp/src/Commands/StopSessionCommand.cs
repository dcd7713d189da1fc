/*
 * Implements Stop-XASession on top of StopSessionBase. It adds a BrowserName parameter for the
 * application-name set and fixes the session operation to Logoff.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;

    [CmdletAttribute(VerbsLifecycle.Stop, "XASession", SupportsShouldProcess = true, DefaultParameterSetName = "ByServerName")]
    [XAOutputTypeAttribute(null)]
    public class StopSessionCommand : StopSessionBase
    {
        /// <summary>
        /// Every session of the application in the farm.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ApplicationName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string BrowserName
        {
            get { return Input.BrowserName; }
            set { Input.BrowserName = value; }
        }

        /// <summary>
        /// Overridden to return Logoff every time, so the operation comes from this class rather
        /// than from any parameter.
        /// </summary>
        internal override SessionOperations SessionOperation 
        { 
            get 
            {
                return SessionOperations.Logoff;
            } 
        }
    }
}
