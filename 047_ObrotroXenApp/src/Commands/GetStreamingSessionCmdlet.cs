/*
 * Gets streaming sessions, optionally filtered by server name and browser name. Both parameters
 * are stored in a single GetStreamingSessionParams object. ProcessRecordInternal stamps that
 * object with the active parameter set and passes it to the IStreamingTasks service. It then
 * reports the returned error items through CheckImaError and writes out the sessions.
 */
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.StreamingSession, DefaultParameterSetName = "ByStreaming")]
    [XAOutputType(typeof(XAStreamingSession))]
    public class GetStreamingSessionCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// Both parameter properties read and write this one object, so every value PowerShell
        /// binds is already in place when ProcessRecordInternal hands it to the service.
        /// </summary>
        readonly GetStreamingSessionParams InputParams = new GetStreamingSessionParams();

        [Parameter(ParameterSetName = ObrotroParameterSets.Streaming,
            ValueFromPipelineByPropertyName = true,
            Position = 0)]
        public string[] ServerName
        {
            get { return InputParams.ServerName; }
            set { InputParams.ServerName = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.Streaming,
            ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] BrowserName
        {
            get { return InputParams.BrowserName; }
            set { InputParams.BrowserName = value; }
        }

        protected override void ProcessRecordInternal()
        {
            IStreamingTasks streamingService = GetService<IStreamingTasks>();
            InputParams.ParameterSetName = ParameterSetName;
            GetStreamingSessionResults result = streamingService.GetStreamingSession(InputParams);
            CheckImaError(result.ErrorItems);
            // The true argument enumerates the array, so each session goes down the pipeline as
            // its own object.
            WriteObject(result.Sessions, true);
        }
    }
}
