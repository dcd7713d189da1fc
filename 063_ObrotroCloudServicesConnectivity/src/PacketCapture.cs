/*
 * Drives the Windows pktmon tool to record network traffic around a block of work.
 * StartPacketCapture creates a folder under the common application data directory named with a
 * second-resolution timestamp and starts capture to capture.etl inside it. StopPacketCapture ends
 * the capture, and ConvertPacketCapture turns the .etl file at the path returned by start into
 * pcap, so callers use them in that order. Each step goes through RunPktmonCommand and rethrows
 * failures with a step-specific message.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI
{
    /// <summary>
    /// Captures packets using pktmon.exe.
    /// </summary>
    internal class PacketCapture
    {
        private const string pktmonPathFor64BitBinary = $@"C:\Windows\System32\PktMon.exe";
        /// <summary>
        /// A 32-bit process on 64-bit Windows is redirected away from System32, and the Sysnative
        /// alias reaches the native binary.
        /// </summary>
        private const string pktmonPathFor32BitBinary = $@"C:\Windows\Sysnative\PktMon.exe";
        private const string capturesBaseDir = @"Obrotro\Captures";

        private readonly Action<string> _debugLog;

        public PacketCapture(Action<string> debugLog)
        {
            _debugLog = debugLog;
        }

        private string PktmonPath => Environment.Is64BitProcess
            ? pktmonPathFor64BitBinary
            : pktmonPathFor32BitBinary;

        /// <summary>
        /// Runs synchronously until pktmon exits, throwing on a launch failure or a nonzero exit
        /// code; on success the output goes to the debug log.
        /// </summary>
        private void RunPktmonCommand(string command, string args = "")
        {
            var cmd = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = PktmonPath,
                    Arguments = $"{command} {args}",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                }
            };
            using (cmd)
            {
                try
                {
                    cmd.Start();
                    cmd.WaitForExit();
                }
                catch (Exception e)
                {
                    throw new Exception($"Failed to run pktmon {command} {args}: {e}");
                }
                // Both redirected streams are read only after exit, for the error message or the
                // debug log.
                if (cmd.ExitCode != 0)
                {
                    throw new Exception($"Failed to run pktmon {command} {args}, got exit code {cmd.ExitCode}, output: {cmd.StandardError.ReadToEnd()} {cmd.StandardOutput.ReadToEnd()}");
                }
                _debugLog($"Successfully ran pktmon {command} {args}, output: {cmd.StandardError.ReadToEnd()} {cmd.StandardOutput.ReadToEnd()}");
            }
        }

        /// <summary>
        /// Starts capturing packets to a file in the local captures folder.
        /// </summary>
        /// <returns>Path to the file that packets are being captured to.</returns>
        public string StartPacketCapture()
        {
            try
            {
                var basePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string dir = Path.Combine(basePath,
                    capturesBaseDir, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
                Directory.CreateDirectory(dir);
                string path = Path.Combine(dir, $"capture.etl");
                // The capture is limited to network adapter components, and each packet is
                // truncated to 512 bytes.
                RunPktmonCommand("start", $"--capture --comp nics --pkt-size 512 --file-name \"{path}\"");
                _debugLog("Started pktmon packet capture");
                return path;
            }
            catch (Exception ex)
            {
                throw new Exception($"Failed to start packet capture: {ex.Message}");
            }
        }

        /// <summary>
        /// Stops packet capture.
        /// </summary>
        public void StopPacketCapture()
        {
            try
            {
                RunPktmonCommand("stop");
                _debugLog("Stopped pktmon packet capture");
            }
            catch (Exception ex)
            {
                // A failed stop may leave pktmon capturing, so the message tells the user to stop
                // it by hand.
                throw new Exception($"FAILED TO STOP PACKET CAPTURE: {ex.Message}. Please ensure pktmon packet capture is not running and manually stop it if needed.");
            }
        }

        /// <summary>
        /// Converts an .etl packet capture into an equivalent .pcap file.
        /// </summary>
        public void ConvertPacketCapture(string capturePath)
        {
            try
            {
                // The path is quoted because the common application data folder may contain
                // spaces.
                RunPktmonCommand("etl2pcap", $"\"{capturePath}\"");
            }
            catch (Exception ex)
            {
                throw new Exception($"Failed to convert packet capture into pcap: {ex.Message}");
            }
        }
    }
}
