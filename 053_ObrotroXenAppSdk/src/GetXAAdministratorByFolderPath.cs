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
    public class GetXAAdministratorByFolderPath : CommandGeneratorBase, ICommandGenerator<XAAdministrator>
    {

        #region Command Parameters
        private string[] _FolderPath;
        private bool _FolderPath_set;
        public string[] FolderPath
        {
            get { return _FolderPath; }
            set { _FolderPath_set = true; _FolderPath = value; }
        }

        #endregion

        public override Command Command
        {
            get
            {
                var result = new Command("Get-XAAdministrator");
                if (_FolderPath_set)
                {
                    result.Parameters.Add("FolderPath", FolderPath);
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
