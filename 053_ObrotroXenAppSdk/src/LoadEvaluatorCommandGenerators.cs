namespace Obrotro.XenApp.Sdk {
    using Obrotro.Management.Automation;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAConfigurationLog : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAConfigurationLog> {
        public override Command Command {
            get {
                Command c = new Command("Get-XAConfigurationLog");
                base.AddCommonParameters(c);
                return c;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XAConfigurationLog> ParseResult(IEnumerable<PSObject> results) {
            if ((results != null)) {
                foreach (PSObject psObject in results) {
                    Obrotro.XenApp.Commands.XAConfigurationLog v = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAConfigurationLog>(psObject);
                    if ((v != null)) {
                        yield return v;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXALoadEvaluatorByName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator> {
        private string[] _LoadEvaluatorName;
        
        private bool _LoadEvaluatorName_set = false;
        
        public string[] LoadEvaluatorName {
            get {
                return _LoadEvaluatorName;
            }
            set {
                _LoadEvaluatorName_set = true;
                _LoadEvaluatorName = value;
            }
        }
        
        public override Command Command {
            get {
                Command c = new Command("Get-XALoadEvaluator");
                if (this._LoadEvaluatorName_set) {
                    c.Parameters.Add("LoadEvaluatorName", LoadEvaluatorName);
                }
                base.AddCommonParameters(c);
                return c;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(IEnumerable<PSObject> results) {
            if ((results != null)) {
                foreach (PSObject psObject in results) {
                    Obrotro.XenApp.Commands.XALoadEvaluator v = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(psObject);
                    if ((v != null)) {
                        yield return v;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXALoadEvaluatorByServerName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator> {
        private string[] _ServerName;
        
        private bool _ServerName_set = false;
        
        public GetXALoadEvaluatorByServerName(System.String[] ServerName) {
            this.ServerName = ServerName;
        }

        public string[] ServerName {
            get {
                return _ServerName;
            }
            set {
                _ServerName_set = true;
                _ServerName = value;
            }
        }
        
        public override Command Command {
            get {
                Command c = new Command("Get-XALoadEvaluator");
                if (this._ServerName_set) {
                    c.Parameters.Add("ServerName", ServerName);
                }
                base.AddCommonParameters(c);
                return c;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(IEnumerable<PSObject> results) {
            if ((results != null)) {
                foreach (PSObject psObject in results) {
                    Obrotro.XenApp.Commands.XALoadEvaluator v = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(psObject);
                    if ((v != null)) {
                        yield return v;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXALoadEvaluatorByApplicationName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator> {
        private string _BrowserName;
        
        private bool _BrowserName_set = false;
        
        public GetXALoadEvaluatorByApplicationName(System.String BrowserName) {
            this.BrowserName = BrowserName;
        }


        public string BrowserName {
            get {
                return _BrowserName;
            }
            set {
                _BrowserName_set = true;
                _BrowserName = value;
            }
        }
        
        public override Command Command {
            get {
                Command c = new Command("Get-XALoadEvaluator");
                if (this._BrowserName_set) {
                    c.Parameters.Add("BrowserName", BrowserName);
                }
                base.AddCommonParameters(c);
                return c;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(IEnumerable<PSObject> results) {
            if ((results != null)) {
                foreach (PSObject psObject in results) {
                    Obrotro.XenApp.Commands.XALoadEvaluator v = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(psObject);
                    if ((v != null)) {
                        yield return v;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXALoadEvaluatorByObject : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator> {
        private Obrotro.XenApp.Commands.XALoadEvaluator[] _InputObject;
        
        private bool _InputObject_set = false;
        
        public GetXALoadEvaluatorByObject(Obrotro.XenApp.Commands.XALoadEvaluator[] InputObject) {
            this.InputObject = InputObject;
        }

        public Obrotro.XenApp.Commands.XALoadEvaluator[] InputObject {
            get {
                return _InputObject;
            }
            set {
                _InputObject_set = true;
                _InputObject = value;
            }
        }
        
        public override Command Command {
            get {
                Command c = new Command("Get-XALoadEvaluator");
                if (this._InputObject_set) {
                    c.Parameters.Add("InputObject", InputObject);
                }
                base.AddCommonParameters(c);
                return c;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(IEnumerable<PSObject> results) {
            if ((results != null)) {
                foreach (PSObject psObject in results) {
                    Obrotro.XenApp.Commands.XALoadEvaluator v = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(psObject);
                    if ((v != null)) {
                        yield return v;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAPrinterDriverByName : CommandGeneratorBase, ICommandGenerator<string> {
        private string[] _DriverName;
        
        private bool _DriverName_set = false;
        
        public string[] DriverName {
            get {
                return _DriverName;
            }
            set {
                _DriverName_set = true;
                _DriverName = value;
            }
        }
        
        public override Command Command {
            get {
                Command c = new Command("Get-XAPrinterDriver");
                if (this._DriverName_set) {
                    c.Parameters.Add("DriverName", DriverName);
                }
                base.AddCommonParameters(c);
                return c;
            }
        }
        
        public IEnumerable<string> ParseResult(IEnumerable<PSObject> results) {
            if ((results != null)) {
                foreach (PSObject psObject in results) {
                    string v = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<string>(psObject);
                    if ((v != null)) {
                        yield return v;
                    }
                }
            }
        }
    }
}
