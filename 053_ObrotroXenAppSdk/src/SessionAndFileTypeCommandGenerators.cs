namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationByLoadEvaluator : CommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        string[] _LoadEvaluatorName;
        bool _LoadEvaluatorName_set;
        public string[] LoadEvaluatorName
        {
            get { return _LoadEvaluatorName; }
            set
            {
                _LoadEvaluatorName_set = true;
                _LoadEvaluatorName = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Get-XAApplication");
                if (_LoadEvaluatorName_set) c.Parameters.Add("LoadEvaluatorName", LoadEvaluatorName);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null) yield break;
            foreach (var result in results)
            {
                var item = PSObjectHelper.ConvertTo<XAApplication>(result);
                if (item != null) yield return item;
            }
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationByObject : CommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        public GetXAApplicationByObject(XAApplication[] InputObject)
        {
            this.InputObject = InputObject;
        }
        XAApplication[] _InputObject;
        bool _InputObject_set;
        public XAApplication[] InputObject
        {
            get { return _InputObject; }
            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Get-XAApplication");
                if (_InputObject_set) c.Parameters.Add("InputObject", InputObject);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null) yield break;
            foreach (var result in results)
            {
                var item = PSObjectHelper.ConvertTo<XAApplication>(result);
                if (item != null) yield return item;
            }
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class StartXAPrinterDriverReplicationByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<String>
    {
        public StartXAPrinterDriverReplicationByName(String[] DriverName, String[] TargetServerName)
        {
            this.DriverName = DriverName;
            this.TargetServerName = TargetServerName;
        }
        String[] _DriverName;
        bool _DriverName_set;
        String _SourceServerName;
        bool _SourceServerName_set;
        String[] _TargetServerName;
        bool _TargetServerName_set;
        bool? _Overwrite;
        bool _Overwrite_set;
        bool? _PassThru;
        bool _PassThru_set;
        public String[] DriverName
        {
            get { return _DriverName; }
            set
            {
                _DriverName_set = true;
                _DriverName = value;
            }
        }
        public String SourceServerName
        {
            get { return _SourceServerName; }
            set
            {
                _SourceServerName_set = true;
                _SourceServerName = value;
            }
        }
        public String[] TargetServerName
        {
            get { return _TargetServerName; }
            set
            {
                _TargetServerName_set = true;
                _TargetServerName = value;
            }
        }
        public bool? Overwrite
        {
            get { return _Overwrite; }
            set
            {
                _Overwrite_set = true;
                _Overwrite = value;
            }
        }
        public bool? PassThru
        {
            get { return _PassThru; }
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
                var c = new Command("Start-XAPrinterDriverReplication");
                if (_DriverName_set) c.Parameters.Add("DriverName", DriverName);
                if (_SourceServerName_set) c.Parameters.Add("SourceServerName", SourceServerName);
                if (_TargetServerName_set) c.Parameters.Add("TargetServerName", TargetServerName);
                if (_Overwrite_set) c.Parameters.Add("Overwrite", Overwrite);
                if (_PassThru_set) c.Parameters.Add("PassThru", PassThru);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<String> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null) yield break;
            foreach (var result in results)
            {
                var item = PSObjectHelper.ConvertTo<String>(result);
                if (item != null) yield return item;
            }
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class StopXASessionByServerName : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        public StopXASessionByServerName(int[] SessionId)
        {
            this.SessionId = SessionId;
        }
        String _ServerName;
        bool _ServerName_set;
        int[] _SessionId;
        bool _SessionId_set;
        public String ServerName
        {
            get { return _ServerName; }
            set
            {
                _ServerName_set = true;
                _ServerName = value;
            }
        }
        public int[] SessionId
        {
            get { return _SessionId; }
            set
            {
                _SessionId_set = true;
                _SessionId = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Stop-XASession");
                if (_ServerName_set) c.Parameters.Add("ServerName", ServerName);
                if (_SessionId_set) c.Parameters.Add("SessionId", SessionId);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class StopXASessionByApplicationName : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        String _BrowserName;
        bool _BrowserName_set;
        public String BrowserName
        {
            get { return _BrowserName; }
            set
            {
                _BrowserName_set = true;
                _BrowserName = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Stop-XASession");
                if (_BrowserName_set) c.Parameters.Add("BrowserName", BrowserName);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class StopXASessionByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        XASession[] _InputObject;
        bool _InputObject_set;
        public XASession[] InputObject
        {
            get { return _InputObject; }
            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Stop-XASession");
                if (_InputObject_set) c.Parameters.Add("InputObject", InputObject);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class StopXASessionProcessByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        public StopXASessionProcessByName(String ServerName, int[] ProcessId)
        {
            this.ServerName = ServerName;
            this.ProcessId = ProcessId;
        }
        String _ServerName;
        bool _ServerName_set;
        int[] _ProcessId;
        bool _ProcessId_set;
        public String ServerName
        {
            get { return _ServerName; }
            set
            {
                _ServerName_set = true;
                _ServerName = value;
            }
        }
        public int[] ProcessId
        {
            get { return _ProcessId; }
            set
            {
                _ProcessId_set = true;
                _ProcessId = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Stop-XASessionProcess");
                if (_ServerName_set) c.Parameters.Add("ServerName", ServerName);
                if (_ProcessId_set) c.Parameters.Add("ProcessId", ProcessId);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class StopXASessionProcessByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        public StopXASessionProcessByObject(XASessionProcess[] InputObject)
        {
            this.InputObject = InputObject;
        }
        XASessionProcess[] _InputObject;
        bool _InputObject_set;
        public XASessionProcess[] InputObject
        {
            get { return _InputObject; }
            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Stop-XASessionProcess");
                if (_InputObject_set) c.Parameters.Add("InputObject", InputObject);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class TestXAConfigurationLog : ShouldProcessCommandGeneratorBase, ICommandGenerator<bool>
    {
        public TestXAConfigurationLog(PSCredential DatabaseUser)
        {
            this.DatabaseUser = DatabaseUser;
        }
        PSCredential _DatabaseUser;
        bool _DatabaseUser_set;
        public PSCredential DatabaseUser
        {
            get { return _DatabaseUser; }
            set
            {
                _DatabaseUser_set = true;
                _DatabaseUser = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Test-XAConfigurationLog");
                if (_DatabaseUser_set) c.Parameters.Add("DatabaseUser", DatabaseUser);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<bool> ParseResult(IEnumerable<PSObject> results)
        {
            if (results == null) yield break;
            foreach (var result in results)
            {
                yield return PSObjectHelper.ConvertTo<bool>(result);
            }
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class UpdateXAFileTypeByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        public UpdateXAFileTypeByName(String[] ServerName)
        {
            this.ServerName = ServerName;
        }
        String[] _ServerName;
        bool _ServerName_set;
        public String[] ServerName
        {
            get { return _ServerName; }
            set
            {
                _ServerName_set = true;
                _ServerName = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Update-XAFileType");
                if (_ServerName_set) c.Parameters.Add("ServerName", ServerName);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class UpdateXAFileTypeByProfileLocation : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        public UpdateXAFileTypeByProfileLocation(String ProfileLocation)
        {
            this.ProfileLocation = ProfileLocation;
        }
        String _ProfileLocation;
        bool _ProfileLocation_set;
        String _ProfileProgramName;
        bool _ProfileProgramName_set;
        public String ProfileLocation
        {
            get { return _ProfileLocation; }
            set
            {
                _ProfileLocation_set = true;
                _ProfileLocation = value;
            }
        }
        public String ProfileProgramName
        {
            get { return _ProfileProgramName; }
            set
            {
                _ProfileProgramName_set = true;
                _ProfileProgramName = value;
            }
        }
        public override Command Command
        {
            get
            {
                var c = new Command("Update-XAFileType");
                if (_ProfileLocation_set) c.Parameters.Add("ProfileLocation", ProfileLocation);
                if (_ProfileProgramName_set) c.Parameters.Add("ProfileProgramName", ProfileProgramName);
                AddCommonParameters(c);
                return c;
            }
        }
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
}
