/*
 * Hosts XenApp farm commands over WCF and passes each remote call, in chunks, to a CommandsService
 * method. Two static factories open ServiceHosts. One hosts RemotingService, whose operations
 * exchange XAStream chunks. The other hosts CommandsService itself on an alternate and a primary
 * address. Every operation method goes through InvokeCommand, which gathers request chunks in
 * InputBuffer, deserializes the parameters when the last chunk arrives, runs the command, and then
 * returns the serialized result one chunk per call. Because the service is per-session, all
 * operations of one client session share those buffers and the reply enumerator, so a client must
 * finish one command's exchange before starting another.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Xml.Serialization;
using System.IO;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Commands.Remoting;

namespace Obrotro.XenApp.Commands.Remoting
{
    /// <summary>
    /// One instance serves each client session, which is what lets InputBuffer, OutputBuffer and
    /// OutputChunks carry a chunked exchange across separate calls; with a new instance per call,
    /// the gathered chunks would be lost between calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class RemotingService : IDisposable, IAppTasksService, IAccountTasksService, IAdministratorTasksService,
        IConfigLogTasksService, IPolicyTasksService, ISessionTasksService, IStreamingTasksService, IWorkerGroupTasksService,
        IFileTypeTasksService, ILoadEvaluatorTasksService, IPrinterTasksService, IZoneTasksService, IFolderTasksService,
        IFarmTasksService, IServerTasksService
    {
        /// <summary>
        /// Created with the instance and again after each reply. It collects request chunks until
        /// the final one arrives, so Dispose can use it without a null check.
        /// </summary>
        private MemoryStream InputBuffer = new MemoryStream();
        /// <summary>
        /// Holds the serialized result of the current command while its chunks are handed out. It
        /// is closed after the last chunk but the field is not cleared, so it is null only until
        /// the first command on this instance has been run.
        /// </summary>
        private MemoryStream OutputBuffer;
        /// <summary>
        /// Enumerator over the reply chunks of the current command. It is set by the call that runs
        /// the command and stays set until the call that returns a chunk whose InProgress is false.
        /// </summary>
        private IEnumerator<XAStream> OutputChunks;

        /// <summary>
        /// Builds and opens the host for the chunked RemotingService contracts at the shared base
        /// address, and returns it already open, so the caller owns closing it. The binding is made
        /// with its reliableSession argument set to true, and one binding instance and one address
        /// serve every contract endpoint that AddServiceEndpoints registers.
        /// </summary>
        public static ServiceHost CreateRemotingServiceHost()
        {
            ServiceHost host = new ServiceHost(typeof(RemotingService), new Uri[] { RemotingServiceContract.BaseAddress });
            // Operations run under the calling client's Windows identity, so the farm commands are
            // carried out with the caller's rights rather than the service account's.
            host.Authorization.ImpersonateCallerForAllOperations = true;
            // The throttling settings come from RemotingServiceContract. They are added before
            // Open because changes to a ServiceHost description made after opening are not
            // applied.
            host.Description.Behaviors.Add(RemotingServiceContract.CreateThrottlingBehavior());
            Binding binding = RemotingServiceContract.CreateBinding(true);
            string address = RemotingServiceContract.RemotingAddress;
            // IFarmTasksService is passed only so that its assembly can be searched. The endpoint
            // contracts are RemotingService's own interfaces whose names also exist in that
            // assembly under the Remoting namespace, which leaves out IDisposable unless the
            // assembly holds a type of that name there.
            AddServiceEndpoints<IFarmTasksService, RemotingService>(host, binding, address, "Obrotro.XenApp.Commands.Remoting");
            // Opening here means that any endpoint or binding error surfaces from this factory as
            // an exception, before a host is returned.
            host.Open();
            return host;
        }

        /// <summary>
        /// Builds and opens a host that exposes CommandsService directly, with no chunking through
        /// InvokeCommand, on two addresses: the alternate address without a reliable session and
        /// the primary address with one. Impersonation and throttling are set up the same way as
        /// for the remoting host.
        /// </summary>
        public static ServiceHost CreateCommandsServiceHost()
        {
            ServiceHost host = new ServiceHost(typeof(CommandsService), new Uri[] { RemotingServiceContract.BaseAddress });
            host.Authorization.ImpersonateCallerForAllOperations = true;
            host.Description.Behaviors.Add(RemotingServiceContract.CreateThrottlingBehavior());
            // The endpoints at the alternate address are added first, so they are the ones the
            // following loop walks.
            AddCommandsServiceEndpoint(host, RemotingServiceContract.CommandsAltAddress, false);
            // Walks every operation of every endpoint added so far and raises the
            // DataContractSerializer limit on the number of objects in one message to
            // int.MaxValue, so that large object graphs in command results are not rejected by
            // that limit.
            foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
            {
                foreach (OperationDescription operation in endpoint.Contract.Operations)
                {
                    DataContractSerializerOperationBehavior behavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                    // Find returns null for an operation that has no
                    // DataContractSerializerOperationBehavior, such as one set up for another
                    // serializer, and that operation is left unchanged.
                    if (behavior != null)
                    {
                        behavior.MaxItemsInObjectGraph = int.MaxValue;
                    }
                }
            }
            // Added after the loop, so the loop has not visited these endpoints. reliableSession
            // is true here, as it is for the remoting host.
            AddCommandsServiceEndpoint(host, RemotingServiceContract.CommandsAddress, true);
            host.Open();
            return host;
        }

        /// <summary>
        /// Registers the CommandsService contracts at one address, with a binding built for that
        /// address's reliable-session choice. Each call creates its own Binding, so the two
        /// addresses do not share a binding object. Contract names are matched in the
        /// Obrotro.XenApp.Service namespace of the assembly that defines IFarmTasks.
        /// </summary>
        private static void AddCommandsServiceEndpoint(ServiceHost host, string address, bool reliableSession)
        {
            Binding binding = RemotingServiceContract.CreateBinding(reliableSession);
            AddServiceEndpoints<IFarmTasks, CommandsService>(host, binding, address, "Obrotro.XenApp.Service");
        }

        /// <summary>
        /// Adds one endpoint for each interface of TService whose simple name, prefixed with ns,
        /// names a type in TTask's assembly; TTask itself serves only to choose that assembly. For
        /// example, with ns "Obrotro.XenApp.Commands.Remoting" and RemotingService,
        /// IZoneTasksService becomes "Obrotro.XenApp.Commands.Remoting.IZoneTasksService" and gets
        /// an endpoint if the assembly has that type. IDisposable becomes
        /// "Obrotro.XenApp.Commands.Remoting.IDisposable" and is not found there. All endpoints
        /// share the given binding and address.
        /// </summary>
        private static void AddServiceEndpoints<TTask, TService>(ServiceHost host, Binding binding, string address, string ns)
        {
            LocalTrace.Instance.LogInfoMsg("Adding WCF commands endpoints");
            Assembly taskAssembly = Assembly.GetAssembly(typeof(TTask));
            // GetInterfaces returns every interface TService implements, including those inherited
            // through other interfaces, so those are tested too. Its order is not specified, so
            // the order of the endpoints is not fixed.
            foreach (Type contract in typeof(TService).GetInterfaces())
            {
                // Uses contract.Name, the name without its namespace, so only the interface's
                // simple name matters here, not the namespace it is declared in.
                string contractName = ns + "." + contract.Name;
                LocalTrace.Instance.TraceMsg("Processing " + contractName);
                // throwOnError is false, so a missing name gives null instead of an exception.
                // ignoreCase is true, so a type whose name differs only in letter case still
                // matches.
                Type taskContract = taskAssembly.GetType(contractName, false, true);
                if (taskContract != null)
                {
                    LocalTrace.Instance.TraceMsg("Adding " + contractName);
                    // The endpoint uses the interface from TService, not the type found in the
                    // assembly; the lookup only decides whether the interface is exposed.
                    host.AddServiceEndpoint(contract, binding, address);
                }
            }
        }

        /// <summary>
        /// Runs one step of a chunked exchange for any command. TService is the object the command
        /// runs on, TInput is the type the gathered request bytes must deserialize into, and
        /// TOutput is the result type, whose parameterless constructor is needed for the
        /// access-denied reply. A command takes two phases over several calls. While the client
        /// sends chunks marked InProgress, each gets back a fresh XAStream with only InProgress
        /// set. The chunk not marked InProgress completes the request, and that same call runs the
        /// command and returns the first reply chunk. The client then keeps calling until a reply
        /// chunk with InProgress false arrives.
        /// </summary>
        public XAStream InvokeCommand<TService, TInput, TOutput>(TService service, XAStream input, Func<TService, TInput, TOutput> method)
            where TInput : TaskParams
            where TOutput : TaskResults, new()
        {
            // A null OutputChunks means the request is still being received. OutputChunks is
            // assigned below and cleared once the last reply chunk is sent, so while a reply is
            // being handed out, each call only advances that reply and does not read its input.
            if (OutputChunks == null)
            {
                // A chunk with null Data adds nothing but still counts: if it is the final chunk,
                // the bytes gathered from earlier chunks are deserialized.
                if (input.Data != null)
                {
                    // Chunks are appended in call order, so the client must send them in order;
                    // the buffer grows across calls until the final chunk.
                    InputBuffer.Write(input.Data, 0, input.Data.Length);
                }
                // Example: a request sent as three chunks, the first two marked InProgress, gets
                // two pending replies. The third call deserializes the bytes of all three chunks
                // and runs the command. If the result splits into two chunks, that call returns
                // the first one, marked InProgress. A fourth call returns the second and resets
                // the state, so four calls carry the whole command.
                if (input.InProgress)
                {
                    XAStream pending = new XAStream();
                    pending.InProgress = true;
                    return pending;
                }
                // If DeserializeData throws, the method exits before InputBuffer is closed or
                // OutputChunks is set, so the gathered bytes stay in InputBuffer and the next
                // chunk on this session is appended after them.
                TInput parameters = RemotingServiceContract.DeserializeData<TInput>(InputBuffer);
                // Closed once parsed. A new buffer is made only after the last reply chunk, which
                // matches the branch above being skipped while a reply is being handed out.
                InputBuffer.Close();
                TOutput results;
                // When IsImaNetInitialized returns false, the command is not called at all. The
                // client instead gets a TOutput built with its parameterless constructor, whose
                // ErrorItems hold the access-denied item from ErrorHandler, and this comes back
                // through the same chunking as a normal result.
                if (!CommandsService.IsImaNetInitialized())
                {
                    results = new TOutput();
                    results.ErrorItems = ErrorHandler.GetAccessDeniedErrorItem();
                }
                else
                {
                    // method receives the service instance that the calling operation created, so
                    // each command runs on a CommandsService made for that call.
                    results = method(service, parameters);
                }
                // The full result is serialized at once into OutputBuffer, which is kept in a
                // field so it can be closed once the last chunk is out.
                OutputBuffer = RemotingServiceContract.SerializeData<TOutput>(results);
                OutputChunks = RemotingServiceContract.GetStreamChunks(OutputBuffer).GetEnumerator();
            }
            // The return value of MoveNext is not checked. The end of the reply is recognized only
            // by a chunk whose InProgress is false, so GetStreamChunks must mark its last chunk
            // that way.
            OutputChunks.MoveNext();
            XAStream chunk = OutputChunks.Current;
            // On the last chunk, the state goes back to that of a new instance: no reply in
            // progress and an empty, open InputBuffer. Until then, every call on this session,
            // from any operation, is answered with the next chunk of this reply.
            if (!chunk.InProgress)
            {
                OutputBuffer.Close();
                OutputChunks = null;
                InputBuffer = new MemoryStream();
            }
            return chunk;
        }

        /// <summary>
        /// Releases the two streams only when called from Dispose(). From the finalizer, disposing
        /// is false and the streams are left alone, because other managed objects may already have
        /// been finalized by then. OutputBuffer is checked because it stays null until the first
        /// reply is built.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InputBuffer may already be closed here, between a request's last chunk and its
                // last reply chunk; disposing a closed MemoryStream again does nothing more.
                InputBuffer.Dispose();
                if (OutputBuffer != null)
                {
                    OutputBuffer.Dispose();
                }
            }
        }

        /// <summary>
        /// WCF calls this for an IDisposable service instance when it releases the instance, which
        /// for this per-session service is at the end of the session. Suppressing finalization
        /// afterwards skips the finalizer, whose work is then already done.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose was never called. It passes false, so it touches no streams.
        /// </summary>
        ~RemotingService()
        {
            Dispose(false);
        }

        #region XenApp Commands Service implementation

        /// <summary>
        /// Each operation below has the same shape: it requires impersonation, builds a new
        /// CommandsService, and hands InvokeCommand a delegate that calls the CommandsService
        /// method of the same name. Only the method name and the parameter and result types differ.
        /// GetApp names the service type with its full namespace; the others use the short name.
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetApp(XAStream input) 
        {
            // The operation keeps no state of its own; all chunk state lives in the instance
            // fields. So if another command's reply was left unfinished on this session, GetApp
            // gets back the rest of that reply instead.
            return InvokeCommand<Obrotro.XenApp.Service.CommandsService, GetAppParams, GetAppResults>(
                new Obrotro.XenApp.Service.CommandsService(), input,
                delegate(Obrotro.XenApp.Service.CommandsService service, GetAppParams p)
                { return service.GetApp(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetAppIcon(XAStream input) 
        {
            // Reads the same GetAppParams as GetApp but replies with GetAppIconResults, so the
            // client reuses its GetApp request type and deserializes the reply as
            // GetAppIconResults.
            return InvokeCommand<CommandsService, GetAppParams, GetAppIconResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetAppParams p)
                { return service.GetAppIcon(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetAppReport(XAStream input) 
        {
            // Same input type again, with GetAppReportResults as the reply type.
            return InvokeCommand<CommandsService, GetAppParams, GetAppReportResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetAppParams p)
                { return service.GetAppReport(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveApp(XAStream input) 
        {
            // The app-changing operations from here through DuplicateApp all take AppTaskParams
            // and reply with the base TaskResults type, so the client learns the outcome only from
            // what TaskResults carries, such as ErrorItems.
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.RemoveApp(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetApp(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.SetApp(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream NewApp(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.NewApp(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream AddAppAccount(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.AddAppAccount(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveAppAccount(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.RemoveAppAccount(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream AddAppFileType(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.AddAppFileType(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveAppFileType(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.RemoveAppFileType(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream AddAppServer(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.AddAppServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveAppServer(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.RemoveAppServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream DuplicateApp(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.DuplicateApp(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetIcaFile(XAStream input) 
        {
            // Has its own parameter and result types, unlike the app-changing operations around
            // it.
            return InvokeCommand<CommandsService, GetIcaFileParams, GetIcaFileResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetIcaFileParams p)
                { return service.GetIcaFile(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream AddAppWorkerGroup(XAStream input) 
        {
            // Back to AppTaskParams and TaskResults, the same pair that AddAppServer uses.
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.AddAppWorkerGroup(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveAppWorkerGroup(XAStream input) 
        {
            return InvokeCommand<CommandsService, AppTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AppTaskParams p)
                { return service.RemoveAppWorkerGroup(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetAccount(XAStream input) 
        {
            // Each account query has its own parameter and result pair.
            return InvokeCommand<CommandsService, GetAccountParams, GetAccountResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetAccountParams p)
                { return service.GetAccount(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetAccountAuthority(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetAccountAuthorityParams, GetAccountAuthorityResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetAccountAuthorityParams p)
                { return service.GetAccountAuthority(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetAdministrator(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetAdministratorParams, GetAdministratorResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetAdministratorParams p)
                { return service.GetAdministrator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetAdministrator(XAStream input) 
        {
            // SetAdministrator, NewAdministrator and RemoveAdministrator share
            // AdministratorTaskParams; the privilege operations below use
            // AdministratorPrivilegeParams instead.
            return InvokeCommand<CommandsService, AdministratorTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AdministratorTaskParams p)
                { return service.SetAdministrator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream NewAdministrator(XAStream input) 
        {
            return InvokeCommand<CommandsService, AdministratorTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AdministratorTaskParams p)
                { return service.NewAdministrator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveAdministrator(XAStream input) 
        {
            return InvokeCommand<CommandsService, AdministratorTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AdministratorTaskParams p)
                { return service.RemoveAdministrator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream AddAdministratorPrivilege(XAStream input) 
        {
            return InvokeCommand<CommandsService, AdministratorPrivilegeParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AdministratorPrivilegeParams p)
                { return service.AddAdministratorPrivilege(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveAdministratorPrivilege(XAStream input) 
        {
            return InvokeCommand<CommandsService, AdministratorPrivilegeParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AdministratorPrivilegeParams p)
                { return service.RemoveAdministratorPrivilege(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetConfigurationLog(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetConfigurationLogParams, GetConfigurationLogResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetConfigurationLogParams p)
                { return service.GetConfigurationLog(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetConfigurationLog(XAStream input) 
        {
            // Setting the log takes its own SetConfigurationLogParams, while testing and clearing
            // below share ConfigurationLogTaskParams.
            return InvokeCommand<CommandsService, SetConfigurationLogParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, SetConfigurationLogParams p)
                { return service.SetConfigurationLog(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream TestConfigurationLog(XAStream input) 
        {
            return InvokeCommand<CommandsService, ConfigurationLogTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ConfigurationLogTaskParams p)
                { return service.TestConfigurationLog(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream ClearConfigurationLog(XAStream input) 
        {
            return InvokeCommand<CommandsService, ConfigurationLogTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ConfigurationLogTaskParams p)
                { return service.ClearConfigurationLog(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetPolicy(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetPolicyParams, GetPolicyResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetPolicyParams p)
                { return service.GetPolicy(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemovePolicy(XAStream input) 
        {
            // RemovePolicy, NewPolicy, SetPolicy and DuplicatePolicy share PolicyTaskParams and
            // reply with TaskResults.
            return InvokeCommand<CommandsService, PolicyTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, PolicyTaskParams p)
                { return service.RemovePolicy(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream NewPolicy(XAStream input) 
        {
            return InvokeCommand<CommandsService, PolicyTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, PolicyTaskParams p)
                { return service.NewPolicy(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetPolicy(XAStream input) 
        {
            return InvokeCommand<CommandsService, PolicyTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, PolicyTaskParams p)
                { return service.SetPolicy(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetPolicyFilter(XAStream input) 
        {
            // Reads a filter with PolicyFilterTaskParams, the same type SetPolicyFilter takes, and
            // replies with GetPolicyFilterResults.
            return InvokeCommand<CommandsService, PolicyFilterTaskParams, GetPolicyFilterResults>(
                new CommandsService(), input,
                delegate(CommandsService service, PolicyFilterTaskParams p)
                { return service.GetPolicyFilter(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetPolicyFilter(XAStream input) 
        {
            return InvokeCommand<CommandsService, PolicyFilterTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, PolicyFilterTaskParams p)
                { return service.SetPolicyFilter(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetPolicyConfiguration(XAStream input) 
        {
            // Paired with SetPolicyConfiguration through PolicyConfigurationTaskParams.
            return InvokeCommand<CommandsService, PolicyConfigurationTaskParams, GetPolicyConfigurationResults>(
                new CommandsService(), input,
                delegate(CommandsService service, PolicyConfigurationTaskParams p)
                { return service.GetPolicyConfiguration(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetPolicyConfiguration(XAStream input) 
        {
            return InvokeCommand<CommandsService, PolicyConfigurationTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, PolicyConfigurationTaskParams p)
                { return service.SetPolicyConfiguration(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SearchPolicy(XAStream input) 
        {
            return InvokeCommand<CommandsService, SearchPolicyParams, SearchPolicyResults>(
                new CommandsService(), input,
                delegate(CommandsService service, SearchPolicyParams p)
                { return service.SearchPolicy(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetResultantPolicy(XAStream input) 
        {
            // Takes GetPolicyParams, the GetPolicy request type, but replies with
            // GetPolicyConfigurationResults, the reply type of GetPolicyConfiguration; the client
            // must deserialize the reply as that type.
            return InvokeCommand<CommandsService, GetPolicyParams, GetPolicyConfigurationResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetPolicyParams p)
                { return service.GetResultantPolicy(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream DuplicatePolicy(XAStream input) 
        {
            return InvokeCommand<CommandsService, PolicyTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, PolicyTaskParams p)
                { return service.DuplicatePolicy(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetSession(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetSessionParams, GetSessionResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetSessionParams p)
                { return service.GetSession(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream ConnectSession(XAStream input) 
        {
            // Uses ConnectSessionParams, while disconnecting and stopping below take the shared
            // SessionTaskParams.
            return InvokeCommand<CommandsService, ConnectSessionParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ConnectSessionParams p)
                { return service.ConnectSession(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream DisconnectSession(XAStream input) 
        {
            return InvokeCommand<CommandsService, SessionTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, SessionTaskParams p)
                { return service.DisconnectSession(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream StopSession(XAStream input) 
        {
            return InvokeCommand<CommandsService, SessionTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, SessionTaskParams p)
                { return service.StopSession(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SendSessionMessage(XAStream input) 
        {
            return InvokeCommand<CommandsService, SendSessionMessageParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, SendSessionMessageParams p)
                { return service.SendSessionMessage(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetClientModule(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetClientModuleParams, GetClientModuleResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetClientModuleParams p)
                { return service.GetClientModule(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetSessionProcess(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetSessionProcessParams, GetSessionProcessResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetSessionProcessParams p)
                { return service.GetSessionProcess(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream StopSessionProcess(XAStream input) 
        {
            // The process query above and this stop operation use separate parameter types.
            return InvokeCommand<CommandsService, StopSessionProcessParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, StopSessionProcessParams p)
                { return service.StopSessionProcess(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetSessionProfile(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetSessionProfileParams, GetSessionProfileResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetSessionProfileParams p)
                { return service.GetSessionProfile(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetSessionPrinter(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetSessionPrinterParams, GetSessionPrinterResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetSessionPrinterParams p)
                { return service.GetSessionPrinter(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetStreamingSession(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetStreamingSessionParams, GetStreamingSessionResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetStreamingSessionParams p)
                { return service.GetStreamingSession(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetWorkerGroup(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetWorkerGroupParams, GetWorkerGroupResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetWorkerGroupParams p)
                { return service.GetWorkerGroup(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetWorkerGroup(XAStream input) 
        {
            // The worker-group operations from here through RemoveWorkerGroupServer all take
            // WorkerGroupTaskParams and reply with TaskResults.
            return InvokeCommand<CommandsService, WorkerGroupTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, WorkerGroupTaskParams p)
                { return service.SetWorkerGroup(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream NewWorkerGroup(XAStream input) 
        {
            return InvokeCommand<CommandsService, WorkerGroupTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, WorkerGroupTaskParams p)
                { return service.NewWorkerGroup(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveWorkerGroup(XAStream input) 
        {
            return InvokeCommand<CommandsService, WorkerGroupTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, WorkerGroupTaskParams p)
                { return service.RemoveWorkerGroup(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream DuplicateWorkerGroup(XAStream input) 
        {
            return InvokeCommand<CommandsService, WorkerGroupTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, WorkerGroupTaskParams p)
                { return service.DuplicateWorkerGroup(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream AddWorkerGroupServer(XAStream input) 
        {
            return InvokeCommand<CommandsService, WorkerGroupTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, WorkerGroupTaskParams p)
                { return service.AddWorkerGroupServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveWorkerGroupServer(XAStream input) 
        {
            return InvokeCommand<CommandsService, WorkerGroupTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, WorkerGroupTaskParams p)
                { return service.RemoveWorkerGroupServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetWorkerGroupServer(XAStream input) 
        {
            // A query that still takes WorkerGroupTaskParams but replies with
            // GetWorkerGroupServerResults.
            return InvokeCommand<CommandsService, WorkerGroupTaskParams, GetWorkerGroupServerResults>(
                new CommandsService(), input,
                delegate(CommandsService service, WorkerGroupTaskParams p)
                { return service.GetWorkerGroupServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetFileType(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetFileTypeParams, GetFileTypeResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetFileTypeParams p)
                { return service.GetFileType(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream UpdateFileType(XAStream input) 
        {
            // UpdateFileType has its own UpdateFileTypeParams, not the GetFileTypeParams of the
            // query above.
            return InvokeCommand<CommandsService, UpdateFileTypeParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, UpdateFileTypeParams p)
                { return service.UpdateFileType(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetLoadEvaluator(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetLoadEvaluatorParams, GetLoadEvaluatorResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetLoadEvaluatorParams p)
                { return service.GetLoadEvaluator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetLoadEvaluator(XAStream input) 
        {
            return InvokeCommand<CommandsService, LoadEvaluatorTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, LoadEvaluatorTaskParams p)
                { return service.SetLoadEvaluator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream NewLoadEvaluator(XAStream input) 
        {
            return InvokeCommand<CommandsService, LoadEvaluatorTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, LoadEvaluatorTaskParams p)
                { return service.NewLoadEvaluator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveLoadEvaluator(XAStream input) 
        {
            return InvokeCommand<CommandsService, LoadEvaluatorTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, LoadEvaluatorTaskParams p)
                { return service.RemoveLoadEvaluator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream AttachLoadEvaluator(XAStream input) 
        {
            // The only load-evaluator operation with its own parameter type; the others that
            // change evaluators use LoadEvaluatorTaskParams.
            return InvokeCommand<CommandsService, AttachLoadEvaluatorParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, AttachLoadEvaluatorParams p)
                { return service.AttachLoadEvaluator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream DuplicateLoadEvaluator(XAStream input) 
        {
            return InvokeCommand<CommandsService, LoadEvaluatorTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, LoadEvaluatorTaskParams p)
                { return service.DuplicateLoadEvaluator(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream UpdatePrinterDriver(XAStream input) 
        {
            // Takes UpdatePrintServerParams; the request must deserialize as that type, whatever
            // the operation is called.
            return InvokeCommand<CommandsService, UpdatePrintServerParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, UpdatePrintServerParams p)
                { return service.UpdatePrinterDriver(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetPrinterDriver(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetPrinterDriverParams, GetPrinterDriverResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetPrinterDriverParams p)
                { return service.GetPrinterDriver(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetAutoReplicatedPrinterDriver(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetAutoReplicatedPrinterDriverParams, GetAutoReplicatedPrinterDriverResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetAutoReplicatedPrinterDriverParams p)
                { return service.GetAutoReplicatedPrinterDriver(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream NewAutoReplicatedPrinterDriver(XAStream input) 
        {
            return InvokeCommand<CommandsService, NewAutoReplicatedPrinterDriverParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, NewAutoReplicatedPrinterDriverParams p)
                { return service.NewAutoReplicatedPrinterDriver(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveAutoReplicatedPrinterDriver(XAStream input) 
        {
            // Takes GetAutoReplicatedPrinterDriverParams, the request type of the query above, and
            // replies with TaskResults.
            return InvokeCommand<CommandsService, GetAutoReplicatedPrinterDriverParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetAutoReplicatedPrinterDriverParams p)
                { return service.RemoveAutoReplicatedPrinterDriver(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream ReplicatePrinterDriver(XAStream input) 
        {
            return InvokeCommand<CommandsService, ReplicatePrinterDriverParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ReplicatePrinterDriverParams p)
                { return service.ReplicatePrinterDriver(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetZone(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetZoneParams, GetZoneResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetZoneParams p)
                { return service.GetZone(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetServerZone(XAStream input) 
        {
            return InvokeCommand<CommandsService, SetServerZoneParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, SetServerZoneParams p)
                { return service.SetServerZone(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetZoneHosts(XAStream input) 
        {
            // Reuses GetZoneParams, with GetZoneHostResults as the reply.
            return InvokeCommand<CommandsService, GetZoneParams, GetZoneHostResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetZoneParams p)
                { return service.GetZoneHosts(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetFolder(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetFolderParams, GetFolderResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetFolderParams p)
                { return service.GetFolder(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveFolder(XAStream input) 
        {
            return InvokeCommand<CommandsService, FolderItemParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, FolderItemParams p)
                { return service.RemoveFolder(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream MoveFolder(XAStream input) 
        {
            return InvokeCommand<CommandsService, MoveFolderParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, MoveFolderParams p)
                { return service.MoveFolder(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream NewFolder(XAStream input) 
        {
            return InvokeCommand<CommandsService, NewFolderParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, NewFolderParams p)
                { return service.NewFolder(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream CopyFolder(XAStream input) 
        {
            return InvokeCommand<CommandsService, CopyFolderParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, CopyFolderParams p)
                { return service.CopyFolder(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RenameFolder(XAStream input) 
        {
            return InvokeCommand<CommandsService, RenameFolderParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, RenameFolderParams p)
                { return service.RenameFolder(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream MoveApp(XAStream input) 
        {
            // MoveApp, MoveServer and MoveWorkerGroup all take MoveFolderParams, the MoveFolder
            // request type.
            return InvokeCommand<CommandsService, MoveFolderParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, MoveFolderParams p)
                { return service.MoveApp(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream MoveServer(XAStream input) 
        {
            return InvokeCommand<CommandsService, MoveFolderParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, MoveFolderParams p)
                { return service.MoveServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream MoveWorkerGroup(XAStream input) 
        {
            return InvokeCommand<CommandsService, MoveFolderParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, MoveFolderParams p)
                { return service.MoveWorkerGroup(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetFarm(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetFarmParams, GetFarmResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetFarmParams p)
                { return service.GetFarm(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetServer(XAStream input) 
        {
            return InvokeCommand<CommandsService, GetServerParams, GetServerResults>(
                new CommandsService(), input,
                delegate(CommandsService service, GetServerParams p)
                { return service.GetServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream SetServer(XAStream input) 
        {
            // SetServer and RemoveServer take ServerTaskParams and reply with TaskResults; the
            // three queries after them take the same type, each with its own result type.
            return InvokeCommand<CommandsService, ServerTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ServerTaskParams p)
                { return service.SetServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream RemoveServer(XAStream input) 
        {
            return InvokeCommand<CommandsService, ServerTaskParams, TaskResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ServerTaskParams p)
                { return service.RemoveServer(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetServerLoad(XAStream input) 
        {
            return InvokeCommand<CommandsService, ServerTaskParams, GetServerLoadResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ServerTaskParams p)
                { return service.GetServerLoad(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetMemoryOptimization(XAStream input) 
        {
            return InvokeCommand<CommandsService, ServerTaskParams, GetMemoryOptimizationResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ServerTaskParams p)
                { return service.GetMemoryOptimization(p); }
            );
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public XAStream GetServerHotfix(XAStream input) 
        {
            // An interface added to the class list above gets an endpoint only if a type with the
            // same simple name exists in the Remoting namespace of the contracts assembly, as
            // AddServiceEndpoints checks.
            return InvokeCommand<CommandsService, ServerTaskParams, GetServerHotfixResults>(
                new CommandsService(), input,
                delegate(CommandsService service, ServerTaskParams p)
                { return service.GetServerHotfix(p); }
            );
        }

        #endregion
    }
}
