namespace Obrotro.XenApp.Sdk
{
    using Obrotro.Management.Automation;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using Runspaces = System.Management.Automation.Runspaces;



	/// <summary>
	/// Obrotro.XenApp.Sdk.GetXAServerByZoneName command generator
	/// </summary>
	[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXAServerByZoneName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAServer>
	{
		private System.String[] _ZoneName;		
		private bool _ZoneName_set;
		private System.Nullable<System.Boolean> _OnlineOnly;		
		private bool _OnlineOnly_set;
		private System.Nullable<System.Boolean> _Full;		
		private bool _Full_set;

		/// <summary>
		/// sets the value of ZoneName parameter
		/// </summary>
		public System.String[] ZoneName
		{
			get{ return _ZoneName; }
			set { _ZoneName_set = true; _ZoneName = value; }
		}

		/// <summary>
		/// sets the value of OnlineOnly parameter
		/// </summary>
		public System.Nullable<System.Boolean> OnlineOnly
		{
			get{ return _OnlineOnly; }
			set { _OnlineOnly_set = true; _OnlineOnly = value; }
		}

		/// <summary>
		/// sets the value of Full parameter
		/// </summary>
		public System.Nullable<System.Boolean> Full
		{
			get{ return _Full; }
			set { _Full_set = true; _Full = value; }
		}

		/// <summary>
		/// returns a command object
		/// </summary>
		public override Runspaces.Command Command
		{
			get 
			{
				Runspaces.Command cmd = new Runspaces.Command("Get-XAServer");
				
				if(_ZoneName_set) { cmd.Parameters.Add("ZoneName",ZoneName); }
				if(_OnlineOnly_set) { cmd.Parameters.Add("OnlineOnly",OnlineOnly); }
				if(_Full_set) { cmd.Parameters.Add("Full",Full); }

				AddCommonParameters(cmd);
				
				return cmd;
			}
		}

		/// <summary>
		/// returns PSObjects mapped into Obrotro.XenApp.Commands.XAServer objects
		/// </summary>
		public IEnumerable<Obrotro.XenApp.Commands.XAServer> ParseResult(IEnumerable<PSObject> results)
		{
			if (results == null) { yield break; }
			foreach (var result in results) 
			{
				
				var item = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAServer>(result);
				if(item == null)
				{
					continue;
				}
				    
				yield return item;
			}
		}
	}
}
