using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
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
	public class GetXAResultantLoadBalancingPolicyByObject : CommandGeneratorBase, ICommandGenerator<XAPolicyConfiguration>
	{
		#region Fields
		XAPolicy[] _InputObject;
		bool _InputObject_set;

		#endregion

		#region Constructors
		public GetXAResultantLoadBalancingPolicyByObject(XAPolicy[] InputObject)
		{
			this.InputObject = InputObject;
		}
		#endregion Constructor

		#region Parameters
		/// <summary>
		/// <para type="description">Gets or Sets a Policy that contains the configurations specify filters, settings and system constants.</para>
		/// </summary>
		public XAPolicy[] InputObject
		{
			get { return _InputObject; }
			set
			{
				_InputObject_set = true;
				_InputObject = value;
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

				if (_InputObject_set) { command.Parameters.Add("InputObject", this.InputObject); }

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
