using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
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
	public class GetXALoadBalancingPolicyFilterByObject : CommandGeneratorBase, ICommandGenerator<XAPolicyFilter>
	{
		#region Fields
		XAPolicy[] _InputObject;
		bool _InputObject_set;

		#endregion

		#region Constructors
		public GetXALoadBalancingPolicyFilterByObject(XAPolicy[] InputObject)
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
				Command command = new Command("Get-XALoadBalancingPolicyFilter");

				if (_InputObject_set) { command.Parameters.Add("InputObject", this.InputObject); }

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
