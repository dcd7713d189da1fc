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
    public class AddXAApplicationWorkerGroupByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAApplication>
    {
        public AddXAApplicationWorkerGroupByName(string[] BrowserName, string[] WorkerGroupNames)
        {
            this.BrowserName = BrowserName;
            this.WorkerGroupNames = WorkerGroupNames;
        }

        private string[] _BrowserName;
        private bool _BrowserName_set;

        /// <summary>
        /// Specifies the name of the application as it would appear in a Web browser. This is the name that appears in the zone preference lists and in authentication traffic. If you specify more than one browser name, use commas to separate the names.
        /// </summary>
        public string[] BrowserName { get { return _BrowserName; } set { _BrowserName_set = true; _BrowserName = value; } }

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
                if (_BrowserName_set)
                {
                    c.Parameters.Add("BrowserName", BrowserName);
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
