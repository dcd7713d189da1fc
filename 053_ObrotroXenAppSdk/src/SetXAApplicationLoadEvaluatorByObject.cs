namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    
    
    /// <summary>
    /// Class for running the command 'Set-XAApplicationLoadEvaluator':
    /// Associates the specified load evaluator with one or more applications.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAApplicationLoadEvaluatorByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private XAApplication[] _InputObject;
        private bool _InputObject_set;
        
        private string _LoadEvaluatorName;
        private bool _LoadEvaluatorName_set;
        
        private Nullable<bool> _PassThru;
        private bool _PassThru_set;
        
        /// <summary>
        /// Class Constructor
        /// </summary>
        public SetXAApplicationLoadEvaluatorByObject(XAApplication[] @InputObject, string @LoadEvaluatorName)
        {
            this.InputObject = @InputObject;
            this.LoadEvaluatorName = @LoadEvaluatorName;
        }
        
        /// <summary>
        /// Gets or sets the InputObject.
        /// An array of XAApplication objects. 
        /// 
        /// </summary>
        public XAApplication[] InputObject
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
        
        /// <summary>
        /// Gets or sets the LoadEvaluatorName.
        /// The name of the load evaluator to assign. 
        /// 
        /// </summary>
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
        
        /// <summary>
        /// Gets or sets the PassThru.
        /// When specified, runs the cmdlet in pipeline mode, passing the application data to the next cmdlet in the pipeline. This allows piping to other commands. For information about calls that use pipelining, see the Examples.
        /// </summary>
        public Nullable<bool> PassThru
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
        
        /// <summary>
        /// Gets the Powershell command instance.
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Set-XAApplicationLoadEvaluator");
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", this.InputObject);
                }
                if (_LoadEvaluatorName_set)
                {
                    command.Parameters.Add("LoadEvaluatorName", this.LoadEvaluatorName);
                }
                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", this.PassThru);
                }
                this.AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Method which will parse/convert the result from PowerShell command into .NET types
        /// </summary>
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAApplication converted = PSObjectHelper.ConvertTo<XAApplication>(result);
                    if (converted != null)
                    {
                        yield return converted;
                    }
                }
            }
        }
    }
}
