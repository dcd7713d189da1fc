namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;

    /// <summary>
    /// Get-XAAdministrator
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAdministratorByCurrentAdmin : CommandGeneratorBase, ICommandGenerator<XAAdministrator>
    {

        #region Command Parameters
        private Nullable<bool> _Current;
        private bool _Current_set;
        public Nullable<bool> Current
        {
            get { return _Current; }
            set { _Current_set = true; _Current = value; }
        }

        #endregion

        public override Command Command
        {
            get
            {
                var result = new Command("Get-XAAdministrator");
                if (_Current_set)
                {
                    result.Parameters.Add("Current", Current);
                }
                AddCommonParameters(result);
                return result;
            }
        }

        public IEnumerable<XAAdministrator> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach(var result in results)
                {
                    var info = PSObjectHelper.ConvertTo<XAAdministrator>(result);
                    if (info != null)
                    {
                        yield return info;
                    }
                }
            }
        }
    }
}
