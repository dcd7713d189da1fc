using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
	using System;
	using System.Collections.Generic;
	using System.Management.Automation;
	using System.Management.Automation.Runspaces;
	using System.Resources;
	using Obrotro.Management.Automation;

	/// <summary>
	/// <para type="synopsis">Command generator for Get-XALoadBalancingPolicyFilter.</para>
	/// <para type="description">Get the filter section of a load balancing policy.</para>
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXALoadBalancingPolicyFilterByName : CommandGeneratorBase, ICommandGenerator<XAPolicyFilter>
	{
		#region Fields
		String[] _PolicyName;
		bool _PolicyName_set;

		#endregion

		#region Parameters
		/// <summary>
		/// <para type="description">Name of the load balancing policy.</para>
		/// </summary>
		public String[] PolicyName
		{
			get { return _PolicyName; }
			set
			{
				_PolicyName_set = true;
				_PolicyName = value;
			}
		}
		#endregion Parameters

		#region ICommandGenerator
		/// <summary>
		/// Get the command.
		/// </summary>
		public override Command Command
		{
			get
			{
				Command command = new Command("Get-XALoadBalancingPolicyFilter");

				if (_PolicyName_set) { command.Parameters.Add("PolicyName", this.PolicyName); }

				AddCommonParameters(command);
				return command;
			}
		}

		/// <summary>
		/// Parse the results.
		/// </summary>
		public IEnumerable<XAPolicyFilter> ParseResult(IEnumerable<PSObject> results)
		{
			if (results == null) yield break;

			foreach (PSObject result in results)
			{
				XAPolicyFilter unwrapped = PSObjectHelper.ConvertTo<XAPolicyFilter>(result);
				if (unwrapped != null)
				{
					yield return unwrapped;
				}
			}
		}
		#endregion ICommandGenerator
	}
}
