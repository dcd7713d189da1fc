namespace Obrotro.XenApp.Sdk
{
    using System.Linq;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    /// <summary>
    /// Class GetXAWorkerGroupByApplicationName.
    /// Implements the <see cref="Obrotro.Management.Automation.CommandGeneratorBase" />
    /// Implements the <see cref="Obrotro.Management.Automation.ICommandGenerator{Obrotro.XenApp.Commands.XAWorkerGroup}" />
    /// </summary>
    /// <seealso cref="Obrotro.Management.Automation.CommandGeneratorBase" />
    /// <seealso cref="Obrotro.Management.Automation.ICommandGenerator{Obrotro.XenApp.Commands.XAWorkerGroup}" />
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAWorkerGroupByApplicationName : CommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        private string[] _BrowserName;

        private bool _BrowserName_set = false;

        /// <summary>
        /// Specifies one or more application browser names whose worker groups are retrieved.
        /// </summary>
        public string[] BrowserName
        {
            get
            {
                return _BrowserName;
            }
            set
            {
                _BrowserName_set = true;
                _BrowserName = value;
            }
        }

        /// <summary>
        /// The Command that will be executed when this command runs.
        /// </summary>
        public override Command Command
        {
            get
            {
                var results = new Command("Get-XAWorkerGroup");
                if (this._BrowserName_set)
                {
                    results.Parameters.Add("BrowserName", BrowserName);
                }
                AddCommonParameters(results);
                return results;
            }
        }

        /// <summary>
        /// Parses the output from the command and returns the strongly typed objects corresponding to this command.
        /// </summary>
        /// <param name="results">The output from this command execution.</param>
        /// <returns>A enumeration of the returned <see cref="Obrotro.XenApp.Commands.XAWorkerGroup"/> objects.</returns>
        public IEnumerable<XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
        {
            foreach (var psObj in results ?? Enumerable.Empty<PSObject>())
            {
                var curObj = psObj.ConvertTo<XAWorkerGroup>();
                if (curObj != null) yield return curObj;
            }
            yield break;
        }
    }
}
