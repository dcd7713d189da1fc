namespace Obrotro.XenApp.Sdk
{
    using Obrotro.Management.Automation;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAApplicationServerByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAApplication>
    {
        public AddXAApplicationServerByName(string[] BrowserName, string[] ServerNames)
        {
            this.BrowserName = BrowserName;
            this.ServerNames = ServerNames;
        }

        private string[] _BrowserName;
        private bool _BrowserName_set;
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

        private string[] _ServerNames;
        private bool _ServerNames_set;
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

        public override Command Command
        {
            get
            {
                Command cmd = new Command("Add-XAApplicationServer");

                if (_BrowserName_set) { cmd.Parameters.Add("BrowserName", BrowserName); }
                if (_ServerNames_set) { cmd.Parameters.Add("ServerNames", ServerNames); }

                AddCommonParameters(cmd);

                return cmd;
            }
        }

        public IEnumerable<global::Obrotro.XenApp.Commands.XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if(results != null)
            {
                foreach(PSObject result in results)
                {
                    global::Obrotro.XenApp.Commands.XAApplication resultObj = global::Obrotro.Management.Automation.PSObjectHelper.ConvertTo<global::Obrotro.XenApp.Commands.XAApplication>(result);

                    if(resultObj != null)
                    {
                        yield return resultObj;
                    }
                }
            }
        }
    }
}
