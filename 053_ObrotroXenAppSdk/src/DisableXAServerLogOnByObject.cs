#pragma warning disable 1591

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Provides Parameters For The Disable-XAServerLogOn Commands
    /// </summary> 
    [System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class DisableXAServerLogOnByObject : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase
        , Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAServer>
    {
        public DisableXAServerLogOnByObject(Obrotro.XenApp.Commands.XAServer[] InputObject)
        {
            this.InputObject = InputObject;
        }
        public Obrotro.XenApp.Commands.XAServer[] InputObject
        {
            get { return _InputObject; }
            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
        }
        private Obrotro.XenApp.Commands.XAServer[] _InputObject;

        private bool _InputObject_set;
        /// <summary>
        /// If sent to the console, the call to disable new logons is printed. If this parameter is omitted, the call is made silently.
        /// </summary> 
        public System.Nullable<bool> PassThru
        {
            get { return _PassThru; }
            set
            {
                _PassThru_set = true;
                _PassThru = value;
            }
        }
        private System.Nullable<bool> _PassThru;

        private bool _PassThru_set;
        /// <summary>
        /// Cmdlet Command
        /// </summary> 
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                System.Management.Automation.Runspaces.Command command = new System.Management.Automation.Runspaces.Command("Disable-XAServerLogOn");
                if (_InputObject_set) command.Parameters.Add("InputObject", InputObject);
                if (_PassThru_set) command.Parameters.Add("PassThru", PassThru);
                AddCommonParameters(command);
                return command;
            }
        }

        public System.Collections.Generic.IEnumerable<Obrotro.XenApp.Commands.XAServer> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObject in results)
                {
                    var convertedItem = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAServer>(psObject);
                    if (convertedItem != null)
                    {
                        yield return convertedItem;
                    }
                }
            }
        }

    }

}
#pragma warning restore 1591
