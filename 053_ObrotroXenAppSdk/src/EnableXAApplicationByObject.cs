namespace Obrotro.XenApp.Sdk
{
    using Obrotro.Management.Automation;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using Runspaces = System.Management.Automation.Runspaces;



	/// <summary>
	/// Obrotro.XenApp.Sdk.EnableXAApplicationByObject command generator
	/// </summary>
	[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class EnableXAApplicationByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAApplication>
	{
		private Obrotro.XenApp.Commands.XAApplication[] _InputObject;		
		private bool _InputObject_set;
		private System.Nullable<System.Boolean> _PassThru;		
		private bool _PassThru_set;

		public EnableXAApplicationByObject(Obrotro.XenApp.Commands.XAApplication[] InputObject)
		{
			this.InputObject = InputObject;
		}

		/// <summary>
		/// sets the value of InputObject parameter
		/// </summary>
		public Obrotro.XenApp.Commands.XAApplication[] InputObject
		{
			get{ return _InputObject; }
			set { _InputObject_set = true; _InputObject = value; }
		}

		/// <summary>
		/// sets the value of PassThru parameter
		/// </summary>
		public System.Nullable<System.Boolean> PassThru
		{
			get{ return _PassThru; }
			set { _PassThru_set = true; _PassThru = value; }
		}

		/// <summary>
		/// returns a command object
		/// </summary>
		public override Runspaces.Command Command
		{
			get 
			{
				Runspaces.Command cmd = new Runspaces.Command("Enable-XAApplication");
				
				if(_InputObject_set) { cmd.Parameters.Add("InputObject",InputObject); }
				if(_PassThru_set) { cmd.Parameters.Add("PassThru",PassThru); }

				AddCommonParameters(cmd);
				
				return cmd;
			}
		}

		/// <summary>
		/// returns PSObjects mapped into Obrotro.XenApp.Commands.XAApplication objects
		/// </summary>
		public IEnumerable<Obrotro.XenApp.Commands.XAApplication> ParseResult(IEnumerable<PSObject> results)
		{
			if (results == null) { yield break; }
			foreach (var result in results) 
			{
				
				var item = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAApplication>(result);
				if(item == null)
				{
					continue;
				}
				    
				yield return item;
			}
		}
	}
}
