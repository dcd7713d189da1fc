/*
 * Runs the remoting service as an external process for the tests that share this fixture. The
 * constructor launches start-service.sh under setsid, which gives it a process group of its own.
 * It then polls port 2513 on the loopback address every 250 ms. If the process exits or 60 seconds
 * pass first, it throws with everything the process printed. The script writes its process-group
 * id to service.pgid, and Dispose reads that file to terminate the whole group.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Obrotro.XenApp.Commands.Remoting;

namespace Remoting.Tests
{
    /// <summary>
    /// Starts the remoting service through start-service.sh (`mono Obrotro.XenApp.Commands.Remoting.exe console`)
    /// and waits until it listens on port 2513; stops it with its process group.
    /// </summary>
    public sealed class RemotingServiceFixture : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// The output and error handlers run on thread-pool threads, so every append is done under
        /// a lock.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();
        private readonly string groupFile;

        public RemotingServiceFixture()
        {
            // CodeBase: xunit runs a shadow copy of the assemblies, away from start-service.sh.
            string exe = new Uri(typeof(RemotingClient).Assembly.CodeBase).LocalPath;
            string folder = Path.GetDirectoryName(exe);
            this.groupFile = Path.Combine(folder, "service.pgid");
            // Removing a leftover file keeps Dispose from killing a process group left over from
            // an earlier run; File.Delete does nothing when the file is absent.
            File.Delete(this.groupFile);
            // The group-file path and the assembly path are quoted, so paths that contain spaces
            // reach the script as single arguments.
            ProcessStartInfo start = new ProcessStartInfo("setsid", "-w sh start-service.sh \"" + this.groupFile + "\" \"" + exe + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.WorkingDirectory = folder;
            this.process = Process.Start(start);
            this.process.OutputDataReceived += (s, e) => { lock (this.output) this.output.AppendLine(e.Data); };
            this.process.ErrorDataReceived += (s, e) => { lock (this.output) this.output.AppendLine(e.Data); };
            // Asynchronous reads keep the child's output pipes drained, so a full buffer cannot
            // block it.
            this.process.BeginOutputReadLine();
            this.process.BeginErrorReadLine();
            DateTime deadline = DateTime.UtcNow.AddSeconds(60);
            while (!Listening())
            {
                // HasExited ends the wait as soon as the script fails, instead of waiting out the
                // whole minute.
                if (this.process.HasExited || DateTime.UtcNow > deadline)
                    throw new InvalidOperationException("the remoting service did not start listening on port 2513: " + this.output);
                Thread.Sleep(250);
            }
        }

        private static bool Listening()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // A refused connection raises SocketException and counts as not yet listening;
                    // any other exception propagates.
                    client.Connect("127.0.0.1", 2513);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // start-service.sh leads its own process group (setsid): end the whole group (xvfb-run, Xvfb, mono).
            if (File.Exists(this.groupFile))
            {
                // A negative id makes kill target the process group, and "--" stops that id being
                // parsed as an option; Trim removes the trailing newline from the file.
                using (Process kill = Process.Start("kill", "-TERM -- -" + File.ReadAllText(this.groupFile).Trim()))
                {
                    kill.WaitForExit();
                }
            }
            // Waits at most ten seconds for setsid to return and does not throw if that time runs
            // out.
            this.process.WaitForExit(10000);
            this.process.Dispose();
        }
    }
}
