namespace Obrotro.XenApp.Sdk
{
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
    public class GetXAAdministratorByObject : CommandGeneratorBase, ICommandGenerator<XAAdministrator>
    {

        public GetXAAdministratorByObject(XAAdministrator[] InputObject)
        {
            this.InputObject = InputObject;
        }

        #region Command Parameters
        private XAAdministrator[] _InputObject;
        private bool _InputObject_set;
        public XAAdministrator[] InputObject
        {
            get { return _InputObject; }
            set { _InputObject_set = true; _InputObject = value; }
        }

        #endregion

        public override Command Command
        {
            get
            {
                var result = new Command("Get-XAAdministrator");
                if (_InputObject_set)
                {
                    result.Parameters.Add("InputObject", InputObject);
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
