using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.CodeDom.Compiler;
using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Enables a disabled administrator or changes an administrator account name.
    /// </summary>
    /// <remarks>
    /// The Enable-XAAdministrator cmdlet enables a disabled administrator so that the administrator can log on again. 
    /// The cmdlet also lets you efficiently change an administrator account name.
    /// 
    /// The Enable-XAAdministrator cmdlet enables one or more administrators to log on to a Obrotro XenApp farm.
    /// You can enable multiple administrators by specifying their names in a comma-separated list.
    /// 
    /// The administrator name can contain wildcard characters. For example, to enable all administrators without specifying their user names, type Enable-XAAdministrator *
    /// 
    /// You can change the name of an XenApp farm administrator account in one of two ways:
    /// 
    /// 1) Use the ‑AccountName parameter of the Set-XAAdministrator cmdlet.
    /// 
    /// 2) Use the Enable-XAAdministrator cmdlet to move the settings from one account to another.
    /// 
    /// You might change an account name because the name has been changed in the domain, or if you make a mistake when creating the account.
    /// 
    /// To enable an administrator for another farm, either connect to that farm first with the Connect-XAServer cmdlet or use the ‑Controller parameter with the Enable-XAAdministrator cmdlet.
    /// 
    /// To retrieve information about an administrator, type Get-Help Get-XAAdministrator.
    /// </remarks>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class EnableXAAdministratorByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAdministrator>
    {
        /// <param name="AdministratorName">
        /// Specifies the administrator or administrators to enable. Enter a user name that includes the domain, such as ExampleDomain\ExampleUser. Wildcards are supported.
        /// </param>
        public EnableXAAdministratorByName(string[] AdministratorName)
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
                Command command = new Command("Enable-XAAdministrator");
                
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
