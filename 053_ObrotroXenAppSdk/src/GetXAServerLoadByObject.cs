using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Collections = System.Collections.Generic;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXAServerLoadByObject
	: CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAServerLoad>
	{
		// Parameter: InputObject

		public GetXAServerLoadByObject(Obrotro.XenApp.Commands.XAServer[] InputObject) {
			this.InputObject = InputObject;
		}
		private Obrotro.XenApp.Commands.XAServer[] _InputObject;
		private bool _InputObject_set;
		public Obrotro.XenApp.Commands.XAServer[] InputObject
		{
			get { return this._InputObject; }
			set
			{
				this._InputObject_set = true;
				this._InputObject = value;
			}
		}
		
		

		public override Command Command
		{
			get
			{
				Command command = new Command("Get-XAServerLoad");
				if (this._InputObject_set) command.Parameters.Add("InputObject", this.InputObject);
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
