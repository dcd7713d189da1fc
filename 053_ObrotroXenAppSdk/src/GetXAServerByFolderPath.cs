namespace Obrotro.XenApp.Sdk
{
    using Obrotro.Management.Automation;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using Runspaces = System.Management.Automation.Runspaces;



	/// <summary>
	/// Obrotro.XenApp.Sdk.GetXAServerByFolderPath command generator
	/// </summary>
	[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXAServerByFolderPath : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAServer>
	{
		private System.String[] _FolderPath;		
		private bool _FolderPath_set;
		private System.Nullable<System.Boolean> _Full;		
		private bool _Full_set;

		/// <summary>
		/// sets the value of FolderPath parameter
		/// </summary>
		public System.String[] FolderPath
		{
			get{ return _FolderPath; }
			set { _FolderPath_set = true; _FolderPath = value; }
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
				
				if(_FolderPath_set) { cmd.Parameters.Add("FolderPath",FolderPath); }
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
