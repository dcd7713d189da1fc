namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.Management.Automation.Runspaces;
    using System.Management.Automation;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;

    /// <summary>
    /// Gets a list of printer drivers that are automatically replicated to each server in the farm.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAutoReplicatedPrinterDriverByObject : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver>
    {
        private Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] _InputObject;
        private bool _InputObject_set;
        public GetXAAutoReplicatedPrinterDriverByObject(Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] InputObject)
        {
            this.InputObject = InputObject;
        }
        /// <summary>
        /// Specify an array of existing printer driver objects to return. To obtain the driver objects, use the PassThru argument.
        /// </summary>
        public Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] InputObject
        {
            get
            {
                return this._InputObject;
            }
            set
            {
                this._InputObject_set = true;
                this._InputObject = value;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Get-XAAutoReplicatedPrinterDriver");
                if (this._InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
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
    }
}
