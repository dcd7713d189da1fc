namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    
    
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class DisableXAApplicationByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAApplication>
    {
        
        private Obrotro.XenApp.Commands.XAApplication[] _InputObject;
        
        private System.Boolean _InputObject_set;
        
        private System.Boolean? _PassThru;
        
        private System.Boolean _PassThru_set;
        
        /// <summary>
        /// Constructor to create the command with mandatory parameters.
        /// </summary>
        public DisableXAApplicationByObject(Obrotro.XenApp.Commands.XAApplication[] InputObject)
        {
            this.InputObject = InputObject;
 
        }
        
        /// <summary>
        /// Output from 'Get-XAApplication'
        /// </summary>
        public Obrotro.XenApp.Commands.XAApplication[] InputObject
        {
            get { return this._InputObject; }
            set
            {
                this._InputObject_set = true;
                this._InputObject = value;
            }
        }
        
        /// <summary>
        /// Passes the Application to the pipeline. It is not passed by default.
        /// </summary>
        public System.Boolean? PassThru
        {
            get { return this._PassThru; }
            set
            {
                this._PassThru_set = true;
                this._PassThru = value;
            }
        }
        
        /// <summary>
        /// Returns the command with current parameters.
        /// </summary>
        public override Command Command 
        { 
            get 
            {
                Command command = new Command(@"Disable-XAApplication");
                if (this._InputObject_set) command.Parameters.Add("InputObject", this.InputObject);
                if (this._PassThru_set) command.Parameters.Add("PassThru", this.PassThru);
                this.AddCommonParameters(command);
                return command;
            } 
        }
        
        /// <summary>
        /// Returns strongly typed instance corresponding to results from command being generated.
        /// </summary>
        /// <param name="results">Results from running Command property.</param>
        /// <returns>Strongly typed enumeration of the result instances.</returns>
        public IEnumerable<Obrotro.XenApp.Commands.XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
    			foreach (PSObject result in results)
    			{
    				Obrotro.XenApp.Commands.XAApplication resultItem = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAApplication>(result);
    				if (resultItem != null)
    				{
    					yield return resultItem;
    				}
    			}
    		}
    	}
    }
}
