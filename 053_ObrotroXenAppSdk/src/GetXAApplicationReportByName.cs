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
    public partial class  GetXAApplicationReportByName : CommandGeneratorBase, ICommandGenerator<XAApplicationReport>
    {
        private String[] _BrowserName = null;
        private Boolean _BrowserName_set = false;
        


   

        
        /// <summary>
        /// Command Generator Constructor
        /// </summary>
        public GetXAApplicationReportByName(String[] BrowserName) 
        {
            
            this.BrowserName = BrowserName;

        }
   
               
        public String[] BrowserName 
        {
            get
            {
                return this._BrowserName;
            }
            set
            {
                _BrowserName_set = true;
                this._BrowserName = value;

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
            
                if (_BrowserName_set)
                {
            
                    command.Parameters.Add("BrowserName", BrowserName); 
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
