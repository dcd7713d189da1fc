#pragma warning disable 1591

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Provides Parameters For The Get-XAFarm Commands
    /// </summary> 
    [System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAFarm : Obrotro.Management.Automation.CommandGeneratorBase
        , Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAFarm>
    {
        /// <summary>
        /// Cmdlet Command Property
        /// </summary> 
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                System.Management.Automation.Runspaces.Command command = new System.Management.Automation.Runspaces.Command("Get-XAFarm");
                AddCommonParameters(command);
                return command;
            }
        }

        public System.Collections.Generic.IEnumerable<Obrotro.XenApp.Commands.XAFarm> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObject in results)
                {
                    var convertedItem = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAFarm>(psObject);
                    if (convertedItem != null)
                    {
                        yield return convertedItem;
                    }
                }
            }
        }

    }

}
#pragma warning restore 1591
