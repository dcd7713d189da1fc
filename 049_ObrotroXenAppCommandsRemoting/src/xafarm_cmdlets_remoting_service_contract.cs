/*
 * Sets up the WCF plumbing for remote XenApp command calls, shared by both sides. A static class
 * supplies the net.tcp addresses, binding settings, throttling limits and channel creation. Its
 * DataContract helpers serialize an object into a MemoryStream, and GetStreamChunks cuts that
 * stream into XAStream pieces. The service interfaces below take and return only XAStream. A
 * single reliableSession flag picks both the endpoint and its quotas: the sessionful remoting
 * endpoint gets chunk-sized limits, and the alternate endpoint gets unlimited limits with long
 * timeouts. Callers must pass the same flag when building the binding and the address.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;

using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Security.Principal;

namespace Obrotro.XenApp.Commands.Remoting
{
    #region Data Types

    /// <summary>
    /// One piece of a serialized payload. Data holds at most ChunkSize bytes. InProgress is true
    /// when more pieces of the same payload follow, and false on the last one or only one.
    /// </summary>
    [ DataContract ]
    public class XAStream
    {
        [ DataMember ]
        public bool InProgress { get; set; }
        [ DataMember ]
        public byte[] Data { get; set; }
    }

    #endregion

    #region Service Contract

    /// <summary>
    /// Static settings and helpers used on both sides. The private fields are the only source of
    /// ports, names and limits, so a change here moves client and host together.
    /// </summary>
    public static class RemotingServiceContract
    {
        // Common parameters
        static private int port = 2513;
        /// <summary>
        /// 0x10000 is 65536 bytes. It bounds every chunk in GetStreamChunks and also sets the
        /// reliable-session array and message quotas, so one chunk always fits one message.
        /// </summary>
        static private int chunkSize = 0x10000;
        /// <summary>
        /// The scheme prefix for every URI built below. It has to match the NetTcpBinding returned
        /// by CreateBinding.
        /// </summary>
        static private string binding = "net.tcp";

        // Principle service - doesn't maintain state on the server
        static private string commandsAddress = "XenAppCommands";

        // Sessionful operations - maintain state on the server
        static private string remotingAddress = "XenAppCommandsRemoting";

        // Secondary service - doesn't use sessions
        static private string commandsAltAddress = "XenAppCommandsAlt";

        // Base address common to all addresses
        static private string baseAddress = "Obrotro";

        // Registry key containing settings for XenApp PowerShell commands
        static private string commandsKey = "SOFTWARE\\Obrotro\\XenAppCommands";
        static private string defaultComputerNameValue = "DefaultComputerName";
        static private string mexInterfaces = "MexInterfaces";

        // Throttling
        static private int maxConcurrentCalls = 0x20;
        /// <summary>
        /// Together with the call limit above, this caps the host at 32 concurrent calls and 200
        /// concurrent sessions once CreateThrottlingBehavior is applied.
        /// </summary>
        static private int maxConcurrentSessions = 0xC8;

        public static string CommandsAddress
        {
            get { return commandsAddress; }
        }

        public static string RemotingAddress
        {
            get { return remotingAddress; }
        }

        public static string CommandsAltAddress
        {
            get { return commandsAltAddress; }
        }

        public static EndpointAddress GetRemoteAddress(string server, bool reliableSession)
        {
            return new EndpointAddress(String.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}/{3}/{4}", binding, server, port, baseAddress, reliableSession ? remotingAddress : commandsAltAddress));
        }

        public static Uri BaseAddress
        {
            get { return new Uri(String.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}/{3}", binding, Environment.MachineName, port, baseAddress)); }
        }

        static public string CommandsKey
        {
            get { return commandsKey; }
        }

        static public string DefaultComputerNameValue
        {
            get { return defaultComputerNameValue; }
        }

        static public string MexInterfaces
        {
            get { return mexInterfaces; }
        }

        public static int ChunkSize
        {
            get { return chunkSize; }
        }

        /// <summary>
        /// Returns a fresh NetTcpBinding on each call. Its quotas must line up with the flag passed
        /// to GetRemoteAddress and CreateChannel for the same connection.
        /// </summary>
        public static Binding CreateBinding(bool reliableSession)
        {
            NetTcpBinding tcpBinding = new NetTcpBinding();
            // The reliable session setting decides which set of quotas and timeouts below applies.
            // Mono's NetTcpBinding has no reliable session (null there): the TCP transport session
            // still gives each client its own session.
            if (tcpBinding.ReliableSession != null)
                tcpBinding.ReliableSession.Enabled = reliableSession;

            // In sessionful mode a message carries one chunk. MaxArrayLength is 65536, one Data
            // array, and MaxReceivedMessageSize is 65536 + 2048 = 67584, leaving 2048 bytes for
            // the envelope and the InProgress flag. Raising chunkSize raises both limits with it.
            if (reliableSession)
            {
                tcpBinding.ReaderQuotas.MaxArrayLength = ChunkSize;
                tcpBinding.MaxReceivedMessageSize = ChunkSize + 2048;
            }
            else
            {
                // Without a reliable session, a whole serialized payload may arrive in one
                // message. Array, string and message limits are therefore raised to
                // Int32.MaxValue, and opening, sending and receiving each get 15 minutes before
                // timing out.
                tcpBinding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                tcpBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                tcpBinding.OpenTimeout = TimeSpan.FromMinutes(15);
                tcpBinding.SendTimeout = TimeSpan.FromMinutes(15);
                tcpBinding.ReceiveTimeout = TimeSpan.FromMinutes(15);
            }

            return tcpBinding;
        }

		/// <summary>
		/// Gives a new behavior object on each call. It only takes effect once added to a service
		/// host's behaviors.
		/// </summary>
		public static ServiceThrottlingBehavior CreateThrottlingBehavior()
		{
            return new ServiceThrottlingBehavior { MaxConcurrentCalls = maxConcurrentCalls, MaxConcurrentSessions = maxConcurrentSessions };
		}

        /// <summary>
        /// Passes the same reliableSession flag to both CreateBinding and GetRemoteAddress, so the
        /// quotas always match the endpoint dialed. The impersonation level lets the server act as
        /// the caller on that machine without forwarding the caller's credentials.
        /// </summary>
        public static TService CreateChannel<TService>(string serverName, bool reliableSession)
        {
            ChannelFactory<TService> channelFactory = new ChannelFactory<TService>(CreateBinding(reliableSession), GetRemoteAddress(serverName, reliableSession));

            // Don't delegate user
            channelFactory.Credentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Impersonation;

            // Some operations may return very large object graphs
            if (!reliableSession)
            {
                // Only the non-reliable path lifts the object-graph limit, matching that binding's
                // unlimited quotas. Sessionful messages carry only a chunk's byte array, so the
                // default limit stays.
                foreach (OperationDescription operationDescription in channelFactory.Endpoint.Contract.Operations)
                {
                    DataContractSerializerOperationBehavior dataContractBehavior = operationDescription.Behaviors.Find<DataContractSerializerOperationBehavior>();

                    // An operation that uses another serializer has no
                    // DataContractSerializerOperationBehavior, so Find returns null and that
                    // operation is left unchanged.
                    if (dataContractBehavior != null)
                    {
                        dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                    }
                }
            }

            return channelFactory.CreateChannel();
        }

        /// <summary>
        /// Lazy iterator: nothing runs, not even the seek, until enumeration starts, and each chunk
        /// is read from the shared stream position. The stream must stay open and untouched until
        /// enumeration ends.
        /// </summary>
        public static IEnumerable<XAStream> GetStreamChunks(MemoryStream ms)
        {
            // Needed because SerializeData leaves the position at the end of what it wrote.
            // Without this rewind the first remaining count would be zero.
            ms.Seek(0, SeekOrigin.Begin);

            bool InProgress = false;

            // Runs (Length - 1) / chunkSize + 1 times. Length 150000 gives 149999 / 65536 = 2, so
            // three chunks of 65536, 65536 and 18928 bytes, with InProgress true, true, false.
            // Length 65536 gives one chunk with InProgress false. An empty stream gives -1 / 65536
            // = 0 under integer division, so one chunk with empty Data.
            for (Int32 i = (Int32)((ms.Length - 1) / chunkSize); i >= 0; i--)
            {
                InProgress = false;
                // This local shadows the ChunkSize property and holds the bytes still unread. It
                // is capped to chunkSize below when larger, which is also when InProgress turns
                // true.
                Int32 ChunkSize = (Int32)(ms.Length - ms.Position);
                if (ChunkSize > chunkSize)
                {
                    InProgress = true;
                    ChunkSize = chunkSize;
                }

                byte[] data = new byte[ChunkSize];

                // Reading advances Position, which the remaining count in the next iteration
                // depends on.
                ms.Read(data, 0x0, ChunkSize);

                yield return new XAStream { Data = data, InProgress = InProgress };
            }
        }

        /// <summary>
        /// Rewinds before reading, so the stream may be passed at any position. It must hold a
        /// complete payload, and T must be the type it was serialized as, or ReadObject fails.
        /// </summary>
        public static T DeserializeData<T>(MemoryStream ms)
        {
            DataContractSerializer dc = new DataContractSerializer(typeof(T));
            ms.Seek(0, SeekOrigin.Begin);
            return (T)dc.ReadObject(ms);

        }

        /// <summary>
        /// Returns the stream positioned at its end, and the caller owns it. GetStreamChunks and
        /// DeserializeData both rewind before use, so no seek is needed between calls.
        /// </summary>
        public static MemoryStream SerializeData<T>(T obj)
        {
            DataContractSerializer dc = new DataContractSerializer(typeof(T));
            MemoryStream ms = new MemoryStream();
            dc.WriteObject(ms, obj);
            
            return ms;
        }
    }
    #endregion
}

namespace Obrotro.XenApp.Commands.Remoting
{
    #region Service Contract
    //**********************//
    //  Account Management  //
    //**********************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IAccountTasksService
    {
        /// <summary>
        /// Every contract here requires a session. Each operation takes one XAStream and returns
        /// one, so arguments and results travel as serialized bytes, chunked by GetStreamChunks
        /// when they exceed ChunkSize. CreateBinding's TCP transport supplies a session in both
        /// reliableSession modes.
        /// </summary>
        [OperationContract]
        XAStream GetAccount(XAStream input);
        [OperationContract]
        XAStream GetAccountAuthority(XAStream input);
    }

    //****************************//
    //  Administrator Management  //
    //****************************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IAdministratorTasksService
    {
        [OperationContract]
        XAStream GetAdministrator(XAStream input);
        [OperationContract]
        XAStream SetAdministrator(XAStream input);
        [OperationContract]
        XAStream NewAdministrator(XAStream input);
        [OperationContract]
        XAStream RemoveAdministrator(XAStream input);
        [OperationContract]
        XAStream AddAdministratorPrivilege(XAStream input);
        [OperationContract]
        XAStream RemoveAdministratorPrivilege(XAStream input);
    }

    //*****************//
    //  App Management //
    //*****************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IAppTasksService
    {
        [OperationContract]
        XAStream GetApp(XAStream input);
        /// <summary>
        /// Like every operation here, the signature carries no typed data. The types inside the
        /// XAStream bytes must agree between the code that serializes them and the code that calls
        /// DeserializeData.
        /// </summary>
        [OperationContract]
        XAStream GetAppIcon(XAStream input);
        [OperationContract]
        XAStream GetAppReport(XAStream input);
        [OperationContract]
        XAStream RemoveApp(XAStream input);
        [OperationContract]
        XAStream SetApp(XAStream input);
        [OperationContract]
        XAStream NewApp(XAStream input);
        [OperationContract]
        XAStream AddAppAccount(XAStream input);
        [OperationContract]
        XAStream RemoveAppAccount(XAStream input);
        [OperationContract]
        XAStream AddAppFileType(XAStream input);
        [OperationContract]
        XAStream RemoveAppFileType(XAStream input);
        [OperationContract]
        XAStream AddAppServer(XAStream input);
        [OperationContract]
        XAStream RemoveAppServer(XAStream input);
        [OperationContract]
        XAStream DuplicateApp(XAStream input);
        [OperationContract]
        XAStream GetIcaFile(XAStream input);
        [OperationContract]
        XAStream AddAppWorkerGroup(XAStream input);
        [OperationContract]
        XAStream RemoveAppWorkerGroup(XAStream input);
    }

    //****************************//
    //  Config Log Management  //
    //****************************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IConfigLogTasksService
    {
        [OperationContract]
        XAStream GetConfigurationLog(XAStream input);
        [OperationContract]
        XAStream SetConfigurationLog(XAStream input);
        [OperationContract]
        XAStream TestConfigurationLog(XAStream input);
        [OperationContract]
        XAStream ClearConfigurationLog(XAStream input);
    }

    //********************//
    //  Farm Management  //
    //********************//
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IFarmTasksService
    {
        /// <summary>
        /// Even a contract with a single operation keeps SessionMode.Required, so it counts against
        /// the 200-session throttle like the larger contracts.
        /// </summary>
        [OperationContract]
        XAStream GetFarm(XAStream input);
    }

    //***************************//
    //  File Type Management  //
    //***************************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IFileTypeTasksService
    {
        [OperationContract]
        XAStream GetFileType(XAStream input);
        [OperationContract]
        XAStream UpdateFileType(XAStream input);
    }

    //*********************//
    //  Folder Management  //
    //*********************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IFolderTasksService
    {
        [OperationContract]
        XAStream GetFolder(XAStream input);
        [OperationContract]
        XAStream RemoveFolder(XAStream input);
        [OperationContract]
        XAStream MoveFolder(XAStream input);
        [OperationContract]
        XAStream NewFolder(XAStream input);
        [OperationContract]
        XAStream CopyFolder(XAStream input);
        [OperationContract]
        XAStream RenameFolder(XAStream input);
        [OperationContract]
        XAStream MoveApp(XAStream input);
        [OperationContract]
        XAStream MoveServer(XAStream input);
        [OperationContract]
        XAStream MoveWorkerGroup(XAStream input);
    }

    //***************************//
    //  Load Balancing Management  //
    //***************************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface ILoadEvaluatorTasksService
    {
        [OperationContract]
        XAStream GetLoadEvaluator(XAStream input);
        [OperationContract]
        XAStream SetLoadEvaluator(XAStream input);
        [OperationContract]
        XAStream NewLoadEvaluator(XAStream input);
        [OperationContract]
        XAStream RemoveLoadEvaluator(XAStream input);
        [OperationContract]
        XAStream AttachLoadEvaluator(XAStream input);
        [OperationContract]
        XAStream DuplicateLoadEvaluator(XAStream input);
    }

    //********************//
    //Policy Management  //
    //********************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IPolicyTasksService 
    {
        [OperationContract]
        XAStream GetPolicy(XAStream input);
        [OperationContract]
        XAStream RemovePolicy(XAStream input);
        [OperationContract]
        XAStream NewPolicy(XAStream input);
        [OperationContract]
        XAStream SetPolicy(XAStream input);
        [OperationContract]
        XAStream GetPolicyFilter(XAStream input);
        [OperationContract]
        XAStream SetPolicyFilter(XAStream input);
        [OperationContract]
        XAStream GetPolicyConfiguration(XAStream input);
        [OperationContract]
        XAStream SetPolicyConfiguration(XAStream input);
        [OperationContract]
        XAStream SearchPolicy(XAStream input);
        [OperationContract]
        XAStream GetResultantPolicy(XAStream input);
        [OperationContract]
        XAStream DuplicatePolicy(XAStream input);
    }

    //*************************//
    //  Printer Driver Management  //
    //*************************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IPrinterTasksService
    {
        [OperationContract]
        XAStream UpdatePrinterDriver(XAStream input);
        [OperationContract]
        XAStream GetPrinterDriver(XAStream input);
        [OperationContract]
        XAStream GetAutoReplicatedPrinterDriver(XAStream input);
        [OperationContract]
        XAStream NewAutoReplicatedPrinterDriver(XAStream input);
        [OperationContract]
        XAStream RemoveAutoReplicatedPrinterDriver(XAStream input);
        [OperationContract]
        XAStream ReplicatePrinterDriver(XAStream input);
    }

    //********************//
    //  Server Management  //
    //********************//
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IServerTasksService
    {
        [OperationContract]
        XAStream GetServer(XAStream input);
        [OperationContract]
        XAStream SetServer(XAStream input);
        [OperationContract]
        XAStream RemoveServer(XAStream input);
        [OperationContract]
        XAStream GetServerLoad(XAStream input);
        [OperationContract]
        XAStream GetMemoryOptimization(XAStream input);
        [OperationContract]
        XAStream GetServerHotfix(XAStream input);
    }

    //********************//
    //  Session Management  //
    //********************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface ISessionTasksService
    {
        [OperationContract]
        XAStream GetSession(XAStream input);
        [OperationContract]
        XAStream ConnectSession(XAStream input);
        [OperationContract]
        XAStream DisconnectSession(XAStream input);
        [OperationContract]
        XAStream StopSession(XAStream input);
        [OperationContract]
        XAStream SendSessionMessage(XAStream input);
        [OperationContract]
        XAStream GetClientModule(XAStream input);
        [OperationContract]
        XAStream GetSessionProcess(XAStream input);
        [OperationContract]
        XAStream StopSessionProcess(XAStream input);
        [OperationContract]
        XAStream GetSessionProfile(XAStream input);      
        [OperationContract]
        XAStream GetSessionPrinter(XAStream input);
    }

    //****************************//
    //  Streaming Session management  //
    //****************************//
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IStreamingTasksService
    {
        /// <summary>
        /// Takes the same XAStream in and out as the rest. Its payload is handled with the same
        /// chunk and quota rules, chosen by the reliableSession flag of the channel.
        /// </summary>
        [OperationContract]
        XAStream GetStreamingSession(XAStream input);
    }
    
    //************************//
    //  Worker Group Management  //
    //************************//

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IWorkerGroupTasksService
    {
        [OperationContract]
        XAStream GetWorkerGroup(XAStream input);
        [OperationContract]
        XAStream SetWorkerGroup(XAStream input);
        [OperationContract]
        XAStream NewWorkerGroup(XAStream input);
        [OperationContract]
        XAStream RemoveWorkerGroup(XAStream input);
        [OperationContract]
        XAStream DuplicateWorkerGroup(XAStream input);
        [OperationContract]
        XAStream AddWorkerGroupServer(XAStream input);
        [OperationContract]
        XAStream RemoveWorkerGroupServer(XAStream input);
        [OperationContract]
        XAStream GetWorkerGroupServer(XAStream input);
    }

    //********************//
    //  Zone Management  //
    //********************//
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IZoneTasksService
    {
        /// <summary>
        /// The zone operations share the contract pattern above: one XAStream argument, one
        /// XAStream result, inside a required session.
        /// </summary>
        [OperationContract]
        XAStream GetZone(XAStream input);
        [OperationContract]
        XAStream SetServerZone(XAStream input);
        [OperationContract]
        XAStream GetZoneHosts(XAStream input);
    }
    #endregion
}
