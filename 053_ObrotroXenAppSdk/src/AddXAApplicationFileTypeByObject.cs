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
    /// Command generator for PowerShell command Add-XAApplicationFileType taking application objects.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAApplicationFileTypeByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private XAApplication[] _InputObject;
        private bool _InputObject_set;
        private string[] _FileTypeNames;
        private bool _FileTypeNames_set;
        /// <summary>
        /// AddXAApplicationFileTypeByObject PowerShell command generator constructor with Mandatory parameters
        /// </summary>
        public AddXAApplicationFileTypeByObject(XAApplication[] InputObject, string[] FileTypeNames)
        {
            this.InputObject = InputObject;
            this.FileTypeNames = FileTypeNames;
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
        public string[] FileTypeNames
        {
            get
            {
                return _FileTypeNames;
            }
            set
            {
                _FileTypeNames_set = true;
                _FileTypeNames = value;
            }
        }
        /// <summary>
        /// AddXAApplicationFileTypeByObject PowerShell command constructor
        /// </summary>
        /// \returns PowerShell Command
        public override Command Command
        {
            get
            {
                Command cmd = new Command("Add-XAApplicationFileType");
                if (_InputObject_set) 
                {
                    cmd.Parameters.Add("InputObject", InputObject);
                }
                if (_FileTypeNames_set) 
                {
                    cmd.Parameters.Add("FileTypeNames", FileTypeNames);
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
