// Stand-in for the CMP runtime: the COM server of a remote session that connects the applications of the session to
// the user's mobile client device, which cannot be had here.
//
// Design: Obrotro.Cmp creates the runtime object with "new ObrotroMobile()"; its coclass (ObrotroMobileClass) finds
// CmpRuntimeServer by type name where this assembly is deployed, and forwards every call to it. One CmpRuntimeServer
// is one COM object, i.e. one connection of one SDK instance; all of them talk to the one runtime of the session,
// CmpRuntime.Current. The runtime holds the session state and the connected MobileClient, the simulated device whose
// display, orientation, viewport, keyboard, buttons, controls, pickers, camera and microphone the SDK drives. A host
// (an application or a test) plays the user: it connects and disconnects the client, locks the session, and acts on
// the device (rotates it, presses a button, pans or zooms the viewport, picks an item), and the runtime raises the
// matching events to every connection. Events are delivered after the call that caused them returns, as COM delivers
// them to a single-threaded apartment: posted to the synchronisation context that was current when the handler was
// advised, else to a queue of the connection's own.
using System;
using System.Collections.Generic;
using Obrotro.Cmp.Interop;

namespace Obrotro.Stubs.CmpRuntime
{
    /// <summary>
    /// The CMP runtime of this session.
    /// </summary>
    public sealed class CmpRuntime
    {
        private static readonly CmpRuntime current = new CmpRuntime();

        private readonly object sync = new object();
        private readonly List<WeakReference<CmpRuntimeServer>> connections = new List<WeakReference<CmpRuntimeServer>>();
        private readonly HashSet<uint> registeredProcesses = new HashSet<uint>();
        private MobileClient client;
        private CMP_SESSION_STATE state = CMP_SESSION_STATE.CMP_SESSION_STATE_INITIAL;
        private long nextCaptureId = 1;

        private CmpRuntime()
        {
        }

        /// <summary>
        /// Gets the runtime of this session.
        /// </summary>
        public static CmpRuntime Current
        {
            get { return current; }
        }

        /// <summary>
        /// Gets the mobile client that is connected to the session, or null.
        /// </summary>
        public MobileClient Client
        {
            get { lock (this.sync) { return this.client; } }
        }

        internal object Sync
        {
            get { return this.sync; }
        }

        internal CMP_SESSION_STATE State
        {
            get { lock (this.sync) { return this.state; } }
        }

        /// <summary>
        /// Connects a mobile client to the session (the user connects from the device); the applications are told with
        /// SessionStateChanged(CONNECTED).
        /// </summary>
        public void Connect(MobileClient mobileClient)
        {
            if (mobileClient == null)
            {
                throw new ArgumentNullException("mobileClient");
            }

            lock (this.sync)
            {
                if (this.client != null)
                {
                    throw new InvalidOperationException("A mobile client is already connected to the session.");
                }

                this.client = mobileClient;
                mobileClient.Runtime = this;
                this.state = CMP_SESSION_STATE.CMP_SESSION_STATE_CONNECTED;
            }

            this.Raise(sink => sink.SessionStateChanged(CMP_SESSION_STATE.CMP_SESSION_STATE_CONNECTED));
        }

        /// <summary>
        /// Disconnects the mobile client; the session stays, without a device, until a client connects again.
        /// </summary>
        public void Disconnect()
        {
            lock (this.sync)
            {
                if (this.client == null)
                {
                    return;
                }

                this.client.Runtime = null;
                this.client = null;
                this.state = CMP_SESSION_STATE.CMP_SESSION_STATE_DISCONNECTED;
            }

            this.Raise(sink => sink.SessionStateChanged(CMP_SESSION_STATE.CMP_SESSION_STATE_DISCONNECTED));
        }

        /// <summary>
        /// Locks the session (the user locks the desktop of the session).
        /// </summary>
        public void Lock()
        {
            this.ChangeState(CMP_SESSION_STATE.CMP_SESSION_STATE_LOCKED);
        }

        /// <summary>
        /// Unlocks the session.
        /// </summary>
        public void Unlock()
        {
            this.ChangeState(CMP_SESSION_STATE.CMP_SESSION_STATE_UNLOCKED);
        }

        private void ChangeState(CMP_SESSION_STATE newState)
        {
            lock (this.sync)
            {
                if (this.client == null)
                {
                    throw new InvalidOperationException("No mobile client is connected to the session.");
                }

                this.state = newState;
            }

            this.Raise(sink => sink.SessionStateChanged(newState));
        }

        internal void AddConnection(CmpRuntimeServer server)
        {
            lock (this.sync)
            {
                this.connections.RemoveAll(reference => !reference.TryGetTarget(out CmpRuntimeServer unused));
                this.connections.Add(new WeakReference<CmpRuntimeServer>(server));
            }
        }

        internal void RegisterProcess(uint processId)
        {
            lock (this.sync)
            {
                this.registeredProcesses.Add(processId);
            }
        }

        internal bool UnregisterProcess(uint processId)
        {
            lock (this.sync)
            {
                return this.registeredProcesses.Remove(processId);
            }
        }

        internal bool IsProcessRegistered(uint processId)
        {
            lock (this.sync)
            {
                return this.registeredProcesses.Contains(processId);
            }
        }

        internal long NextCaptureId()
        {
            lock (this.sync)
            {
                return this.nextCaptureId++;
            }
        }

        /// <summary>
        /// Raises an event to every connection of the session.
        /// </summary>
        internal void Raise(Action<ICMPEvents> raise)
        {
            List<CmpRuntimeServer> targets = new List<CmpRuntimeServer>();
            lock (this.sync)
            {
                foreach (WeakReference<CmpRuntimeServer> reference in this.connections)
                {
                    if (reference.TryGetTarget(out CmpRuntimeServer server))
                    {
                        targets.Add(server);
                    }
                }
            }

            foreach (CmpRuntimeServer server in targets)
            {
                server.Raise(raise);
            }
        }
    }
}
