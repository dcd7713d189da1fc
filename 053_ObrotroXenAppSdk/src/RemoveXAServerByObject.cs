using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAServerByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAServer>
    {
        public RemoveXAServerByObject(XAServer[] InputObject)
        {
            this.InputObject = InputObject;
        }

        private XAServer[] _InputObject;

        private bool _InputObject_set = false;
        
        // Specifies the XAServer objects to be removed.
        public XAServer[] InputObject { get { return  _InputObject; } set { _InputObject_set = true; _InputObject = value; } }

        private Nullable<System.Boolean> _PassThru;

        private bool _PassThru_set = false;
        
        // Use PassThru to pass instances of XAServer.
        public Nullable<System.Boolean> PassThru { get { return  _PassThru; } set { _PassThru_set = true; _PassThru = value; } }

        // Returns the <see cref="Command"/> built from the parameters that were set.
        public override Command Command
        {
            get
            {
                Command command = new Command("Remove-XAServer");
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", this.InputObject);
                }
                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", this.PassThru);
                }

                AddCommonParameters(command);

                return command;
            }
        }
        
        // Casts results of a PowerShell command to an enumerated list of instances of <see cref="XAServer"/>.
        public IEnumerable<XAServer> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAServer typedResult = PSObjectHelper.ConvertTo<XAServer>(result);
                    if (typedResult != null)
                    {
                        yield return typedResult;
                    }
                }
            }
        }
    }
}
