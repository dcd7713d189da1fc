#pragma warning disable 1591

namespace Obrotro.XenApp.Sdk
{
    
    
    /// <summary>
    /// The Get-XASession cmdlet queries for information about sessions on a server or in a farm..
    /// [Gets all sessions in the farm that match the specified criteria.]
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXASessionByFarm : Obrotro.Management.Automation.CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XASession>
    {
        
        private System.Nullable<bool> _Farm;
        private bool _Farm_set;
        
        private System.Nullable<bool> _Full;
        private bool _Full_set;
        
        /// <summary>
        /// Specifies that session information be gathered from all servers in the farm. This parameter is often used in conjunction with the -Full parameter to gather detailed information about sessions in the farm. Gathering detailed information for the entire farm can have an extreme performance impact.
        /// </summary>
        public System.Nullable<bool> Farm
        {
            get
            {
                return _Farm;
            }
            set
            {
                _Farm_set = true;
                _Farm = value;
            }
        }
        
        /// <summary>
        /// If set to $True, specifies that detailed information be returned. If set to $False (the default), detailed information is not returned.
        /// </summary>
        public System.Nullable<bool> Full
        {
            get
            {
                return _Full;
            }
            set
            {
                _Full_set = true;
                _Full = value;
            }
        }
        
        /// <summary>
        /// Returns the command.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                System.Management.Automation.Runspaces.Command command = new System.Management.Automation.Runspaces.Command("Get-XASession");
                if (_Farm_set)
                {
                    command.Parameters.Add("Farm", this.Farm);
                }
                if (_Full_set)
                {
                    command.Parameters.Add("Full", this.Full);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Converts the results of invoking the cmdlet into an XASession object.
        /// </summary>
        /// <param name="results">The <see cref="System.Management.Automation.PSObject"/> results of invoking the cmdlet in PowerShell.</param>
        public System.Collections.Generic.IEnumerable<Obrotro.XenApp.Commands.XASession> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if ((null != results))
            {
                System.Collections.Generic.IEnumerator<System.Management.Automation.PSObject> enumerator = results.GetEnumerator();
                try
                {
                    for (
                    ; enumerator.MoveNext(); 
                    )
                    {
                        System.Management.Automation.PSObject psObject = enumerator.Current;
                        Obrotro.XenApp.Commands.XASession typedObject = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XASession>(psObject);
                        if ((null != typedObject))
                        {
                            yield return typedObject;
                        }
                    }
                }
                finally
                {
                    if ((null != enumerator))
                    {
                        enumerator.Dispose();
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591
