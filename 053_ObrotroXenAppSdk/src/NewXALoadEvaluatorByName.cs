using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Collections = System.Collections.Generic;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class NewXALoadEvaluatorByName
	: ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XALoadEvaluator>
	{
		// Parameter: LoadEvaluatorName

		public NewXALoadEvaluatorByName(string LoadEvaluatorName) {
			this.LoadEvaluatorName = LoadEvaluatorName;
		}
		private string _LoadEvaluatorName;
		private bool _LoadEvaluatorName_set;
		public string LoadEvaluatorName
		{
			get { return this._LoadEvaluatorName; }
			set
			{
				this._LoadEvaluatorName_set = true;
				this._LoadEvaluatorName = value;
			}
		}
		
		// Parameter: Description

		private string _Description;
		private bool _Description_set;
		public string Description
		{
			get { return this._Description; }
			set
			{
				this._Description_set = true;
				this._Description = value;
			}
		}
		
		// Parameter: ApplicationUserLoad

		private int? _ApplicationUserLoad;
		private bool _ApplicationUserLoad_set;
		public int? ApplicationUserLoad
		{
			get { return this._ApplicationUserLoad; }
			set
			{
				this._ApplicationUserLoad_set = true;
				this._ApplicationUserLoad = value;
			}
		}
		
		// Parameter: ApplicationBrowserName

		private string _ApplicationBrowserName;
		private bool _ApplicationBrowserName_set;
		public string ApplicationBrowserName
		{
			get { return this._ApplicationBrowserName; }
			set
			{
				this._ApplicationBrowserName_set = true;
				this._ApplicationBrowserName = value;
			}
		}
		
		// Parameter: ContextSwitches

		private int[] _ContextSwitches;
		private bool _ContextSwitches_set;
		public int[] ContextSwitches
		{
			get { return this._ContextSwitches; }
			set
			{
				this._ContextSwitches_set = true;
				this._ContextSwitches = value;
			}
		}
		
		// Parameter: CpuUtilization

		private int[] _CpuUtilization;
		private bool _CpuUtilization_set;
		public int[] CpuUtilization
		{
			get { return this._CpuUtilization; }
			set
			{
				this._CpuUtilization_set = true;
				this._CpuUtilization = value;
			}
		}
		
		// Parameter: DiskDataIO

		private int[] _DiskDataIO;
		private bool _DiskDataIO_set;
		public int[] DiskDataIO
		{
			get { return this._DiskDataIO; }
			set
			{
				this._DiskDataIO_set = true;
				this._DiskDataIO = value;
			}
		}
		
		// Parameter: DiskOperations

		private int[] _DiskOperations;
		private bool _DiskOperations_set;
		public int[] DiskOperations
		{
			get { return this._DiskOperations; }
			set
			{
				this._DiskOperations_set = true;
				this._DiskOperations = value;
			}
		}
		
		// Parameter: IPRanges

		private string[] _IPRanges;
		private bool _IPRanges_set;
		public string[] IPRanges
		{
			get { return this._IPRanges; }
			set
			{
				this._IPRanges_set = true;
				this._IPRanges = value;
			}
		}
		
		// Parameter: IPRangesAllowed

		private bool? _IPRangesAllowed;
		private bool _IPRangesAllowed_set;
		public bool? IPRangesAllowed
		{
			get { return this._IPRangesAllowed; }
			set
			{
				this._IPRangesAllowed_set = true;
				this._IPRangesAllowed = value;
			}
		}
		
		// Parameter: LoadThrottling

		private Obrotro.XenApp.Commands.LogOnImpact? _LoadThrottling;
		private bool _LoadThrottling_set;
		public Obrotro.XenApp.Commands.LogOnImpact? LoadThrottling
		{
			get { return this._LoadThrottling; }
			set
			{
				this._LoadThrottling_set = true;
				this._LoadThrottling = value;
			}
		}
		
		// Parameter: MemoryUsage

		private int[] _MemoryUsage;
		private bool _MemoryUsage_set;
		public int[] MemoryUsage
		{
			get { return this._MemoryUsage; }
			set
			{
				this._MemoryUsage_set = true;
				this._MemoryUsage = value;
			}
		}
		
		// Parameter: PageFaults

		private int[] _PageFaults;
		private bool _PageFaults_set;
		public int[] PageFaults
		{
			get { return this._PageFaults; }
			set
			{
				this._PageFaults_set = true;
				this._PageFaults = value;
			}
		}
		
		// Parameter: PageSwaps

		private int[] _PageSwaps;
		private bool _PageSwaps_set;
		public int[] PageSwaps
		{
			get { return this._PageSwaps; }
			set
			{
				this._PageSwaps_set = true;
				this._PageSwaps = value;
			}
		}
		
		// Parameter: MondaySchedule

		private string[] _MondaySchedule;
		private bool _MondaySchedule_set;
		public string[] MondaySchedule
		{
			get { return this._MondaySchedule; }
			set
			{
				this._MondaySchedule_set = true;
				this._MondaySchedule = value;
			}
		}
		
		// Parameter: TuesdaySchedule

		private string[] _TuesdaySchedule;
		private bool _TuesdaySchedule_set;
		public string[] TuesdaySchedule
		{
			get { return this._TuesdaySchedule; }
			set
			{
				this._TuesdaySchedule_set = true;
				this._TuesdaySchedule = value;
			}
		}
		
		// Parameter: WednesdaySchedule

		private string[] _WednesdaySchedule;
		private bool _WednesdaySchedule_set;
		public string[] WednesdaySchedule
		{
			get { return this._WednesdaySchedule; }
			set
			{
				this._WednesdaySchedule_set = true;
				this._WednesdaySchedule = value;
			}
		}
		
		// Parameter: ThursdaySchedule

		private string[] _ThursdaySchedule;
		private bool _ThursdaySchedule_set;
		public string[] ThursdaySchedule
		{
			get { return this._ThursdaySchedule; }
			set
			{
				this._ThursdaySchedule_set = true;
				this._ThursdaySchedule = value;
			}
		}
		
		// Parameter: FridaySchedule

		private string[] _FridaySchedule;
		private bool _FridaySchedule_set;
		public string[] FridaySchedule
		{
			get { return this._FridaySchedule; }
			set
			{
				this._FridaySchedule_set = true;
				this._FridaySchedule = value;
			}
		}
		
		// Parameter: SaturdaySchedule

		private string[] _SaturdaySchedule;
		private bool _SaturdaySchedule_set;
		public string[] SaturdaySchedule
		{
			get { return this._SaturdaySchedule; }
			set
			{
				this._SaturdaySchedule_set = true;
				this._SaturdaySchedule = value;
			}
		}
		
		// Parameter: SundaySchedule

		private string[] _SundaySchedule;
		private bool _SundaySchedule_set;
		public string[] SundaySchedule
		{
			get { return this._SundaySchedule; }
			set
			{
				this._SundaySchedule_set = true;
				this._SundaySchedule = value;
			}
		}
		
		// Parameter: ServerUserLoad

		private int? _ServerUserLoad;
		private bool _ServerUserLoad_set;
		public int? ServerUserLoad
		{
			get { return this._ServerUserLoad; }
			set
			{
				this._ServerUserLoad_set = true;
				this._ServerUserLoad = value;
			}
		}
		

		public override Command Command
		{
			get
			{
				Command command = new Command("New-XALoadEvaluator");
				if (this._LoadEvaluatorName_set) command.Parameters.Add("LoadEvaluatorName", this.LoadEvaluatorName);
				if (this._Description_set) command.Parameters.Add("Description", this.Description);
				if (this._ApplicationUserLoad_set) command.Parameters.Add("ApplicationUserLoad", this.ApplicationUserLoad);
				if (this._ApplicationBrowserName_set) command.Parameters.Add("ApplicationBrowserName", this.ApplicationBrowserName);
				if (this._ContextSwitches_set) command.Parameters.Add("ContextSwitches", this.ContextSwitches);
				if (this._CpuUtilization_set) command.Parameters.Add("CpuUtilization", this.CpuUtilization);
				if (this._DiskDataIO_set) command.Parameters.Add("DiskDataIO", this.DiskDataIO);
				if (this._DiskOperations_set) command.Parameters.Add("DiskOperations", this.DiskOperations);
				if (this._IPRanges_set) command.Parameters.Add("IPRanges", this.IPRanges);
				if (this._IPRangesAllowed_set) command.Parameters.Add("IPRangesAllowed", this.IPRangesAllowed);
				if (this._LoadThrottling_set) command.Parameters.Add("LoadThrottling", this.LoadThrottling == null ? null : this.LoadThrottling.ToString());
				if (this._MemoryUsage_set) command.Parameters.Add("MemoryUsage", this.MemoryUsage);
				if (this._PageFaults_set) command.Parameters.Add("PageFaults", this.PageFaults);
				if (this._PageSwaps_set) command.Parameters.Add("PageSwaps", this.PageSwaps);
				if (this._MondaySchedule_set) command.Parameters.Add("MondaySchedule", this.MondaySchedule);
				if (this._TuesdaySchedule_set) command.Parameters.Add("TuesdaySchedule", this.TuesdaySchedule);
				if (this._WednesdaySchedule_set) command.Parameters.Add("WednesdaySchedule", this.WednesdaySchedule);
				if (this._ThursdaySchedule_set) command.Parameters.Add("ThursdaySchedule", this.ThursdaySchedule);
				if (this._FridaySchedule_set) command.Parameters.Add("FridaySchedule", this.FridaySchedule);
				if (this._SaturdaySchedule_set) command.Parameters.Add("SaturdaySchedule", this.SaturdaySchedule);
				if (this._SundaySchedule_set) command.Parameters.Add("SundaySchedule", this.SundaySchedule);
				if (this._ServerUserLoad_set) command.Parameters.Add("ServerUserLoad", this.ServerUserLoad);
				AddCommonParameters(command);
				return command;
			}
		}

		public Collections.IEnumerable<Obrotro.XenApp.Commands.XALoadEvaluator> ParseResult(Collections.IEnumerable<System.Management.Automation.PSObject> results)
		{
			if (results == null) yield break;
			foreach (var instance in results)
			{
				var result = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XALoadEvaluator>(instance);
				if (result != null)
				{
					yield return result;
				}
			}			
		}
	}
}
