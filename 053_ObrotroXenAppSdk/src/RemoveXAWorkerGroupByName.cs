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
        /// Class RemoveXAWorkerGroupByName.
        /// Implements the <see cref="Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase" />
        /// Implements the <see cref="Obrotro.Management.Automation.ICommandGenerator{Obrotro.XenApp.Commands.XAWorkerGroup}" />
        /// </summary>
        /// <seealso cref="Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase" />
        /// <seealso cref="Obrotro.Management.Automation.ICommandGenerator{Obrotro.XenApp.Commands.XAWorkerGroup}" />
        [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
        public class RemoveXAWorkerGroupByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
        {
            #region Constructor(s)
            
            /// <summary>
            /// Initializes a new instance of the <see cref="RemoveXAWorkerGroupByName"/> class.
            /// </summary>
            public RemoveXAWorkerGroupByName
            (string[] WorkerGroupName)
            {
                this.WorkerGroupName = WorkerGroupName;
            }
            #endregion Constructor(s)
            #region Parameter Properties
            
            private string[] _WorkerGroupName;
            
            private bool _WorkerGroupName_set = false;
            
            /// <summary>
            /// Specifies one or more worker group names to remove.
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
            
            private Nullable<bool> _PassThru;
            
            private bool _PassThru_set = false;
            
            /// <summary>
            /// If specified, returns this cmdlet's results to the pipeline. If not specified, this cmdlet does not generate any output.
            /// </summary>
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
            #endregion Parameter Properties
            
            #region Methods
            /// <summary>
            /// The Command that will be executed when this command runs.
            /// </summary>
            public override Command Command
            {
                get 
                {
                    var results = new Command("Remove-XAWorkerGroup");
                    
                    if (this._WorkerGroupName_set)
                    {
                        results.Parameters.Add("WorkerGroupName", WorkerGroupName);
                    }
                    if (this._PassThru_set)
                    {
                        results.Parameters.Add("PassThru", PassThru);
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
