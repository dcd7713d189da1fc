namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;

    /// <summary>
    /// Implements a CmdLet Command generator that can return a System.Management.Automation.Runspaces.Command that invokes Rename-XAZone
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RenameXAZoneByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<System.String>
    {
        /// <summary>
        /// Initializes a RenameXAZoneByName generator with mandatory parameters
        /// </summary>
        public RenameXAZoneByName(System.String ZoneName, System.String NewName)
        {
            this.ZoneName = ZoneName;
            this.NewName = NewName;
        }

        private System.String _ZoneName;
        private bool _ZoneName_set;

        /// <summary>
        /// Specifies the name of the zone.
        ///
        /// </summary>
        public System.String ZoneName 
        { 
            get
            {
                return _ZoneName;
            }
            set
            {
                _ZoneName_set = true;
                _ZoneName = value;
            }
        }

        private System.String _NewName;
        private bool _NewName_set;

        /// <summary>
        /// Specifies the new name for the zone.
        ///
        /// </summary>
        public System.String NewName 
        { 
            get
            {
                return _NewName;
            }
            set
            {
                _NewName_set = true;
                _NewName = value;
            }
        }

        private System.Nullable<bool> _PassThru;
        private bool _PassThru_set;

        /// <summary>
        /// Determines which objects, if any, to return.
        ///
        /// </summary>
        public System.Nullable<bool> PassThru 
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

        /// <summary>
        /// Gets the Command that when invoked runs Rename-XAZone
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var result = new System.Management.Automation.Runspaces.Command("Rename-XAZone");
                if (_ZoneName_set)
                {
                    result.Parameters.Add("ZoneName", ZoneName);
                }
                if (_NewName_set)
                {
                    result.Parameters.Add("NewName", NewName);
                }
                if (_PassThru_set)
                {
                    result.Parameters.Add("PassThru", PassThru);
                }
                AddCommonParameters(result);
                return result;
            }
        }

        /// <summary>
        /// Parses the results of invoking the Command retrieved via the Command property, transforming the output into the appropriate type.
        /// </summary>
        public IEnumerable<System.String> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (System.Management.Automation.PSObject psObject in results)
                {
                    System.String result = PSObjectHelper.ConvertTo<System.String>(psObject);
                    if (result != null)
                        yield return result;
                }
            }
        }
    }
}
