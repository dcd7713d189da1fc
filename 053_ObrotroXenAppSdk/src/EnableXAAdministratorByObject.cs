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
    public class EnableXAAdministratorByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAdministrator>
    {
        /// <param name="InputObject">
        /// Specifies an administrator object. To obtain an administrator object, use the Get-XAAdministrator cmdlet.
        /// </param>
        public EnableXAAdministratorByObject(Obrotro.XenApp.Commands.XAAdministrator[] InputObject)
        {
            this.InputObject = InputObject;
        }
        
        private Obrotro.XenApp.Commands.XAAdministrator[] _InputObject;
        private bool _InputObject_set;
        
        public Obrotro.XenApp.Commands.XAAdministrator[] InputObject
        {
            get
            {
                return _InputObject;
            }
            set
            {
                _InputObject_set = true;
                _InputObject = value;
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
                
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);                    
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
