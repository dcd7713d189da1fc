using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAWorkerGroupServerByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        #region ICommandGenerator Members
        
        private XAWorkerGroup[] _InputObject;
        private bool _InputObject_set;
        public XAWorkerGroup[] InputObject
        {
            get { return _InputObject; }
            
            set {_InputObject_set = true; _InputObject = value; }
        }
        
        private string[] _ServerNames;
        private bool _ServerNames_set;
        public string[] ServerNames
        {
            get { return _ServerNames; }
            
            set {_ServerNames_set = true; _ServerNames = value; }
        }
        
        private string[] _ServerGroups;
        private bool _ServerGroups_set;
        public string[] ServerGroups
        {
            get { return _ServerGroups; }
            
            set {_ServerGroups_set = true; _ServerGroups = value; }
        }
        
        private string[] _OUs;
        private bool _OUs_set;
        public string[] OUs
        {
            get { return _OUs; }
            
            set {_OUs_set = true; _OUs = value; }
        }
        
        private PSCredential _Credential;
        private bool _Credential_set;
        public PSCredential Credential
        {
            get { return _Credential; }
            
            set {_Credential_set = true; _Credential = value; }
        }
        
        private Nullable<Boolean> _PassThru;
        private bool _PassThru_set;
        public Nullable<Boolean> PassThru
        {
            get { return _PassThru; }
            
            set {_PassThru_set = true; _PassThru = value; }
        }
        
        /// <summary>
        /// Gets the command with parameters initialized.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get 
            {
                var command = new System.Management.Automation.Runspaces.Command("Remove-XAWorkerGroupServer");
                
                if (_InputObject_set) {
                    command.Parameters.Add("InputObject", InputObject);
                }
                
                if (_ServerNames_set) {
                    command.Parameters.Add("ServerNames", ServerNames);
                }
                
                if (_ServerGroups_set) {
                    command.Parameters.Add("ServerGroups", ServerGroups);
                }
                
                if (_OUs_set) {
                    command.Parameters.Add("OUs", OUs);
                }
                
                if (_Credential_set) {
                    command.Parameters.Add("Credential", Credential);
                }
                
                if (_PassThru_set) {
                    command.Parameters.Add("PassThru", PassThru);
                }
                
                this.AddCommonParameters(command);
                return command; 
            }
        }
        
        public IEnumerable<XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
        {
            if (null != results)
            {
                foreach (var result in results)
                {
                    var converted = PSObjectHelper.ConvertTo<XAWorkerGroup>(result);
                    if (null != converted)
                    {
                        yield return converted;
                    }
                }
            }
        }
        
        public RemoveXAWorkerGroupServerByObject(XAWorkerGroup[] InputObject)
        {
            this.InputObject = InputObject;
        }
        
        #endregion
    }
}
