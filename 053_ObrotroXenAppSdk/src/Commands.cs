using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.CodeDom.Compiler;
namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public  class RemoveXAAutoReplicatedPrinterDriverByObject : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver> 
    {
        public RemoveXAAutoReplicatedPrinterDriverByObject(Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] InputObject)
        {
            this.InputObject = InputObject;
        }
        
        private Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] _InputObject;
        private bool _InputObject_set;
        
        /// <summary>
        /// Input object for pipelining
        /// </summary>
        public Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver[] InputObject { get { return _InputObject; } set { _InputObject_set = true; _InputObject = value; } }
        
        private System.Nullable<Boolean> _PassThru;
        private bool _PassThru_set;
        
        /// <summary>
        /// PassThru
        /// </summary>
        public System.Nullable<Boolean> PassThru { get { return _PassThru; } set { _PassThru_set = true; _PassThru = value; } }
        
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var _command = new System.Management.Automation.Runspaces.Command("Remove-XAAutoReplicatedPrinterDriver");
                                
                                if (_InputObject_set)
                                    _command.Parameters.Add("InputObject", InputObject);

                                if (_PassThru_set)
                                    _command.Parameters.Add("PassThru", PassThru);

                AddCommonParameters(_command);
                return _command;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results == null)
                yield break;
            foreach (var result in results)
            {
                var converted = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver>(result);
                if (converted != null)
                    yield return converted; 
            }
        }
    }
    
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public  class RemoveXALoadEvaluatorByName : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator> 
    {
        public RemoveXALoadEvaluatorByName(string[] LoadEvaluatorName)
        {
            this.LoadEvaluatorName = LoadEvaluatorName;
        }
        
        private string[] _LoadEvaluatorName;
        private bool _LoadEvaluatorName_set;
        
        /// <summary>
        /// Name of the load evaluator
        /// </summary>
        public string[] LoadEvaluatorName { get { return _LoadEvaluatorName; } set { _LoadEvaluatorName_set = true; _LoadEvaluatorName = value; } }
        
        private System.Nullable<Boolean> _PassThru;
        private bool _PassThru_set;
        
        /// <summary>
        /// Return deleted object from pipeline. This allows chaining with other consuming commands
        /// </summary>
        public System.Nullable<Boolean> PassThru { get { return _PassThru; } set { _PassThru_set = true; _PassThru = value; } }
        
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var _command = new System.Management.Automation.Runspaces.Command("Remove-XALoadEvaluator");
                                
                                if (_LoadEvaluatorName_set)
                                    _command.Parameters.Add("LoadEvaluatorName", LoadEvaluatorName);

                                if (_PassThru_set)
                                    _command.Parameters.Add("PassThru", PassThru);

                AddCommonParameters(_command);
                return _command;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results == null)
                yield break;
            foreach (var result in results)
            {
                var converted = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(result);
                if (converted != null)
                    yield return converted; 
            }
        }
    }
    
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public  class RemoveXALoadEvaluatorByObject : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator> 
    {
        public RemoveXALoadEvaluatorByObject(Obrotro.XenApp.Commands.XALoadEvaluator[] InputObject)
        {
            this.InputObject = InputObject;
        }
        
        private Obrotro.XenApp.Commands.XALoadEvaluator[] _InputObject;
        private bool _InputObject_set;
        
        /// <summary>
        /// Input object for pipelining
        /// </summary>
        public Obrotro.XenApp.Commands.XALoadEvaluator[] InputObject { get { return _InputObject; } set { _InputObject_set = true; _InputObject = value; } }
        
        private System.Nullable<Boolean> _PassThru;
        private bool _PassThru_set;
        
        /// <summary>
        /// Return deleted object from pipeline. This allows chaining with other consuming commands
        /// </summary>
        public System.Nullable<Boolean> PassThru { get { return _PassThru; } set { _PassThru_set = true; _PassThru = value; } }
        
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var _command = new System.Management.Automation.Runspaces.Command("Remove-XALoadEvaluator");
                                
                                if (_InputObject_set)
                                    _command.Parameters.Add("InputObject", InputObject);

                                if (_PassThru_set)
                                    _command.Parameters.Add("PassThru", PassThru);

                AddCommonParameters(_command);
                return _command;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results == null)
                yield break;
            foreach (var result in results)
            {
                var converted = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(result);
                if (converted != null)
                    yield return converted; 
            }
        }
    }
    
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public  class RenameXALoadEvaluatorByName : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator> 
    {
        public RenameXALoadEvaluatorByName(string LoadEvaluatorName, string NewName)
        {
            this.LoadEvaluatorName = LoadEvaluatorName;
            this.NewName = NewName;
        }
        
        private string _LoadEvaluatorName;
        private bool _LoadEvaluatorName_set;
        
        /// <summary>
        /// Name of the load evaluator
        /// </summary>
        public string LoadEvaluatorName { get { return _LoadEvaluatorName; } set { _LoadEvaluatorName_set = true; _LoadEvaluatorName = value; } }
        
        private string _NewName;
        private bool _NewName_set;
        
        /// <summary>
        /// New Name of the load evaluator
        /// </summary>
        public string NewName { get { return _NewName; } set { _NewName_set = true; _NewName = value; } }
        
        private System.Nullable<Boolean> _PassThru;
        private bool _PassThru_set;
        
        /// <summary>
        /// Return the modified object from the pipeline. Allows chaining with other consuming commands such as Obrotro.XenApp.Commands.Util.Commit-XAObject
        /// </summary>
        public System.Nullable<Boolean> PassThru { get { return _PassThru; } set { _PassThru_set = true; _PassThru = value; } }
        
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var _command = new System.Management.Automation.Runspaces.Command("Rename-XALoadEvaluator");
                                
                                if (_LoadEvaluatorName_set)
                                    _command.Parameters.Add("LoadEvaluatorName", LoadEvaluatorName);

                                if (_NewName_set)
                                    _command.Parameters.Add("NewName", NewName);

                                if (_PassThru_set)
                                    _command.Parameters.Add("PassThru", PassThru);

                AddCommonParameters(_command);
                return _command;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results == null)
                yield break;
            foreach (var result in results)
            {
                var converted = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(result);
                if (converted != null)
                    yield return converted; 
            }
        }
    }
    
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public  class RenameXALoadEvaluatorByObject : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator> 
    {
        public RenameXALoadEvaluatorByObject(Obrotro.XenApp.Commands.XALoadEvaluator InputObject, string NewName)
        {
            this.InputObject = InputObject;
            this.NewName = NewName;
        }
        
        private Obrotro.XenApp.Commands.XALoadEvaluator _InputObject;
        private bool _InputObject_set;
        
        /// <summary>
        /// Input object for pipelining
        /// </summary>
        public Obrotro.XenApp.Commands.XALoadEvaluator InputObject { get { return _InputObject; } set { _InputObject_set = true; _InputObject = value; } }
        
        private string _NewName;
        private bool _NewName_set;
        
        /// <summary>
        /// New Name of the load evaluator
        /// </summary>
        public string NewName { get { return _NewName; } set { _NewName_set = true; _NewName = value; } }
        
        private System.Nullable<Boolean> _PassThru;
        private bool _PassThru_set;
        
        /// <summary>
        /// Return the modified object from the pipeline. Allows chaining with other consuming commands such as Obrotro.XenApp.Commands.Util.Commit-XAObject
        /// </summary>
        public System.Nullable<Boolean> PassThru { get { return _PassThru; } set { _PassThru_set = true; _PassThru = value; } }
        
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var _command = new System.Management.Automation.Runspaces.Command("Rename-XALoadEvaluator");
                                
                                if (_InputObject_set)
                                    _command.Parameters.Add("InputObject", InputObject);

                                if (_NewName_set)
                                    _command.Parameters.Add("NewName", NewName);

                                if (_PassThru_set)
                                    _command.Parameters.Add("PassThru", PassThru);

                AddCommonParameters(_command);
                return _command;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results == null)
                yield break;
            foreach (var result in results)
            {
                var converted = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(result);
                if (converted != null)
                    yield return converted; 
            }
        }
    }
}
