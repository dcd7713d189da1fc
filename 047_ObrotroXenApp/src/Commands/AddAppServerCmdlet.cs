using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>The "Add-XAApplicationServer" cmdlet creates an association between servers and an application</summary>
    [XAOutputType(typeof(XAApplication))]
    [Cmdlet(VerbsCommon.Add, ObrotroNouns.ApplicationServer,
            DefaultParameterSetName = ObrotroParameterSets.Name,
            SupportsShouldProcess = true)]
    public class AddAppServerCmdlet : SetAppServerCmdletBase
    {
        /// <summary>Name(s) of the application(s) for server association</summary>
        [Alias("Name")]
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public string[] BrowserName
        {
            // The bound value goes straight into InputParams.Name. This property keeps no state of
            // its own.
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }


        /// <summary>Application objects for server association</summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAApplication[] InputObject
        {
            // InputObject is mandatory only in ByObject, so passing application objects selects
            // that parameter set.
            get { return InputParams.InputApp; }
            set { InputParams.InputApp = value; }
        }


        /// <summary>Name(s) of servers to be associated with the specified application</summary>
        [Alias("ServerName", "Servers")]
        [ValidateNotNull]
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        public string[] ServerNames
        {
            // SetAppServerCmdletBase passes InputParams.Server unchanged as the request's server
            // names.
            get { return InputParams.Server; }
            set { InputParams.Server = value; }
        }


        /// <summary>Specifies whether this cmdlet is Add cmdlet or Remove cmdlet</summary>
        protected override bool IsAddCmdlet
        {
            // Returning true makes the base call AddAppServer and always write the updated
            // applications, so this cmdlet needs no PassThru parameter.
            get { return true; }
        }
    }
}
