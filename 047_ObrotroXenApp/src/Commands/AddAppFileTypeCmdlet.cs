using System.Management.Automation;
using Obrotro.XenApp.Service;


namespace Obrotro.XenApp.Commands
{
    /// <summary>The "Add-XAApplicationFileType" cmdlet adds file types associated with a published application.</summary>
    [Cmdlet(VerbsCommon.Add, ObrotroNouns.ApplicationFileType, 
            DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    public class AddAppFileTypeCmdlet : SetAppFileTypeCmdletBase
    {
        /// <summary>Name(s) of the application to be configured</summary>
        [Alias("Name")]
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public string[] BrowserName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }


        /// <summary>Application object to be configured</summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAApplication[] InputObject
        {
            get { return InputParams.InputApp; }
            set { InputParams.InputApp = value; }
        }
        

        /// <summary>The file type extension, such as .txt, .xls, or .doc, that
        /// will be associated with this application.</summary>
        [Alias("FileTypeName")]
        [ValidateNotNull]
        [Parameter(Position = 1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public string[] FileTypeNames
        { 
            // The names are kept as raw strings and are converted to file types only when the base
            // processes the record. Accounts, by contrast, are converted as soon as they are
            // bound.
            get { return InputParams.FileTypeName; } 
            set { InputParams.FileTypeName = value; }
        }


        /// <summary>
        /// Forces the system to initialize file types or maps.
        /// </summary>
        [Alias("SkipLogOnCheck")]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter Force
        {
            // Force can also bind by property name, so a piped object with a Force property sets
            // it. Its value reaches the request as parameters.Force.
            get { return (SwitchParameter)InputForce; }
            set { InputForce = (bool)value; }
        }


        /// <summary>Specifies whether this cmdlet is Add cmdlet or Remove cmdlet</summary>
        protected override bool IsAddCmdlet
        {
            // Returning true selects AddAppFileType, and the applications are always passed on.
            get { return true; }
        }
    }
}
