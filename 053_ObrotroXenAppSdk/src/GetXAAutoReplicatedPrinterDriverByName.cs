namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.Management.Automation.Runspaces;
    using System.Management.Automation;
    using System.Linq;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;

    /// <summary>
    /// Gets a list of printer drivers that are automatically replicated to each server in the farm from a specified server.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAutoReplicatedPrinterDriverByName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver>
    {
        private string[] _DriverName;
        private bool _DriverName_set;
        private string _ServerName;
        private bool _ServerName_set;
        /// <summary>
        /// Specify an array of printer driver names to return. Enclose each item in the array in single or double quotation marks.  To retrieve the names of existing drivers, run Get-XAPrinterDriver.
        /// </summary>
        public string[] DriverName
        {
            get
            {
                return this._DriverName;
            }
            set
            {
                this._DriverName_set = true;
                this._DriverName = value;
            }
        }

        /// <summary>
        /// Default value : The server on which you are running the cmdlet.
        /// Specify the name of an existing XenApp server. If no server is specified, returns all driver drivers on the server on which you are running the cmdlet.
        /// </summary>
        public string ServerName
        {
            get
            {
                return this._ServerName;
            }
            set
            {
                this._ServerName_set = true;
                this._ServerName = value;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Get-XAAutoReplicatedPrinterDriver");
                if (this._DriverName_set)
                {
                    command.Parameters.Add("DriverName", DriverName);
                }
                if (this._ServerName_set)
                {
                    command.Parameters.Add("ServerName", ServerName);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public System.Collections.Generic.IEnumerable<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObject in results)
                {
					Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver result = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver>(psObject);
					if (result != null)
					{
                    yield return result;
					}
				}
            }
        }
        public GetXAAutoReplicatedPrinterDriverByName()
        {
        }
    }
}
