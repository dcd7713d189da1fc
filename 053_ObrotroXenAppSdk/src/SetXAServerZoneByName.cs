namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using ProductCommands = Obrotro.XenApp.Commands;

    /// <summary>
    /// Implements a CmdLet Command generator that can return a System.Management.Automation.Runspaces.Command that invokes Set-XAServerZone
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAServerZoneByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<ProductCommands.XAServer>
    {
        /// <summary>
        /// Initializes a SetXAServerZoneByName generator with mandatory parameters
        /// </summary>
        public SetXAServerZoneByName(System.String[] ServerName)
        {
            this.ServerName = ServerName;
        }

        private System.String[] _ServerName;
        private bool _ServerName_set;

        /// <summary>
        /// Specifies the name of a XenApp server. You can use the wildcard character (*) to specify multiple names.
        ///
        /// </summary>
        public System.String[] ServerName 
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

        private System.String _ZoneName;
        private bool _ZoneName_set;

        /// <summary>
        /// Specifies the name for the change.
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

        private ProductCommands.ZoneElectionPreference _ElectionPreference;
        private bool _ElectionPreference_set;

        /// <summary>
        /// Used with the ZoneName parameter to indicate to dash that this server is preferred in the new zone when an election happens.
        ///
        /// </summary>
        public ProductCommands.ZoneElectionPreference ElectionPreference 
        { 
            get
            {
                return _ElectionPreference;
            }
            set
            {
                _ElectionPreference_set = true;
                _ElectionPreference = value;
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
        /// Gets the Command that when invoked runs Set-XAServerZone
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var result = new System.Management.Automation.Runspaces.Command("Set-XAServerZone");
                if (_ServerName_set)
                {
                    result.Parameters.Add("ServerName", ServerName);
                }
                if (_ZoneName_set)
                {
                    result.Parameters.Add("ZoneName", ZoneName);
                }
                if (_ElectionPreference_set)
                {
                    result.Parameters.Add("ElectionPreference", ElectionPreference.ToString());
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
        public IEnumerable<ProductCommands.XAServer> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (System.Management.Automation.PSObject psObject in results)
                {
                    ProductCommands.XAServer result = PSObjectHelper.ConvertTo<ProductCommands.XAServer>(psObject);
                    if (result != null)
                        yield return result;
                }
            }
        }
    }
}
