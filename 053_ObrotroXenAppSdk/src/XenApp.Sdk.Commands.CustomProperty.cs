using System;
using System.Management.Automation.Runspaces;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Obrotro.Management.Automation;
using System.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class CopyXAFolderByName : ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<string> 
    {
        public CopyXAFolderByName(System.String[] FolderPath, System.String ToFolderPath) 
        {
            this.FolderPath = FolderPath;
            this.ToFolderPath = ToFolderPath;
        }

        System.String[] _FolderPath;
        private bool _FolderPath_set = false;

        public System.String[] FolderPath 
        {
            get 
            {
                return _FolderPath;
            }
            set 
            {
                _FolderPath_set = true;
                _FolderPath = value;
            }
        }

        System.String _ToFolderPath;
        private bool _ToFolderPath_set = false;

        public System.String ToFolderPath 
        {
            get 
            {
                return _ToFolderPath;
            }
            set 
            {
                _ToFolderPath_set = true;
                _ToFolderPath = value;
            }
        }


        public override Command Command 
        {
            get 
            {
                Command cmd = new Command("Copy-XAFolder");

                if (_FolderPath_set) 
                {
                    cmd.Parameters.Add("FolderPath", FolderPath);
                }

                if (_ToFolderPath_set) 
                {
                    cmd.Parameters.Add("ToFolderPath", ToFolderPath);
                }

                this.AddCommonParameters(cmd);

                return cmd;
            }
        }

        public IEnumerable<System.String> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null) 
            {
                foreach(var result in results) 
                {
                    var resultV = PSObjectHelper.ConvertTo<System.String>(result);
                    if (resultV != null) 
                    {
                        yield return resultV ;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationIconByName : CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAApplicationIcon> 
    {
        public GetXAApplicationIconByName(System.String[] BrowserName) 
        {
            this.BrowserName = BrowserName;
        }

        System.String[] _BrowserName;
        private bool _BrowserName_set = false;

        public System.String[] BrowserName 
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


        public override Command Command 
        {
            get 
            {
                Command cmd = new Command("Get-XAApplicationIcon");

                if (_BrowserName_set) 
                {
                    cmd.Parameters.Add("BrowserName", BrowserName);
                }

                AddCommonParameters(cmd);

                return cmd;
            }
        }

        public IEnumerable<Obrotro.XenApp.Commands.XAApplicationIcon> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null) 
            {
                foreach(var result in results) 
                {
                    var resultV = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAApplicationIcon>(result);
                    if (resultV != null) 
                    {
                        yield return resultV ;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationIconByObject : CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAApplicationIcon> 
    {
        public GetXAApplicationIconByObject(Obrotro.XenApp.Commands.XAApplication[] InputObject) 
        {
            this.InputObject = InputObject;
        }

        Obrotro.XenApp.Commands.XAApplication[] _InputObject;
        private bool _InputObject_set = false;

        public Obrotro.XenApp.Commands.XAApplication[] InputObject 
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


        public override Command Command 
        {
            get 
            {
                Command cmd = new Command("Get-XAApplicationIcon");

                if (_InputObject_set) 
                {
                    cmd.Parameters.Add("InputObject", InputObject);
                }

                AddCommonParameters(cmd);

                return cmd;
            }
        }

        public IEnumerable<Obrotro.XenApp.Commands.XAApplicationIcon> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null) 
            {
                foreach(var result in results) 
                {
                    var resultV = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAApplicationIcon>(result);
                    if (resultV != null) 
                    {
                        yield return resultV ;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class CopyXAApplicationByName : ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAApplication> 
    {
        public CopyXAApplicationByName(System.String[] BrowserName) 
        {
            this.BrowserName = BrowserName;
        }

        System.String[] _BrowserName;
        private bool _BrowserName_set = false;

        public System.String[] BrowserName 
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

        System.String _FolderPath;
        private bool _FolderPath_set = false;

        public System.String FolderPath 
        {
            get 
            {
                return _FolderPath;
            }
            set 
            {
                _FolderPath_set = true;
                _FolderPath = value;
            }
        }

        System.Nullable<System.Boolean> _SkipLogOnCheck;
        private bool _SkipLogOnCheck_set = false;

        public System.Nullable<System.Boolean> SkipLogOnCheck 
        {
            get 
            {
                return _SkipLogOnCheck;
            }
            set 
            {
                _SkipLogOnCheck_set = true;
                _SkipLogOnCheck = value;
            }
        }

        System.Nullable<System.Boolean> _SkipPassThru;
        private bool _SkipPassThru_set = false;

        public System.Nullable<System.Boolean> SkipPassThru 
        {
            get 
            {
                return _SkipPassThru;
            }
            set 
            {
                _SkipPassThru_set = true;
                _SkipPassThru = value;
            }
        }


        public override Command Command 
        {
            get 
            {
                Command cmd = new Command("Copy-XAApplication");

                if (_BrowserName_set) 
                {
                    cmd.Parameters.Add("BrowserName", BrowserName);
                }

                if (_FolderPath_set) 
                {
                    cmd.Parameters.Add("FolderPath", FolderPath);
                }

                if (_SkipLogOnCheck_set) 
                {
                    cmd.Parameters.Add("SkipLogOnCheck", SkipLogOnCheck);
                }

                if (_SkipPassThru_set) 
                {
                    cmd.Parameters.Add("SkipPassThru", SkipPassThru);
                }

                this.AddCommonParameters(cmd);

                return cmd;
            }
        }

        public IEnumerable<Obrotro.XenApp.Commands.XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null) 
            {
                foreach(var result in results) 
                {
                    var resultV = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAApplication>(result);
                    if (resultV != null) 
                    {
                        yield return resultV ;
                    }
                }
            }
        }
    }

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class CopyXAApplicationByObject : ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAApplication> 
    {
        public CopyXAApplicationByObject(Obrotro.XenApp.Commands.XAApplication[] InputObject) 
        {
            this.InputObject = InputObject;
        }

        Obrotro.XenApp.Commands.XAApplication[] _InputObject;
        private bool _InputObject_set = false;

        public Obrotro.XenApp.Commands.XAApplication[] InputObject 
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

        System.String _FolderPath;
        private bool _FolderPath_set = false;

        public System.String FolderPath 
        {
            get 
            {
                return _FolderPath;
            }
            set 
            {
                _FolderPath_set = true;
                _FolderPath = value;
            }
        }

        System.Nullable<System.Boolean> _SkipLogOnCheck;
        private bool _SkipLogOnCheck_set = false;

        public System.Nullable<System.Boolean> SkipLogOnCheck 
        {
            get 
            {
                return _SkipLogOnCheck;
            }
            set 
            {
                _SkipLogOnCheck_set = true;
                _SkipLogOnCheck = value;
            }
        }

        System.Nullable<System.Boolean> _SkipPassThru;
        private bool _SkipPassThru_set = false;

        public System.Nullable<System.Boolean> SkipPassThru 
        {
            get 
            {
                return _SkipPassThru;
            }
            set 
            {
                _SkipPassThru_set = true;
                _SkipPassThru = value;
            }
        }


        public override Command Command 
        {
            get 
            {
                Command cmd = new Command("Copy-XAApplication");

                if (_InputObject_set) 
                {
                    cmd.Parameters.Add("InputObject", InputObject);
                }

                if (_FolderPath_set) 
                {
                    cmd.Parameters.Add("FolderPath", FolderPath);
                }

                if (_SkipLogOnCheck_set) 
                {
                    cmd.Parameters.Add("SkipLogOnCheck", SkipLogOnCheck);
                }

                if (_SkipPassThru_set) 
                {
                    cmd.Parameters.Add("SkipPassThru", SkipPassThru);
                }

                this.AddCommonParameters(cmd);

                return cmd;
            }
        }

        public IEnumerable<Obrotro.XenApp.Commands.XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null) 
            {
                foreach(var result in results) 
                {
                    var resultV = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAApplication>(result);
                    if (resultV != null) 
                    {
                        yield return resultV ;
                    }
                }
            }
        }
    }
}
