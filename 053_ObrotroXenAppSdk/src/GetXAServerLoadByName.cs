using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Collections = System.Collections.Generic;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXAServerLoadByName
	: CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAServerLoad>
	{
		// Parameter: ServerName

		private string[] _ServerName;
		private bool _ServerName_set;
		public string[] ServerName
		{
			get { return this._ServerName; }
			set
			{
				this._ServerName_set = true;
				this._ServerName = value;
			}
		}
		
		

		public override Command Command
		{
			get
			{
				Command command = new Command("Get-XAServerLoad");
				if (this._ServerName_set) command.Parameters.Add("ServerName", this.ServerName);
				AddCommonParameters(command);
				return command;
			}
		}

		public Collections.IEnumerable<Obrotro.XenApp.Commands.XAServerLoad> ParseResult(Collections.IEnumerable<System.Management.Automation.PSObject> results)
		{
			if (results == null) yield break;
			foreach (var instance in results)
			{
				var result = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAServerLoad>(instance);
				if (result != null)
				{
					yield return result;
				}
			}			
		}
	}
}
