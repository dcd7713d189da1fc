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
    public class GetXAAdministratorByName : CommandGeneratorBase, ICommandGenerator<XAAdministrator>
    {

        #region Command Parameters
        private string[] _AdministratorName;
        private bool _AdministratorName_set;
        public string[] AdministratorName
        {
            get { return _AdministratorName; }
            set { _AdministratorName_set = true; _AdministratorName = value; }
        }

        #endregion

        public override Command Command
        {
            get
            {
                var result = new Command("Get-XAAdministrator");
                if (_AdministratorName_set)
                {
                    result.Parameters.Add("AdministratorName", AdministratorName);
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
