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
    /// Command generator for PowerShell command Add-XAApplicationFileType taking application names.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAApplicationFileTypeByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private string[] _BrowserName;
        private bool _BrowserName_set;
        private string[] _FileTypeNames;
        private bool _FileTypeNames_set;
        /// <summary>
        /// Add-XAApplicationFileTypeByName PowerShell command generator constructor with Mandatory parameters
        /// </summary>
        public AddXAApplicationFileTypeByName(string[] BrowserName, string[] FileTypeNames)
        {
            this.BrowserName = BrowserName;
            this.FileTypeNames = FileTypeNames;
        }
        public string[] BrowserName
        {
            get
            {
                return _BrowserName;
            }
            set
            {
                _BrowserName_set = true;
                _BrowserName = value;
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
        /// Add-XAApplicationFileTypeByName PowerShell command constructor
        /// </summary>
        /// \returns PowerShell Command
        public override Command Command
        {
            get
            {
                Command cmd = new Command("Add-XAApplicationFileType");
                if (_BrowserName_set) 
                {
                    cmd.Parameters.Add("BrowserName", BrowserName);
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
