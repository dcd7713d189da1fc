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
    /// Generates a command that does a query for XAApplicationReport objects
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]       
    public partial class  GetXAApplicationReportByObject : CommandGeneratorBase, ICommandGenerator<XAApplicationReport>
    {
        private XAApplication[] _InputObject = null;
        private Boolean _InputObject_set = false;
        


   

        
        /// <summary>
        /// Command Generator Constructor
        /// </summary>
        public GetXAApplicationReportByObject(XAApplication[] InputObject) 
        {
            
            this.InputObject = InputObject;

        }
   
               
        public XAApplication[] InputObject 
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
                Command command = new Command("Get-XAApplicationReport"); 
            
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

        public IEnumerable<Obrotro.XenApp.Commands.XAApplicationReport> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObj in results)
                {
                    XAApplicationReport obj = PSObjectHelper.ConvertTo<XAApplicationReport>(psObj);
                    if (obj != null)
                        yield return obj;
                }
            }
        }
    }

}
