namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using ProductCommands = Obrotro.XenApp.Commands;

    /// <summary>
    /// Implements a CmdLet Command generator that can return a System.Management.Automation.Runspaces.Command that invokes Get-XAZone
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAZone : CommandGeneratorBase, ICommandGenerator<ProductCommands.XAZone>
    {
        /// <summary>
        /// Gets the Command that when invoked runs Get-XAZone
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var result = new System.Management.Automation.Runspaces.Command("Get-XAZone");
                AddCommonParameters(result);
                return result;
            }
        }

        /// <summary>
        /// Parses the results of invoking the Command retrieved via the Command property, transforming the output into the appropriate type.
        /// </summary>
        public IEnumerable<ProductCommands.XAZone> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (System.Management.Automation.PSObject psObject in results)
                {
                    ProductCommands.XAZone result = PSObjectHelper.ConvertTo<ProductCommands.XAZone>(psObject);
                    if (result != null)
                        yield return result;
                }
            }
        }
    }
}
