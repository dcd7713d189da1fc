using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.CodeDom.Compiler;
using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Disables an administrator, restricting his logon privileges.
    /// </summary>
    /// <remarks>
    /// The Disable-XAAdministrator cmdlet restricts the logon privileges of an administrator to a Obrotro XenApp® farm. 
    /// 
    /// The Disable-XAAdministrator cmdlet does not remove the administrator. 
    /// 
    /// To disable an administrator for another farm, either connect to that farm first with the Connect-XAServer cmdlet or use the ‑Controller parameter with the Disable-XAAdministrator cmdlet.
    /// 
    /// To retrieve information about an administrator, type Get-Help Get-XAAdministrator.
    /// </remarks>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class DisableXAAdministratorByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAdministrator>
    {
        /// <param name="AdministratorName">
        /// Specifies the administrator or administrators to disable. Enter a user name that includes the domain, such as ExampleDomain\ExampleUser. Wildcards are supported.
        /// </param>
        public DisableXAAdministratorByName(string[] AdministratorName)
        {
            this.AdministratorName = AdministratorName;
        }
        
        private string[] _AdministratorName;
        private bool _AdministratorName_set;
        
        public string[] AdministratorName
        {
            get
            {
                return _AdministratorName;
            }
            set
            {
                _AdministratorName_set = true;
                _AdministratorName = value;
            }
        }
        
        private bool? _PassThru;
        private bool _PassThru_set;
        
        /// <summary>
        /// Returns an object representing the item with which you are working. By default, this cmdlet does not generate any output.
        /// </summary>
        public bool? PassThru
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
        
        public override Command Command
        {
            get
            {
                Command command = new Command("Disable-XAAdministrator");
                
                if (_AdministratorName_set)
                {
                    command.Parameters.Add("AdministratorName", AdministratorName);                    
                }
                
                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);                    
                }
                
                AddCommonParameters(command);
                
                return command;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XAAdministrator> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var result in results)
                {                
                    Obrotro.XenApp.Commands.XAAdministrator tmp = result.ConvertTo<Obrotro.XenApp.Commands.XAAdministrator>();
                    
                    if (tmp != null)
                    {
                        yield return tmp;
                    }
                }
            }
        }
    }
}
