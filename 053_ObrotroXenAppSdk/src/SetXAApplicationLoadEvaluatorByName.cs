using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using Obrotro.XenApp.Commands;
    
    
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAApplicationLoadEvaluatorByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        
        private string[] _BrowserName;
        
        private bool _BrowserName_set;
        
        private string _LoadEvaluatorName;
        
        private bool _LoadEvaluatorName_set;
        
        private System.Nullable<bool> _PassThru;
        
        private bool _PassThru_set;
        
        public SetXAApplicationLoadEvaluatorByName(string[] BrowserName, string LoadEvaluatorName) : 
                base()
        {
            this.BrowserName = BrowserName;
            this.LoadEvaluatorName = LoadEvaluatorName;
        }
        
        public string[] BrowserName
        {
            get
            {
                return this._BrowserName;
            }
            set
            {
                this._BrowserName_set = true;
                this._BrowserName = value;
            }
        }
        
        public string LoadEvaluatorName
        {
            get
            {
                return this._LoadEvaluatorName;
            }
            set
            {
                this._LoadEvaluatorName_set = true;
                this._LoadEvaluatorName = value;
            }
        }
        
        public System.Nullable<bool> PassThru
        {
            get
            {
                return this._PassThru;
            }
            set
            {
                this._PassThru_set = true;
                this._PassThru = value;
            }
        }
        
        public override Command Command
        {
            get
            {
                Command command = new Command("Set-XAApplicationLoadEvaluator");
                if (this._BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", this.BrowserName);
                }
                if (this._LoadEvaluatorName_set)
                {
                    command.Parameters.Add("LoadEvaluatorName", this.LoadEvaluatorName);
                }
                if (this._PassThru_set)
                {
                    command.Parameters.Add("PassThru", this.PassThru);
                }
                this.AddCommonParameters(command);
                return command;
            }
        }
        
        public System.Collections.Generic.IEnumerable<XAApplication> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            XAApplication _current = default(XAApplication);
            if ((results != null))
            {
                foreach (PSObject result in results)
                {
                    _current = PSObjectHelper.ConvertTo<XAApplication>(result);
                    if ((_current != null))
                    {
                        yield return _current;
                    }
                }
            }
        }
    }
}
