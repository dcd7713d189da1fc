#pragma warning disable 1591
namespace Obrotro.XenApp.Sdk
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    
    
    /// <summary>
    /// Command generator for PowerShell command Add-XAApplicationServer taking application objects.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAApplicationServerByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private XAApplication[] _InputObject;
        private bool _InputObject_set;
        private string[] _ServerNames;
        private bool _ServerNames_set;
        /// <summary>
        /// AddXAApplicationServerByObject PowerShell command generator constructor with Mandatory parameters
        /// </summary>
        public AddXAApplicationServerByObject(XAApplication[] InputObject, string[] ServerNames)
        {
            this.InputObject = InputObject;
            this.ServerNames = ServerNames;
        }
        public XAApplication[] InputObject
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
        public string[] ServerNames
        {
            get
            {
                return _ServerNames;
            }
            set
            {
                _ServerNames_set = true;
                _ServerNames = value;
            }
        }
        /// <summary>
        /// AddXAApplicationServerByObject PowerShell command constructor
        /// </summary>
        /// \returns PowerShell Command
        public override Command Command
        {
            get
            {
                Command cmd = new Command("Add-XAApplicationServer");
                if (_InputObject_set) 
                {
                    cmd.Parameters.Add("InputObject", InputObject);
                }
                if (_ServerNames_set) 
                {
                    cmd.Parameters.Add("ServerNames", ServerNames);
                }
                AddCommonParameters(cmd);
                return cmd;
            }
        }
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if(null == results)
            {
                yield break;
            }
            foreach (PSObject item in results)
            {
                XAApplication target = PSObjectHelper.ConvertTo<XAApplication>(item);
                if(null == target)
                {
                    continue;
                }
                yield return target;
            }
        }
    }
}
#pragma warning restore 1591
