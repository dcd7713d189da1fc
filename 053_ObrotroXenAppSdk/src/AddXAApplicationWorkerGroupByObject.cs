using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;

using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Adds a Obrotro XenApp application to a worker group.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAApplicationWorkerGroupByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAApplication>
    {
        public AddXAApplicationWorkerGroupByObject(Obrotro.XenApp.Commands.XAApplication[] InputObject, string[] WorkerGroupNames)
        {
            this.InputObject = InputObject;
            this.WorkerGroupNames = WorkerGroupNames;
        }

        private Obrotro.XenApp.Commands.XAApplication[] _InputObject;
        private bool _InputObject_set;

        /// <summary>
        /// Specifies the application that you want to add to the worker group.
        /// </summary>
        public Obrotro.XenApp.Commands.XAApplication[] InputObject { get { return _InputObject; } set { _InputObject_set = true; _InputObject = value; } }

        private string[] _WorkerGroupNames;
        private bool _WorkerGroupNames_set;

        /// <summary>
        /// Specifies one or more worker groups that include the server. If you specify more than one worker group, use commas to separate the names.
        /// </summary>
        public string[] WorkerGroupNames { get { return _WorkerGroupNames; } set { _WorkerGroupNames_set = true; _WorkerGroupNames = value; } }
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var c = new System.Management.Automation.Runspaces.Command("Add-XAApplicationWorkerGroup");
                if (_InputObject_set)
                {
                    c.Parameters.Add("InputObject", InputObject);
                }
                if (_WorkerGroupNames_set)
                {
                    c.Parameters.Add("WorkerGroupNames", WorkerGroupNames);
                }
                AddCommonParameters(c);
                return c;
            }
        }

        /// <summary>
        /// Parses the output from the cmdlet.
        /// </summary>
        public new IEnumerable<Obrotro.XenApp.Commands.XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if(results!=null){
                foreach(var result in results){
                    var t = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAApplication>(result);
                    if(t!=null){
                        yield return t;
                    }
                }
            }
        }
    }
}
