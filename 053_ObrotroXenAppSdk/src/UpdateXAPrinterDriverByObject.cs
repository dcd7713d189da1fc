using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Represents the command builder for operation Update-XAPrinterDriver.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class UpdateXAPrinterDriverByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        private XAServer[] _InputObject;
        private bool _InputObject_set;

        /// <summary>
        /// Initializes the command builder with the servers to update.
        /// </summary>
        public UpdateXAPrinterDriverByObject(XAServer[] InputObject)
        {
            this.InputObject = InputObject;
        }

        /// <summary>
        /// Gets or sets the servers whose printer drivers are updated.
        /// </summary>
        public XAServer[] InputObject
        {
            get
            {
                return _InputObject;
            }
            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
        }

        /// <summary>
        /// Gets the command for operation Update-XAPrinterDriver.
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Update-XAPrinterDriver");
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }
                this.AddCommonParameters(command);
                return command;
            }
        }

        /// <summary>
        /// Returns the results of the command unchanged.
        /// </summary>
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
}
