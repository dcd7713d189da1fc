#pragma warning disable 1591
#region
namespace Obrotro.XenApp.Sdk {
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    using Obrotro.Management.Automation;

    using Obrotro.XenApp.Commands;


	#region Enums
	#endregion

	#region Commands

	/***************************
     * Command Generators
     */

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationByName: CommandGeneratorBase, ICommandGenerator<XAApplication>
    {

        private string[] _BrowserName;
        private bool _BrowserName_set;

        /// <summary>
        /// <para type="description">Gets an application that exactly matches this browser name.</para>
        /// </summary>
        public string[] BrowserName
        {
            get
			{
			    return this._BrowserName;
			}
            set
            {
                _BrowserName = value;
                this._BrowserName_set = true;
            }
        }

        public override Command Command
        {
            get
            {
                var command = new Command("Get-XAApplication");

                if (_BrowserName_set)
                {
                    command.Parameters.Add("BrowserName", BrowserName);
                }

                AddCommonParameters(command);

                return command;
            }
        }

        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results) {

            if (results != null) {
                foreach (var result in results)
                {
                    XAApplication valueAsT;

                    if ((valueAsT = result.ConvertTo<XAApplication>()) != null)
                    {
						yield return valueAsT;
                    }
                }
            }

        }
    }

	#endregion
}
#endregion
#pragma warning restore 1591
