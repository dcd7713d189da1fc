using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;
using System.CodeDom.Compiler;

// ReSharper disable RedundantToStringCall
// ReSharper disable SuggestUseVarKeywordEvident
// ReSharper disable RedundantNameQualifier
namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Generates a command that does a query for XAWorkerGroup objects
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]       
    public partial class  GetXAWorkerGroupByObject : CommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        private XAWorkerGroup[] _InputObject = null;
        private Boolean _InputObject_set = false;
        


   

        
        /// <summary>
        /// Command Generator Constructor
        /// </summary>
        public GetXAWorkerGroupByObject(XAWorkerGroup[] InputObject) 
        {
            
            this.InputObject = InputObject;

        }
   
               
        public XAWorkerGroup[] InputObject 
        {
            get
            {
                return this._InputObject;
            }
            set
            {
                _InputObject_set = true;
                this._InputObject = value;

            }
        }        
            

        
        /// <summary>
        /// Gets a command object that will execute the configured query.
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Get-XAWorkerGroup"); 
            
                if (_InputObject_set)
                {
            
                    command.Parameters.Add("InputObject", InputObject); 
                } 
                  
                base.AddCommonParameters(command);
                return command;
                
            }

        }
        
        /// <summary>
        /// Translates raw results returned from powershell into objects that are easier to deal with. 
        /// </summary>
        /// <param name="results">The results from executing the command retrieved from the Command property.</param>
        /// <returns>An enumeration of returned objects. </returns>

        public IEnumerable<Obrotro.XenApp.Commands.XAWorkerGroup> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObj in results)
                {
                    XAWorkerGroup obj = PSObjectHelper.ConvertTo<XAWorkerGroup>(psObj);
                    if (obj != null)
                        yield return obj;
                }
            }
        }
    }

}
