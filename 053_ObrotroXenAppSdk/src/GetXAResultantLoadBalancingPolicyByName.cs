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
	/// <para type="synopsis">Command generator for Get-XAResultantLoadBalancingPolicy.</para>
	/// <para type="description">Get the resultant settings of a load balancing policy or a set of policies. The returned object is the resultant load balancing setting after applying a list of load balancing policies, or one load balancing policy. The load balancing evaluator uses these policies to achieve optimal load balancing of worker servers.</para>
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXAResultantLoadBalancingPolicyByName : CommandGeneratorBase, ICommandGenerator<XAPolicyConfiguration>
	{
		#region Fields
		String[] _PolicyName;
		bool _PolicyName_set;

		#endregion

		#region Constructors
		public GetXAResultantLoadBalancingPolicyByName(String[] PolicyName)
		{
			this.PolicyName = PolicyName;
		}
		#endregion Constructor

		#region Parameters
		/// <summary>
		/// <para type="description">Name of the load balancing policies that are included in order to get the resultant policy.</para>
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
				Command command = new Command("Get-XAResultantLoadBalancingPolicy");

				if (_PolicyName_set) { command.Parameters.Add("PolicyName", this.PolicyName); }

				AddCommonParameters(command);
				return command;
			}
		}

		/// <summary>
		/// Parse the results.
		/// </summary>
		public IEnumerable<XAPolicyConfiguration> ParseResult(IEnumerable<PSObject> results)
		{
			if (results == null) yield break;

			foreach (PSObject result in results)
			{
				XAPolicyConfiguration unwrapped = PSObjectHelper.ConvertTo<XAPolicyConfiguration>(result);
				if (unwrapped != null)
				{
					yield return unwrapped;
				}
			}
		}
		#endregion ICommandGenerator
	}
}
