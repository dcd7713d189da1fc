/*
 * Wraps the Get-XASessionProcess, Get-XAStreamingSession and Import-XALegacyApplication cmdlets as
 * typed generator objects. In each class every parameter property is paired with a boolean flag
 * that records whether it was ever assigned. The Command getter builds a fresh Runspaces.Command
 * that carries only the flagged parameters, followed by the common parameters. ParseResult turns
 * the PSObject output the caller gets from running that command into typed values. The expected
 * order is: set properties, read Command, run it, then pass its output to ParseResult.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ManagementAutomation = Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
	/// <summary>
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXASessionProcessByName : ManagementAutomation.CommandGeneratorBase, ManagementAutomation.ICommandGenerator<global::Obrotro.XenApp.Commands.XASessionProcess>
	{
		private string _ServerName;

		/// <summary>
		/// The flag lets Command tell "never set" apart from "set to null". Assigning null still
		/// sets the flag, so the parameter is sent with a null value.
		/// </summary>
		private bool _ServerName_set;

		/// <summary>
		/// Nullable so a caller can pass an explicit null. Whether SessionId is sent depends only
		/// on _SessionId_set, never on HasValue.
		/// </summary>
		private int? _SessionId;

		private bool _SessionId_set;

		private int[] _ProcessId;

		private bool _ProcessId_set;

		/// <summary>
		/// </summary>
		public GetXASessionProcessByName(string ServerName)
		{
			// Assigns through the property rather than the field so _ServerName_set becomes true.
			// ServerName is therefore always included in Command, even when the argument is null.
			this.ServerName = ServerName;
		}
		/// <summary>
		/// </summary>
		public string ServerName
		{
			get { return _ServerName; }
			set { _ServerName_set = true; _ServerName = value; }
		}
		/// <summary>
		/// </summary>
		public int? SessionId
		{
			get { return _SessionId; }
			set { _SessionId_set = true; _SessionId = value; }
		}
		/// <summary>
		/// </summary>
		public int[] ProcessId
		{
			get { return _ProcessId; }
			set { _ProcessId_set = true; _ProcessId = value; }
		}
		/// <summary>
		/// </summary>
		public override System.Management.Automation.Runspaces.Command Command
		{
			get
			{
				// Each read of Command builds a new object. Property changes made after one read
				// appear in the next read, but command objects taken earlier are not updated.
				var command = new System.Management.Automation.Runspaces.Command("Get-XASessionProcess");
				if (_ServerName_set) { command.Parameters.Add("ServerName", ServerName); }
				// Example: with ServerName "srv1" from the constructor, SessionId set to 5 and
				// ProcessId never assigned, the command carries ServerName and SessionId only, and
				// ProcessId is left to the cmdlet's own default.
				if (_SessionId_set) { command.Parameters.Add("SessionId", SessionId); }
				// The whole array is added as one parameter value, not as separate entries.
				if (_ProcessId_set) { command.Parameters.Add("ProcessId", ProcessId); }
				// Common parameters come from the base class and are added after the
				// class-specific ones.
				AddCommonParameters(command);
				return command;
			}
		}
		/// <summary>
		/// </summary>
		public IEnumerable<global::Obrotro.XenApp.Commands.XASessionProcess> ParseResult(IEnumerable<PSObject> results)
		{
			// ParseResult is an iterator, so no conversion runs until the caller enumerates it. A
			// null results sequence yields an empty sequence rather than throwing. Any item whose
			// conversion returns null is skipped, so the output can be shorter than the input.
			if (results != null)
				foreach (var r in results)
					if (ManagementAutomation.PSObjectHelper.ConvertTo<global::Obrotro.XenApp.Commands.XASessionProcess>(r) is var result && result != null)
						yield return result;
		}
	}
}

namespace Obrotro.XenApp.Sdk
{
	/// <summary>
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXASessionProcessByObject : ManagementAutomation.CommandGeneratorBase, ManagementAutomation.ICommandGenerator<global::Obrotro.XenApp.Commands.XASessionProcess>
	{
		private global::Obrotro.XenApp.Commands.XASession[] _InputObject;

		private bool _InputObject_set;

		/// <summary>
		/// </summary>
		public GetXASessionProcessByObject(global::Obrotro.XenApp.Commands.XASession[] InputObject)
		{
			// Going through the property ensures InputObject is always sent, even when the array
			// is null or empty.
			this.InputObject = InputObject;
		}
		/// <summary>
		/// </summary>
		public global::Obrotro.XenApp.Commands.XASession[] InputObject
		{
			get { return _InputObject; }
			set { _InputObject_set = true; _InputObject = value; }
		}
		/// <summary>
		/// </summary>
		public override System.Management.Automation.Runspaces.Command Command
		{
			get
			{
				var command = new System.Management.Automation.Runspaces.Command("Get-XASessionProcess");
				if (_InputObject_set) { command.Parameters.Add("InputObject", InputObject); }
				AddCommonParameters(command);
				return command;
			}
		}
		/// <summary>
		/// </summary>
		public IEnumerable<global::Obrotro.XenApp.Commands.XASessionProcess> ParseResult(IEnumerable<PSObject> results)
		{
			// Same lazy conversion as the other ParseResult methods: null input gives nothing, and
			// items that fail to convert are dropped.
			if (results != null)
				foreach (var r in results)
					if (ManagementAutomation.PSObjectHelper.ConvertTo<global::Obrotro.XenApp.Commands.XASessionProcess>(r) is var result && result != null)
						yield return result;
		}
	}
}

namespace Obrotro.XenApp.Sdk
{
	/// <summary>
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class GetXAStreamingSessionByStreaming : ManagementAutomation.CommandGeneratorBase, ManagementAutomation.ICommandGenerator<global::Obrotro.XenApp.Commands.XAStreamingSession>
	{
		/// <summary>
		/// This class has no constructor. With no property assigned, Command carries only the
		/// cmdlet name and the common parameters.
		/// </summary>
		private string[] _ServerName;

		private bool _ServerName_set;

		private string[] _BrowserName;

		private bool _BrowserName_set;

		/// <summary>
		/// </summary>
		public string[] ServerName
		{
			get { return _ServerName; }
			set { _ServerName_set = true; _ServerName = value; }
		}
		/// <summary>
		/// </summary>
		public string[] BrowserName
		{
			get { return _BrowserName; }
			set { _BrowserName_set = true; _BrowserName = value; }
		}
		/// <summary>
		/// </summary>
		public override System.Management.Automation.Runspaces.Command Command
		{
			get
			{
				var command = new System.Management.Automation.Runspaces.Command("Get-XAStreamingSession");
				// Both parameters are string arrays and are passed whole. An assigned empty array
				// is still sent, because inclusion follows the flag.
				if (_ServerName_set) { command.Parameters.Add("ServerName", ServerName); }
				if (_BrowserName_set) { command.Parameters.Add("BrowserName", BrowserName); }
				AddCommonParameters(command);
				return command;
			}
		}
		/// <summary>
		/// </summary>
		public IEnumerable<global::Obrotro.XenApp.Commands.XAStreamingSession> ParseResult(IEnumerable<PSObject> results)
		{
			// Yields XAStreamingSession values, with the same null handling as the other
			// ParseResult methods.
			if (results != null)
				foreach (var r in results)
					if (ManagementAutomation.PSObjectHelper.ConvertTo<global::Obrotro.XenApp.Commands.XAStreamingSession>(r) is var result && result != null)
						yield return result;
		}
	}
}

namespace Obrotro.XenApp.Sdk
{
	/// <summary>
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class ImportXALegacyApplicationByName : ManagementAutomation.ShouldProcessCommandGeneratorBase, ManagementAutomation.ICommandGenerator<global::Obrotro.XenApp.Commands.XAApplication>
	{
		private string _BrowserName;

		private bool _BrowserName_set;

		private string _FilePath;

		private bool _FilePath_set;

		/// <summary>
		/// With a nullable bool, assigning false still sends SkipLogOnCheck with value false,
		/// because inclusion follows _SkipLogOnCheck_set and not the value.
		/// </summary>
		private bool? _SkipLogOnCheck;

		private bool _SkipLogOnCheck_set;

		/// <summary>
		/// </summary>
		public ImportXALegacyApplicationByName(string FilePath)
		{
			// FilePath is the only constructor argument, so it is always sent. BrowserName and
			// SkipLogOnCheck are added only once they are assigned.
			this.FilePath = FilePath;
		}
		/// <summary>
		/// </summary>
		public string BrowserName
		{
			get { return _BrowserName; }
			set { _BrowserName_set = true; _BrowserName = value; }
		}
		/// <summary>
		/// </summary>
		public string FilePath
		{
			get { return _FilePath; }
			set { _FilePath_set = true; _FilePath = value; }
		}
		/// <summary>
		/// </summary>
		public bool? SkipLogOnCheck
		{
			get { return _SkipLogOnCheck; }
			set { _SkipLogOnCheck_set = true; _SkipLogOnCheck = value; }
		}
		/// <summary>
		/// </summary>
		public override System.Management.Automation.Runspaces.Command Command
		{
			get
			{
				var command = new System.Management.Automation.Runspaces.Command("Import-XALegacyApplication");
				if (_BrowserName_set) { command.Parameters.Add("BrowserName", BrowserName); }
				if (_FilePath_set) { command.Parameters.Add("FilePath", FilePath); }
				// A set SkipLogOnCheck is passed as a bool? value, which may be true, false or
				// null.
				if (_SkipLogOnCheck_set) { command.Parameters.Add("SkipLogOnCheck", SkipLogOnCheck); }
				AddCommonParameters(command);
				return command;
			}
		}
		/// <summary>
		/// </summary>
		public IEnumerable<global::Obrotro.XenApp.Commands.XAApplication> ParseResult(IEnumerable<PSObject> results)
		{
			// Yields XAApplication values. Null input or items that fail to convert produce no
			// output.
			if (results != null)
				foreach (var r in results)
					if (ManagementAutomation.PSObjectHelper.ConvertTo<global::Obrotro.XenApp.Commands.XAApplication>(r) is var result && result != null)
						yield return result;
		}
	}
}

namespace Obrotro.XenApp.Sdk
{
	/// <summary>
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class ImportXALegacyApplicationByObject : ManagementAutomation.ShouldProcessCommandGeneratorBase, ManagementAutomation.ICommandGenerator<global::Obrotro.XenApp.Commands.XAApplication>
	{
		/// <summary>
		/// Unlike the Get-XASessionProcess object variant, InputObject is not a constructor
		/// argument here. Until it is assigned it is left out of Command, and only FilePath plus
		/// any assigned SkipLogOnCheck are sent.
		/// </summary>
		private global::Obrotro.XenApp.Commands.XAApplication _InputObject;

		private bool _InputObject_set;

		private string _FilePath;

		private bool _FilePath_set;

		private bool? _SkipLogOnCheck;

		private bool _SkipLogOnCheck_set;

		/// <summary>
		/// </summary>
		public ImportXALegacyApplicationByObject(string FilePath)
		{
			// Only FilePath is set at construction, so a fresh instance sends FilePath and nothing
			// from InputObject.
			this.FilePath = FilePath;
		}
		/// <summary>
		/// </summary>
		public global::Obrotro.XenApp.Commands.XAApplication InputObject
		{
			get { return _InputObject; }
			set { _InputObject_set = true; _InputObject = value; }
		}
		/// <summary>
		/// </summary>
		public string FilePath
		{
			get { return _FilePath; }
			set { _FilePath_set = true; _FilePath = value; }
		}
		/// <summary>
		/// </summary>
		public bool? SkipLogOnCheck
		{
			get { return _SkipLogOnCheck; }
			set { _SkipLogOnCheck_set = true; _SkipLogOnCheck = value; }
		}
		/// <summary>
		/// </summary>
		public override System.Management.Automation.Runspaces.Command Command
		{
			get
			{
				var command = new System.Management.Automation.Runspaces.Command("Import-XALegacyApplication");
				// InputObject comes first in the parameter order when set, followed by FilePath
				// and SkipLogOnCheck.
				if (_InputObject_set) { command.Parameters.Add("InputObject", InputObject); }
				if (_FilePath_set) { command.Parameters.Add("FilePath", FilePath); }
				if (_SkipLogOnCheck_set) { command.Parameters.Add("SkipLogOnCheck", SkipLogOnCheck); }
				AddCommonParameters(command);
				return command;
			}
		}
		/// <summary>
		/// </summary>
		public IEnumerable<global::Obrotro.XenApp.Commands.XAApplication> ParseResult(IEnumerable<PSObject> results)
		{
			// Same filtering as the other ParseResult methods. Results that do not convert to
			// XAApplication are silently omitted.
			if (results != null)
				foreach (var r in results)
					if (ManagementAutomation.PSObjectHelper.ConvertTo<global::Obrotro.XenApp.Commands.XAApplication>(r) is var result && result != null)
						yield return result;
		}
	}
}
