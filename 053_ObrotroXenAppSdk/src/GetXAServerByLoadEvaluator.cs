// This file is machine generated.

namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.XenApp.Commands;
    using Obrotro.Management.Automation;

    /// <summary>
    /// This command generator selects objects of type Obrotro.XenApp.Commands.XAServer by using the command Get-XAServer with parameter set ByLoadEvaluator.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt","1.0.0.0")]
    public class GetXAServerByLoadEvaluator : CommandGeneratorBase, ICommandGenerator<XAServer>
    {
        private string[] _LoadEvaluatorName;
        private bool _LoadEvaluatorName_set;
        private bool? _Full;
        private bool _Full_set;


        /// <summary>
        /// Limits results to servers that are assigned to the specified Load Evaluator(s).
        /// </summary>
        public string[] LoadEvaluatorName
        {
            get { return _LoadEvaluatorName; }
            set { _LoadEvaluatorName_set = true; _LoadEvaluatorName = value; }
        }

        /// <summary>
        /// Returns a more complete set of information. Returned information is subject to change at any time.
        /// </summary>
        public bool? Full
        {
            get { return _Full; }
            set { _Full_set = true; _Full = value; }
        }

        /// <summary>
        /// Gets the run space command prepared by this command generator.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                System.Management.Automation.Runspaces.Command command = new System.Management.Automation.Runspaces.Command("Get-XAServer");

                if (_LoadEvaluatorName_set)
                {
                    command.Parameters.Add("LoadEvaluatorName", LoadEvaluatorName);
                }
                if (_Full_set)
                {
                    command.Parameters.Add("Full", Full);
                }
                AddCommonParameters(command);


                return command;
            }
        }

        /// <summary>
        /// Converts the results of the command into a strongly typed object, or objects.
        /// </summary>
        /// <param name="results">The results of the command, as a sequence set of <see cref="System.Management.Automation.PSObject"/>.</param>
        /// <returns>An IEnumerable of the appropriate type, containing the command results.</returns>
        public IEnumerable<XAServer> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObject in results)
                {
                    XAServer converted = psObject.ConvertTo<XAServer>();
                    if (converted != null)
                    {
                        yield return converted;
                    }
                }
            }
        }
    }
}
