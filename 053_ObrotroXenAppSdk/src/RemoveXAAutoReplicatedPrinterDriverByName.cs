using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.CodeDom.Compiler;
using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Removes an auto-replicated printer driver from a Obrotro XenApp® server.
    /// </summary>
    /// <remarks>
    /// The Remove-XAAutoReplicatedPrinterDriver cmdlet removes an auto-replicated printer driver from a XenApp server. 
    /// 
    /// You run the command locally on a XenApp worker.
    /// 
    /// You can specify multiple driver names in a comma-separated list.
    /// 
    /// You cannot remove built-in Windows drivers or printer driver packages.
    /// </remarks>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAAutoReplicatedPrinterDriverByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver>
    {
        /// <param name="DriverName">
        /// Specifies the printer driver or drivers to remove.
        /// </param>
        /// <param name="ServerName">
        /// Specifies the server on which to remove a printer driver.
        /// </param>
        public RemoveXAAutoReplicatedPrinterDriverByName(string[] DriverName, string ServerName)
        {
            this.DriverName = DriverName;
            this.ServerName = ServerName;
        }
        
        private string[] _DriverName;
        private bool _DriverName_set;
        
        public string[] DriverName
        {
            get
            {
                return _DriverName;
            }
            set
            {
                _DriverName_set = true;
                _DriverName = value;
            }
        }
        
        private string _ServerName;
        private bool _ServerName_set;
        
        public string ServerName
        {
            get
            {
                return _ServerName;
            }
            set
            {
                _ServerName_set = true;
                _ServerName = value;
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
                Command command = new Command("Remove-XAAutoReplicatedPrinterDriver");
                
                if (_DriverName_set)
                {
                    command.Parameters.Add("DriverName", DriverName);                    
                }
                
                if (_ServerName_set)
                {
                    command.Parameters.Add("ServerName", ServerName);                    
                }
                
                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);                    
                }
                
                AddCommonParameters(command);
                
                return command;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var result in results)
                {                
                    Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver tmp = result.ConvertTo<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver>();
                    
                    if (tmp != null)
                    {
                        yield return tmp;
                    }
                }
            }
        }
    }
}
