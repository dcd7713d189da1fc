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
    /// Implements a CmdLet Command generator that can return a System.Management.Automation.Runspaces.Command that invokes Set-XAServerLoadEvaluator
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAServerLoadEvaluatorByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<ProductCommands.XAServer>
    {
        /// <summary>
        /// Initializes a SetXAServerLoadEvaluatorByObject generator with mandatory parameters
        /// </summary>
        public SetXAServerLoadEvaluatorByObject(ProductCommands.XAServer[] InputObject, System.String LoadEvaluatorName)
        {
            this.InputObject = InputObject;
            this.LoadEvaluatorName = LoadEvaluatorName;
        }

        private ProductCommands.XAServer[] _InputObject;
        private bool _InputObject_set;

        /// <summary>
        /// Specifies XenApp server.
        ///
        /// </summary>
        public ProductCommands.XAServer[] InputObject 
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

        private System.String _LoadEvaluatorName;
        private bool _LoadEvaluatorName_set;

        /// <summary>
        /// Specifies the name of a load evaluator.
        ///
        /// </summary>
        public System.String LoadEvaluatorName 
        { 
            get
            {
                return _LoadEvaluatorName;
            }
            set
            {
                _LoadEvaluatorName_set = true;
                _LoadEvaluatorName = value;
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
        /// Gets the Command that when invoked runs Set-XAServerLoadEvaluator
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                var result = new System.Management.Automation.Runspaces.Command("Set-XAServerLoadEvaluator");
                if (_InputObject_set)
                {
                    result.Parameters.Add("InputObject", InputObject);
                }
                if (_LoadEvaluatorName_set)
                {
                    result.Parameters.Add("LoadEvaluatorName", LoadEvaluatorName);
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
