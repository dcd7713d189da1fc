/*
 * Compares version strings under a chosen mode, and wraps System.Diagnostics.Process behind
 * IProcessWrapper so callers can create, start, wait on, find and kill processes through an
 * interface. ProcessWrapperFactory hands out new wrappers around unstarted processes, or wraps
 * every running process with a given name. Each wrapper owns its Process and disposes it.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
	public static class VersionComparison
	{
		/// <summary>
		/// Returns false when either string is null, empty or not parseable by Version.TryParse, or
		/// when ExactBuildMatch finds different builds; otherwise returns whatever the compare delegate decides.
		/// </summary>
		public static bool Compare(string current, string expected, VersionComparisonMode mode, Func<Version, Version, bool> compare)
		{
			if (string.IsNullOrEmpty(current) ||
				string.IsNullOrEmpty(expected))
			{
				return false;
			}

			if (Version.TryParse(current, out var currentVersion) && Version.TryParse(expected, out var expectedVersion))
			{
				if (mode == VersionComparisonMode.MajorMinorBuild || mode == VersionComparisonMode.ExactBuildMatch)
				{
					currentVersion = currentVersion.Build < 0 ? new Version(currentVersion.Major, currentVersion.Minor) : new Version(currentVersion.Major, currentVersion.Minor, currentVersion.Build);
					expectedVersion = expectedVersion.Build < 0 ? new Version(expectedVersion.Major, expectedVersion.Minor) : new Version(expectedVersion.Major, expectedVersion.Minor, expectedVersion.Build);
				}

				// Versions compare by all remaining parts, so "2.1" against "2.1.0" is unequal
				// here (build -1 versus 0) and returns false.
				if (mode == VersionComparisonMode.ExactBuildMatch && currentVersion != expectedVersion)
				{
					return false;
				}

				return compare(currentVersion, expectedVersion);
			}

			return false;
		}
	}

	public sealed class ProcessWrapper : IProcessWrapper
	{
		private readonly Process _process;

		public ProcessWrapper()
		{
			_process = new Process();
		}

		public ProcessWrapper(Process process)
		{
			_process = process;
		}

		public void Dispose()
		{
			_process.Dispose();
		}

		public ProcessStartInfo StartInfo
		{
			set { _process.StartInfo = value; }
		}

		public bool Start()
		{
			return _process.Start();
		}

		public void WaitForExit()
		{
			_process.WaitForExit();
		}

		public bool WaitForExit(TimeSpan timeout)
		{
			// The timeout is passed as whole milliseconds, so 30 seconds becomes 30000.
			return _process.WaitForExit((int) timeout.TotalMilliseconds);
		}

		public int ExitCode => _process.ExitCode;


		public static IProcessWrapper[] GetProcessesByName(string name)
		{
			return Process.GetProcessesByName(name).Select(s => new ProcessWrapper(s)).ToArray();
		}

		public string ProcessName => _process.ProcessName;

		public int Id => _process.Id;

		public void Kill()
		{
			_process.Kill();
		}
	}

	public class ProcessWrapperFactory : IProcessWrapperFactory
	{

		public IProcessWrapper Create()
		{
			return new ProcessWrapper();
		}

		public IProcessWrapper[] GetProcessesByName(string name)
		{
			return ProcessWrapper.GetProcessesByName(name);
		}
	}
}
