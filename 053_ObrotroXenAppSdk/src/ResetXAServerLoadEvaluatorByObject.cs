namespace Obrotro.XenApp.Sdk
{
    using Obrotro.Management.Automation;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class ResetXAServerLoadEvaluatorByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAServer>
    {
        public ResetXAServerLoadEvaluatorByObject(global::Obrotro.XenApp.Commands.XAServer[] InputObject)
        {
            this.InputObject = InputObject;
        }

        private global::Obrotro.XenApp.Commands.XAServer[] _InputObject;
        private bool _InputObject_set;
        public global::Obrotro.XenApp.Commands.XAServer[] InputObject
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

        private Nullable<bool> _PassThru;
        private bool _PassThru_set;
        public Nullable<bool> PassThru
        {
            get
            {
                return _PassThru;
            }

            set
            {
                _PassThru_set = true;
                _PassThru = value;
            }
        }

        public override Command Command
        {
            get
            {
                Command cmd = new Command("Reset-XAServerLoadEvaluator");

                if (_InputObject_set) { cmd.Parameters.Add("InputObject", InputObject); }
                if (_PassThru_set) { cmd.Parameters.Add("PassThru", PassThru); }

                AddCommonParameters(cmd);

                return cmd;
            }
        }

        public IEnumerable<global::Obrotro.XenApp.Commands.XAServer> ParseResult(IEnumerable<PSObject> results)
        {
            if(results != null)
            {
                foreach(PSObject result in results)
                {
                    global::Obrotro.XenApp.Commands.XAServer resultObj = global::Obrotro.Management.Automation.PSObjectHelper.ConvertTo<global::Obrotro.XenApp.Commands.XAServer>(result);

                    if(resultObj != null)
                    {
                        yield return resultObj;
                    }
                }
            }
        }
    }
}
