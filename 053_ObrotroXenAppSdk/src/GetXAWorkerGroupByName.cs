namespace Obrotro.XenApp.Sdk
{ 
        using System; 
        using System.Linq;
        using System.CodeDom.Compiler;
        using System.Collections.Generic;
        using System.Management.Automation;
        using System.Management.Automation.Runspaces;
        using Obrotro.Management.Automation;
        using Obrotro.XenApp.Commands;
        
        
        /// <summary>
        /// Class GetXAWorkerGroupByName.
        /// Implements the <see cref="Obrotro.Management.Automation.CommandGeneratorBase" />
        /// Implements the <see cref="Obrotro.Management.Automation.ICommandGenerator{Obrotro.XenApp.Commands.XAWorkerGroup}" />
        /// </summary>
        /// <seealso cref="Obrotro.Management.Automation.CommandGeneratorBase" />
        /// <seealso cref="Obrotro.Management.Automation.ICommandGenerator{Obrotro.XenApp.Commands.XAWorkerGroup}" />
        [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
        public class GetXAWorkerGroupByName : CommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
        {
            #region Parameter Properties
            
            private string[] _WorkerGroupName;
            
            private bool _WorkerGroupName_set = false;
            
            /// <summary>
            /// Specifies one or more worker group names whose view you wish to retrieve. Wildcards are supported. If omitted, information about all worker groups is returned.
            /// </summary>
            public string[] WorkerGroupName
            {
                get 
                {
                    return _WorkerGroupName;
                }
                set
                {
                    _WorkerGroupName_set = true;
                    _WorkerGroupName = value;
                }
            }
            #endregion Parameter Properties
            
            #region Methods
            /// <summary>
            /// The Command that will be executed when this command runs.
            /// </summary>
            public override Command Command
            {
                get 
                {
                    var results = new Command("Get-XAWorkerGroup");
                    
                    if (this._WorkerGroupName_set)
                    {
                        results.Parameters.Add("WorkerGroupName", WorkerGroupName);
                    }
                    
                    AddCommonParameters(results);
                    return results;
                }
            }
            #endregion Methods
            #region Output Type Handling
            
            /// <summary>
            /// Parses the output from the command and returns the strongly typed objects corresponding to this command.
            /// </summary>
            /// <param name="results">The output from this command execution.</param>
            /// <returns>A enumeration of the returned <see cref="Obrotro.XenApp.Commands.XAWorkerGroup"/> objects.</returns>
            public IEnumerable<XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
            {
                {
                    foreach (var psObj in results ?? Enumerable.Empty<PSObject>())
                    {
                        var curObj = psObj.ConvertTo<XAWorkerGroup>();
                        if (curObj != null) yield return curObj;
                    }
                    yield break;
                }
            }
            #endregion Output Type Handling
        }
}
