/*
 * Acts as an MMC namespace extension that captures Group Policy editor data for expanded nodes and
 * publishes it through a named-pipe WCF service. Initialize and Destroy keep a process-wide count
 * of live instances. The first Initialize opens the shared service host. The last Destroy closes
 * it, clears the stored nodes and resets the id counter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Console = System.Console;

namespace Obrotro.GroupPolicy.Gui.InteropSnapin
{
    [Guid("DEE7041B-401E-44c3-ACBD-09C1295B2E41")]
    [SnapinIn("Obrotro Interop Extension", "Obrotro Systems", "1.0.0.0")]
    [SnapinImport("{8FC0B739-A0E1-11D1-A7D3-0000F87571E3}", "Namespace")]
    [SnapinImport("{8FC0B73B-A0E1-11D1-A7D3-0000F87571E3}", "Namespace")]
    [ComVisible(true)]
    [SnapinImport("{D37CB93E-0DDC-4204-AA04-C3D70B01A7D8}", "Namespace")]
    [SnapinImport("{BEEE20C8-27BD-47e3-B315-4837E11C5B1A}", "Namespace")]
    public class Snapin : IComponentData
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        static int nextId;
        static ServiceHost _host;
        /// <summary>
        /// Holds the scope item handles this instance has already registered, so re-expanding an
        /// item keeps its first id.
        /// </summary>
        private Dictionary<IntPtr, int> ids = new Dictionary<IntPtr, int>();

        public Snapin()
        {
            System.Diagnostics.Trace.WriteLine("Create InteropSnapin");
        }

        static int _init;

        #region IComponentData implementation

        public void Initialize(object lpConsole)
        {
            System.Diagnostics.Trace.WriteLine("Initializing InteropSnapin");
            // Each Initialize must be matched by one Destroy before the count can fall back to 0
            // and close the host.
            ++_init;
            if (_host == null)
            {
                _host = new ServiceHost(new GpeInfoService());
                _host.AddServiceEndpoint(typeof (IGpeInfoPipe), new NetNamedPipeBinding(), GpeInformation.Uri);
                _host.Open();
            }
        }

        public int Notify(IDataObject lpDataObject, uint aevent, System.IntPtr arg, System.IntPtr param)
        {
            // For example, the first new item expanded gets id 0 and the next gets 1, while
            // expanding the first one again changes nothing; nextId is static, so ids stay unique
            // across instances until the host closes.
            if (aevent == (uint)MMCN.MMCN_EXPAND && !ids.ContainsKey(param))
            {
                System.Diagnostics.Trace.WriteLine("Interop Snapin registering scope node: " + nextId);
                ids[param] = nextId;
                GpeInfoService.RegisterNode(nextId, lpDataObject);

                nextId++;
            }

            // S_FALSE is returned for every notification, handled or not.
            return (int)HResult.S_FALSE;
        }

        public void Destroy()
        {
            --_init;
            if (_init == 0 && _host != null)
            {
                GpeInfoService.ClearNodes();
                _host.Close();
                _host = null;
                nextId = 0;
            }
        }

        public int CreateComponent(out Object ppComponent)
        {
            // No result-pane component is supplied.
            ppComponent = null;
            return (int)HResult.S_FALSE;
        }

        public IDataObject QueryDataObject(int cookie, uint type)
        {
            throw new COMException(null, E_NOTIMPL);
        }

        public void GetDisplayInfo(ref object ResultDataItem)
        {
            throw new COMException(null, E_NOTIMPL);
        }

        public int CompareObjects(IDataObject lpDataObjectA, IDataObject lpDataObjectB)
        {
            throw new COMException(null, E_NOTIMPL);
        }

        #endregion

        #region Registration Logic

        /// <summary>
        /// Runs during COM registration of the assembly and writes MMC entries for every attributed
        /// type in it, not only this class.
        /// </summary>
        [ComRegisterFunction]
        private static void RegisterSnapIn(Type t)
        {
            SnapinRegistrar.Register(t.Assembly);
        }

        [ComUnregisterFunction]
        private static void UnregisterSnapIn(Type t)
        {
            SnapinRegistrar.UnRegister(t.Assembly);
        }

        #endregion
    }
}
