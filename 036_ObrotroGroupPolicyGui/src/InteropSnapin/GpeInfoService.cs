/*
 * Captures Group Policy editor details for each expanded scope node and serves them over WCF.
 * RegisterNode, called by the snap-in, turns a node's COM data object into an IGPEInformation and
 * copies its name, type, hint and paths into a GpeInformation. That GpeInformation is kept in a
 * static dictionary under the node id. GetInformation looks the entry up later, and ClearNodes
 * empties the dictionary when the host shuts down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.IO;

namespace Obrotro.GroupPolicy.Gui.InteropSnapin
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	internal class GpeInfoService : IGpeInfoPipe
	{
		/// <summary>
		/// Maps each node id to the details captured when that node was first expanded; registering
		/// an id again replaces its earlier entry.
		/// </summary>
		private static Dictionary<int, GpeInformation> _nodes = new Dictionary<int, GpeInformation>();

		public static void RegisterNode(int id, IDataObject dataObject)
		{
			_nodes[id] = ReadGpeData(dataObject);
		}

		public static void ClearNodes()
		{
			_nodes.Clear();
		}

		public GpeInformation GetInformation(int nodeId)
		{
			// An unknown id raises KeyNotFoundException, which is traced and then rethrown to the
			// service caller.
			try { return _nodes[nodeId]; }
			catch (Exception e)
			{
				Trace.WriteLine(e);
				throw;
			}
		}

		private static GpeInformation ReadGpeData(IDataObject dataObject)
		{
			// Extract the IGPEInformation from the data object
			Guid iid = typeof(IGPEInformation).GUID;
			IntPtr pGpeInfo = IntPtr.Zero;
			try
			{
				// Asks the data object's IUnknown for IGPEInformation; a failing HRESULT becomes
				// an exception, and the reference that QueryInterface added is released in the
				// finally block.
				Marshal.ThrowExceptionForHR(Marshal.QueryInterface(Marshal.GetIUnknownForObject(dataObject), ref iid, out pGpeInfo));
				IGPEInformation info = Marshal.GetObjectForIUnknown(pGpeInfo) as IGPEInformation;

				return ReadFromIGpeInformation(info);
			}
			finally
			{
				if (pGpeInfo != IntPtr.Zero)
				{
					Marshal.Release(pGpeInfo);
				}
			}
		}

		private static GpeInformation ReadFromIGpeInformation(IGPEInformation info)
		{
            const int MAX_PATH = 255;

			IntPtr buffer = Marshal.AllocHGlobal(2 * MAX_PATH);
			try
			{
				// The buffer holds 255 UTF-16 characters (510 bytes) and is reused for every
				// string read below, each read overwriting the one before.
				Marshal.ThrowExceptionForHR(info.GetFileSysPath(GpoSection.Root, buffer, MAX_PATH));
				string fsPath = Marshal.PtrToStringUni(buffer);

				if (fsPath == null) throw new InvalidOperationException();

				// See: http://support.microsoft.com/kb/555058/en-us
				var revision = NativeMethods.GetPrivateProfileIntW("General", "Version", 0, Path.Combine(fsPath, "gpt.ini"));

				// A Version of 0 in the GPO's gpt.ini triggers this branch, and so does a missing
				// file or key, since 0 is the default. It makes two PolicyChanged calls that pass
				// one freshly generated GUID as both GUID arguments and differ only in the second
				// flag.
				if (revision == 0)
				{
					byte[] guid = Guid.NewGuid().ToByteArray();
					IntPtr outputGuid = IntPtr.Zero;
					try
					{
						outputGuid = Marshal.AllocHGlobal(guid.Length);
						Marshal.Copy(guid, 0, outputGuid, guid.Length);
					
						info.PolicyChanged(true, true, outputGuid, outputGuid);
						info.PolicyChanged(true, false, outputGuid, outputGuid);
					}
					finally
					{
						if (outputGuid != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(outputGuid);
							outputGuid = IntPtr.Zero;
						}
					}
				}

				var gpeInfo = new GpeInformation();
				gpeInfo.GpoType = info.GetType();
				gpeInfo.Hint = info.GetHint();

				Marshal.ThrowExceptionForHR(info.GetName(buffer, MAX_PATH));
				gpeInfo.Name = Marshal.PtrToStringUni(buffer);

				Marshal.ThrowExceptionForHR(info.GetDisplayName(buffer, MAX_PATH));
				gpeInfo.DisplayName = Marshal.PtrToStringUni(buffer);

				Marshal.ThrowExceptionForHR(info.GetDSPath(GpoSection.Root, buffer, MAX_PATH));
				gpeInfo.DSPathRoot = Marshal.PtrToStringUni(buffer);

				Marshal.ThrowExceptionForHR(info.GetDSPath(GpoSection.User, buffer, MAX_PATH));
				gpeInfo.DSPathUser = Marshal.PtrToStringUni(buffer);

				Marshal.ThrowExceptionForHR(info.GetDSPath(GpoSection.Machine, buffer, MAX_PATH));
				gpeInfo.DSPathMachine = Marshal.PtrToStringUni(buffer);

				Marshal.ThrowExceptionForHR(info.GetFileSysPath(GpoSection.Root, buffer, MAX_PATH));
				gpeInfo.FileSysPathRoot = Marshal.PtrToStringUni(buffer);

				Marshal.ThrowExceptionForHR(info.GetFileSysPath(GpoSection.User, buffer, MAX_PATH));
				gpeInfo.FileSysPathUser = Marshal.PtrToStringUni(buffer);

				// Local user and local group GPOs skip the machine GetFileSysPath call and get an
				// empty machine path instead.
				if (gpeInfo.GpoType != GpoType.LocalUser && gpeInfo.GpoType != GpoType.LocalGroup)
				{
					Marshal.ThrowExceptionForHR(info.GetFileSysPath(GpoSection.Machine, buffer, MAX_PATH));
					gpeInfo.FileSysPathMachine = Marshal.PtrToStringUni(buffer);
				}
				else
				{
					gpeInfo.FileSysPathMachine = string.Empty;
				}
				return gpeInfo;
			}
			finally
			{
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
		}
	}
}
