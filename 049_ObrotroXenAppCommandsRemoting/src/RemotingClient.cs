/*
 * Implements the task interfaces by sending each call to WCF remoting services on one named
 * computer. Each task method is a one-line wrapper that chooses a service contract, input and
 * output types, and a lambda naming the service operation, then hands them to Invoke. Invoke
 * serializes the input and sends it in chunks. It then polls with empty in-progress requests until
 * a reply says the work is finished, and deserializes all reply bytes joined in order into the
 * result. The only shared state is the server name fixed at construction; each call opens and
 * closes its own channel. Defining TRACE keeps the Trace.TraceError call in Invoke compiled in.
 */
#define TRACE
using Obrotro.XenApp.Service;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace Obrotro.XenApp.Commands.Remoting
{
	public partial class RemotingClient : 
		IAccountTasks, 
		IAdministratorTasks, 
		IAppTasks, 
		IConfigLogTasks, 
		IFarmTasks, 
		IFileTypeTasks, 
		IFolderTasks, 
		ILoadEvaluatorTasks, 
		IPolicyTasks, 
		IPrinterTasks, 
		IServerTasks, 
		ISessionTasks, 
		IStreamingTasks, 
		IWorkerGroupTasks, 
		IZoneTasks
	{
		/// <summary>
		/// Target computer for every channel this instance opens; it is set once by the constructor
		/// and never changed, so one instance always talks to one machine.
		/// </summary>
		private string serverName;

		/// <summary>
		/// Only stores the name; no connection is made here, so a bad or unreachable computer name
		/// is found only when the first task method calls Invoke.
		/// </summary>
		public RemotingClient(string computer)
		{
			// An empty string is rejected with ArgumentNullException just like null, so callers
			// see the same exception type for both.
			if (string.IsNullOrEmpty(computer))
				throw new ArgumentNullException("computer");
			this.serverName = computer;
		}

		// This is the main work horse of the Remoting SDK code generation. It
		// takes an input argument and marshals its content into byte arrays,
		// then calls a specified method on a specified remoting service type,
		// passing the byte array. Then the returned result is unmarshaled from
		// a byte array back to a TOutput return value.
		public TOutput Invoke<TService, TInput, TOutput>(TInput input, Func<TService, XAStream, XAStream> method)
		{
			// Assigned only after the whole reply has been received and deserialized; any failure
			// is rethrown below, so this default is never returned because of an error.
			TOutput returnData = default(TOutput);
			// Set as the last step of the inner try, so the finally block can tell a completed
			// call from one that threw partway and abort the channel in that case.
			bool success = false;
			// Holds the reply to the most recent service call; replies to earlier input chunks are
			// overwritten, and only the reply to the last chunk starts the result.
			XAStream resultStream = null;

			try
			{
				// A fresh channel is created for every Invoke, keyed by the stored server name;
				// nothing is cached between calls, so each task method pays the channel setup
				// cost.
				var client = RemotingServiceContract.CreateChannel<TService>(this.serverName, true);
				try
				{
					// The input object is turned into a stream and cut into chunks. The operation
					// is called once per chunk, in order, so the service has the whole input by
					// the final call. For example, three chunks mean three calls, and only the
					// third reply is read.
					var inputStream = RemotingServiceContract.SerializeData(input);
					foreach (var chunk in RemotingServiceContract.GetStreamChunks(inputStream))
					{
						resultStream = method(client, chunk);
					}
					// Closed here only after every chunk has been sent, since the chunk
					// enumeration reads from this stream.
					inputStream.Close();

					// Collects the Data of every reply in arrival order. The first reply's bytes
					// go in before the loop, because the last chunk's reply may already carry part
					// or all of the result.
					var finalResultStream = new MemoryStream();
					finalResultStream.Write(resultStream.Data, 0, resultStream.Data.Length);

					// After the first call returns a value, InProgress indicates whether we
					// need to keep polling for results.
					while (resultStream.InProgress)
					{
						// A poll carries no data and is flagged InProgress so the service treats
						// it as a request for more output rather than new input. Example: if the
						// first reply is InProgress with 4 KB and the next is not InProgress with
						// 1 KB, one poll is made and 5 KB are deserialized.
						resultStream = method(client, new XAStream { Data = null, InProgress = true });
						finalResultStream.Write(resultStream.Data, 0, resultStream.Data.Length);
					}

					// Deserialization happens only once all pieces are joined, because a single
					// reply may hold just part of the serialized result.
					returnData = RemotingServiceContract.DeserializeData<TOutput>(finalResultStream);
					// The result buffer and then the channel are closed on the normal path. The
					// cast goes through object because TService is an unconstrained type
					// parameter; the channel WCF creates also implements IClientChannel at
					// runtime.
					finalResultStream.Close();
					((IClientChannel)(object)client).Close();

					// Set only after Close has returned, so a failure inside Close also leads the
					// finally block to abort the channel.
					success = true;
				}

				finally
				{
					// Abort tears the channel down at once. On an error path the channel may be
					// faulted, and a graceful Close on a faulted WCF channel would itself throw
					// and hide the first exception.
					if (!success)
					{
						((IClientChannel)(object)client).Abort();
					}
				}
			}
			catch (Exception innerEx)
			{
				// Only the message is written to the trace listeners. The bare throw then rethrows
				// the original exception with its stack trace, so callers still see the real
				// failure, whether from channel creation, a service call or deserialization.
				Trace.TraceError(innerEx.Message);
				throw;
			}
			// Reached only when the inner block set success, so this is the deserialized reply.
			return returnData;
		}

		/// <summary>
		/// Account operations go through the account service contract; the lambda picks the
		/// operation, and Invoke does all chunking, polling and channel handling.
		/// </summary>
		public GetAccountResults GetAccount(GetAccountParams input)
		{
			return Invoke<IAccountTasksService, GetAccountParams, GetAccountResults>(input, (s, p) => s.GetAccount(p));
		}

		public GetAccountAuthorityResults GetAccountAuthority(GetAccountAuthorityParams input)
		{
			return Invoke<IAccountTasksService, GetAccountAuthorityParams, GetAccountAuthorityResults>(input, (s, p) => s.GetAccountAuthority(p));
		}

		/// <summary>
		/// Administrator operations share one contract. The set, new and remove calls all take the
		/// same AdministratorTaskParams, so only the chosen operation tells them apart.
		/// </summary>
		public GetAdministratorResults GetAdministrator(GetAdministratorParams input)
		{
			return Invoke<IAdministratorTasksService, GetAdministratorParams, GetAdministratorResults>(input, (s, p) => s.GetAdministrator(p));
		}

		public TaskResults SetAdministrator(AdministratorTaskParams input)
		{
			return Invoke<IAdministratorTasksService, AdministratorTaskParams, TaskResults>(input, (s, p) => s.SetAdministrator(p));
		}

		public TaskResults NewAdministrator(AdministratorTaskParams input)
		{
			return Invoke<IAdministratorTasksService, AdministratorTaskParams, TaskResults>(input, (s, p) => s.NewAdministrator(p));
		}

		public TaskResults RemoveAdministrator(AdministratorTaskParams input)
		{
			return Invoke<IAdministratorTasksService, AdministratorTaskParams, TaskResults>(input, (s, p) => s.RemoveAdministrator(p));
		}

		/// <summary>
		/// Privilege changes use their own parameter type but the same administrator contract and
		/// TaskResults result as the other writes.
		/// </summary>
		public TaskResults AddAdministratorPrivilege(AdministratorPrivilegeParams input)
		{
			return Invoke<IAdministratorTasksService, AdministratorPrivilegeParams, TaskResults>(input, (s, p) => s.AddAdministratorPrivilege(p));
		}

		public TaskResults RemoveAdministratorPrivilege(AdministratorPrivilegeParams input)
		{
			return Invoke<IAdministratorTasksService, AdministratorPrivilegeParams, TaskResults>(input, (s, p) => s.RemoveAdministratorPrivilege(p));
		}

		/// <summary>
		/// GetApp, GetAppIcon and GetAppReport send the same GetAppParams input but each expects a
		/// different result type, which is fixed by the third type argument to Invoke.
		/// </summary>
		public GetAppResults GetApp(GetAppParams input)
		{
			return Invoke<IAppTasksService, GetAppParams, GetAppResults>(input, (s, p) => s.GetApp(p));
		}

		public GetAppIconResults GetAppIcon(GetAppParams input)
		{
			return Invoke<IAppTasksService, GetAppParams, GetAppIconResults>(input, (s, p) => s.GetAppIcon(p));
		}

		public GetAppReportResults GetAppReport(GetAppParams input)
		{
			return Invoke<IAppTasksService, GetAppParams, GetAppReportResults>(input, (s, p) => s.GetAppReport(p));
		}

		/// <summary>
		/// All app write operations below take AppTaskParams and return TaskResults, and differ
		/// only in the service operation the lambda calls.
		/// </summary>
		public TaskResults RemoveApp(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.RemoveApp(p));
		}

		public TaskResults SetApp(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.SetApp(p));
		}

		public TaskResults NewApp(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.NewApp(p));
		}

		public TaskResults AddAppAccount(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.AddAppAccount(p));
		}

		public TaskResults RemoveAppAccount(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.RemoveAppAccount(p));
		}

		public TaskResults AddAppFileType(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.AddAppFileType(p));
		}

		public TaskResults RemoveAppFileType(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.RemoveAppFileType(p));
		}

		public TaskResults AddAppServer(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.AddAppServer(p));
		}

		public TaskResults RemoveAppServer(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.RemoveAppServer(p));
		}

		public TaskResults DuplicateApp(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.DuplicateApp(p));
		}

		/// <summary>
		/// The ICA file request goes through the app service contract, but with its own parameter
		/// and result types.
		/// </summary>
		public GetIcaFileResults GetIcaFile(GetIcaFileParams input)
		{
			return Invoke<IAppTasksService, GetIcaFileParams, GetIcaFileResults>(input, (s, p) => s.GetIcaFile(p));
		}

		public TaskResults AddAppWorkerGroup(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.AddAppWorkerGroup(p));
		}

		public TaskResults RemoveAppWorkerGroup(AppTaskParams input)
		{
			return Invoke<IAppTasksService, AppTaskParams, TaskResults>(input, (s, p) => s.RemoveAppWorkerGroup(p));
		}

		/// <summary>
		/// Configuration log reads and writes share one contract. The test and clear operations
		/// take ConfigurationLogTaskParams, while the setter takes SetConfigurationLogParams.
		/// </summary>
		public GetConfigurationLogResults GetConfigurationLog(GetConfigurationLogParams input)
		{
			return Invoke<IConfigLogTasksService, GetConfigurationLogParams, GetConfigurationLogResults>(input, (s, p) => s.GetConfigurationLog(p));
		}

		public TaskResults SetConfigurationLog(SetConfigurationLogParams input)
		{
			return Invoke<IConfigLogTasksService, SetConfigurationLogParams, TaskResults>(input, (s, p) => s.SetConfigurationLog(p));
		}

		public TaskResults TestConfigurationLog(ConfigurationLogTaskParams input)
		{
			return Invoke<IConfigLogTasksService, ConfigurationLogTaskParams, TaskResults>(input, (s, p) => s.TestConfigurationLog(p));
		}

		public TaskResults ClearConfigurationLog(ConfigurationLogTaskParams input)
		{
			return Invoke<IConfigLogTasksService, ConfigurationLogTaskParams, TaskResults>(input, (s, p) => s.ClearConfigurationLog(p));
		}

		/// <summary>
		/// The farm contract is used by this one read operation only.
		/// </summary>
		public GetFarmResults GetFarm(GetFarmParams input)
		{
			return Invoke<IFarmTasksService, GetFarmParams, GetFarmResults>(input, (s, p) => s.GetFarm(p));
		}

		/// <summary>
		/// File type reads and updates both go through the file type contract.
		/// </summary>
		public GetFileTypeResults GetFileType(GetFileTypeParams input)
		{
			return Invoke<IFileTypeTasksService, GetFileTypeParams, GetFileTypeResults>(input, (s, p) => s.GetFileType(p));
		}

		public TaskResults UpdateFileType(UpdateFileTypeParams input)
		{
			return Invoke<IFileTypeTasksService, UpdateFileTypeParams, TaskResults>(input, (s, p) => s.UpdateFileType(p));
		}

		/// <summary>
		/// Folder operations each have their own parameter type, except the move calls below.
		/// </summary>
		public GetFolderResults GetFolder(GetFolderParams input)
		{
			return Invoke<IFolderTasksService, GetFolderParams, GetFolderResults>(input, (s, p) => s.GetFolder(p));
		}

		public TaskResults RemoveFolder(FolderItemParams input)
		{
			return Invoke<IFolderTasksService, FolderItemParams, TaskResults>(input, (s, p) => s.RemoveFolder(p));
		}

		public TaskResults MoveFolder(MoveFolderParams input)
		{
			return Invoke<IFolderTasksService, MoveFolderParams, TaskResults>(input, (s, p) => s.MoveFolder(p));
		}

		public TaskResults NewFolder(NewFolderParams input)
		{
			return Invoke<IFolderTasksService, NewFolderParams, TaskResults>(input, (s, p) => s.NewFolder(p));
		}

		public TaskResults CopyFolder(CopyFolderParams input)
		{
			return Invoke<IFolderTasksService, CopyFolderParams, TaskResults>(input, (s, p) => s.CopyFolder(p));
		}

		public TaskResults RenameFolder(RenameFolderParams input)
		{
			return Invoke<IFolderTasksService, RenameFolderParams, TaskResults>(input, (s, p) => s.RenameFolder(p));
		}

		/// <summary>
		/// Moving an app, server or worker group reuses MoveFolderParams and the folder contract,
		/// so their inputs have the same shape as a folder move.
		/// </summary>
		public TaskResults MoveApp(MoveFolderParams input)
		{
			return Invoke<IFolderTasksService, MoveFolderParams, TaskResults>(input, (s, p) => s.MoveApp(p));
		}

		public TaskResults MoveServer(MoveFolderParams input)
		{
			return Invoke<IFolderTasksService, MoveFolderParams, TaskResults>(input, (s, p) => s.MoveServer(p));
		}

		public TaskResults MoveWorkerGroup(MoveFolderParams input)
		{
			return Invoke<IFolderTasksService, MoveFolderParams, TaskResults>(input, (s, p) => s.MoveWorkerGroup(p));
		}

		/// <summary>
		/// Load evaluator set, new, remove and duplicate all share LoadEvaluatorTaskParams;
		/// attaching uses its own AttachLoadEvaluatorParams.
		/// </summary>
		public GetLoadEvaluatorResults GetLoadEvaluator(GetLoadEvaluatorParams input)
		{
			return Invoke<ILoadEvaluatorTasksService, GetLoadEvaluatorParams, GetLoadEvaluatorResults>(input, (s, p) => s.GetLoadEvaluator(p));
		}

		public TaskResults SetLoadEvaluator(LoadEvaluatorTaskParams input)
		{
			return Invoke<ILoadEvaluatorTasksService, LoadEvaluatorTaskParams, TaskResults>(input, (s, p) => s.SetLoadEvaluator(p));
		}

		public TaskResults NewLoadEvaluator(LoadEvaluatorTaskParams input)
		{
			return Invoke<ILoadEvaluatorTasksService, LoadEvaluatorTaskParams, TaskResults>(input, (s, p) => s.NewLoadEvaluator(p));
		}

		public TaskResults RemoveLoadEvaluator(LoadEvaluatorTaskParams input)
		{
			return Invoke<ILoadEvaluatorTasksService, LoadEvaluatorTaskParams, TaskResults>(input, (s, p) => s.RemoveLoadEvaluator(p));
		}

		public TaskResults AttachLoadEvaluator(AttachLoadEvaluatorParams input)
		{
			return Invoke<ILoadEvaluatorTasksService, AttachLoadEvaluatorParams, TaskResults>(input, (s, p) => s.AttachLoadEvaluator(p));
		}

		public TaskResults DuplicateLoadEvaluator(LoadEvaluatorTaskParams input)
		{
			return Invoke<ILoadEvaluatorTasksService, LoadEvaluatorTaskParams, TaskResults>(input, (s, p) => s.DuplicateLoadEvaluator(p));
		}

		/// <summary>
		/// Policy operations share one contract. Filter and configuration calls pair a getter and
		/// setter on the same parameter type, with different result types.
		/// </summary>
		public GetPolicyResults GetPolicy(GetPolicyParams input)
		{
			return Invoke<IPolicyTasksService, GetPolicyParams, GetPolicyResults>(input, (s, p) => s.GetPolicy(p));
		}

		public TaskResults RemovePolicy(PolicyTaskParams input)
		{
			return Invoke<IPolicyTasksService, PolicyTaskParams, TaskResults>(input, (s, p) => s.RemovePolicy(p));
		}

		public TaskResults NewPolicy(PolicyTaskParams input)
		{
			return Invoke<IPolicyTasksService, PolicyTaskParams, TaskResults>(input, (s, p) => s.NewPolicy(p));
		}

		public TaskResults SetPolicy(PolicyTaskParams input)
		{
			return Invoke<IPolicyTasksService, PolicyTaskParams, TaskResults>(input, (s, p) => s.SetPolicy(p));
		}

		public GetPolicyFilterResults GetPolicyFilter(PolicyFilterTaskParams input)
		{
			return Invoke<IPolicyTasksService, PolicyFilterTaskParams, GetPolicyFilterResults>(input, (s, p) => s.GetPolicyFilter(p));
		}

		public TaskResults SetPolicyFilter(PolicyFilterTaskParams input)
		{
			return Invoke<IPolicyTasksService, PolicyFilterTaskParams, TaskResults>(input, (s, p) => s.SetPolicyFilter(p));
		}

		public GetPolicyConfigurationResults GetPolicyConfiguration(PolicyConfigurationTaskParams input)
		{
			return Invoke<IPolicyTasksService, PolicyConfigurationTaskParams, GetPolicyConfigurationResults>(input, (s, p) => s.GetPolicyConfiguration(p));
		}

		public TaskResults SetPolicyConfiguration(PolicyConfigurationTaskParams input)
		{
			return Invoke<IPolicyTasksService, PolicyConfigurationTaskParams, TaskResults>(input, (s, p) => s.SetPolicyConfiguration(p));
		}

		public SearchPolicyResults SearchPolicy(SearchPolicyParams input)
		{
			return Invoke<IPolicyTasksService, SearchPolicyParams, SearchPolicyResults>(input, (s, p) => s.SearchPolicy(p));
		}

		/// <summary>
		/// The resultant policy query takes GetPolicyParams, as GetPolicy does, but yields
		/// GetPolicyConfigurationResults, the same result type as GetPolicyConfiguration.
		/// </summary>
		public GetPolicyConfigurationResults GetResultantPolicy(GetPolicyParams input)
		{
			return Invoke<IPolicyTasksService, GetPolicyParams, GetPolicyConfigurationResults>(input, (s, p) => s.GetResultantPolicy(p));
		}

		public TaskResults DuplicatePolicy(PolicyTaskParams input)
		{
			return Invoke<IPolicyTasksService, PolicyTaskParams, TaskResults>(input, (s, p) => s.DuplicatePolicy(p));
		}

		/// <summary>
		/// Printer driver operations go through the printer contract, each with its own parameter
		/// type except the removal below.
		/// </summary>
		public TaskResults UpdatePrinterDriver(UpdatePrintServerParams input)
		{
			return Invoke<IPrinterTasksService, UpdatePrintServerParams, TaskResults>(input, (s, p) => s.UpdatePrinterDriver(p));
		}

		public GetPrinterDriverResults GetPrinterDriver(GetPrinterDriverParams input)
		{
			return Invoke<IPrinterTasksService, GetPrinterDriverParams, GetPrinterDriverResults>(input, (s, p) => s.GetPrinterDriver(p));
		}

		public GetAutoReplicatedPrinterDriverResults GetAutoReplicatedPrinterDriver(GetAutoReplicatedPrinterDriverParams input)
		{
			return Invoke<IPrinterTasksService, GetAutoReplicatedPrinterDriverParams, GetAutoReplicatedPrinterDriverResults>(input, (s, p) => s.GetAutoReplicatedPrinterDriver(p));
		}

		public TaskResults NewAutoReplicatedPrinterDriver(NewAutoReplicatedPrinterDriverParams input)
		{
			return Invoke<IPrinterTasksService, NewAutoReplicatedPrinterDriverParams, TaskResults>(input, (s, p) => s.NewAutoReplicatedPrinterDriver(p));
		}

		/// <summary>
		/// Removal of an auto-replicated driver reuses the parameter type of the matching get
		/// operation rather than a separate removal type.
		/// </summary>
		public TaskResults RemoveAutoReplicatedPrinterDriver(GetAutoReplicatedPrinterDriverParams input)
		{
			return Invoke<IPrinterTasksService, GetAutoReplicatedPrinterDriverParams, TaskResults>(input, (s, p) => s.RemoveAutoReplicatedPrinterDriver(p));
		}

		public TaskResults ReplicatePrinterDriver(ReplicatePrinterDriverParams input)
		{
			return Invoke<IPrinterTasksService, ReplicatePrinterDriverParams, TaskResults>(input, (s, p) => s.ReplicatePrinterDriver(p));
		}

		/// <summary>
		/// Server operations share ServerTaskParams for set, remove, load, memory optimization and
		/// hotfix queries; only GetServer has its own parameter type.
		/// </summary>
		public GetServerResults GetServer(GetServerParams input)
		{
			return Invoke<IServerTasksService, GetServerParams, GetServerResults>(input, (s, p) => s.GetServer(p));
		}

		public TaskResults SetServer(ServerTaskParams input)
		{
			return Invoke<IServerTasksService, ServerTaskParams, TaskResults>(input, (s, p) => s.SetServer(p));
		}

		public TaskResults RemoveServer(ServerTaskParams input)
		{
			return Invoke<IServerTasksService, ServerTaskParams, TaskResults>(input, (s, p) => s.RemoveServer(p));
		}

		public GetServerLoadResults GetServerLoad(ServerTaskParams input)
		{
			return Invoke<IServerTasksService, ServerTaskParams, GetServerLoadResults>(input, (s, p) => s.GetServerLoad(p));
		}

		public GetMemoryOptimizationResults GetMemoryOptimization(ServerTaskParams input)
		{
			return Invoke<IServerTasksService, ServerTaskParams, GetMemoryOptimizationResults>(input, (s, p) => s.GetMemoryOptimization(p));
		}

		public GetServerHotfixResults GetServerHotfix(ServerTaskParams input)
		{
			return Invoke<IServerTasksService, ServerTaskParams, GetServerHotfixResults>(input, (s, p) => s.GetServerHotfix(p));
		}

		/// <summary>
		/// Session operations all go through the session contract. Disconnect and stop share
		/// SessionTaskParams; connect, messaging and process calls each have their own types.
		/// </summary>
		public GetSessionResults GetSession(GetSessionParams input)
		{
			return Invoke<ISessionTasksService, GetSessionParams, GetSessionResults>(input, (s, p) => s.GetSession(p));
		}

		public TaskResults ConnectSession(ConnectSessionParams input)
		{
			return Invoke<ISessionTasksService, ConnectSessionParams, TaskResults>(input, (s, p) => s.ConnectSession(p));
		}

		public TaskResults DisconnectSession(SessionTaskParams input)
		{
			return Invoke<ISessionTasksService, SessionTaskParams, TaskResults>(input, (s, p) => s.DisconnectSession(p));
		}

		public TaskResults StopSession(SessionTaskParams input)
		{
			return Invoke<ISessionTasksService, SessionTaskParams, TaskResults>(input, (s, p) => s.StopSession(p));
		}

		public TaskResults SendSessionMessage(SendSessionMessageParams input)
		{
			return Invoke<ISessionTasksService, SendSessionMessageParams, TaskResults>(input, (s, p) => s.SendSessionMessage(p));
		}

		public GetClientModuleResults GetClientModule(GetClientModuleParams input)
		{
			return Invoke<ISessionTasksService, GetClientModuleParams, GetClientModuleResults>(input, (s, p) => s.GetClientModule(p));
		}

		public GetSessionProcessResults GetSessionProcess(GetSessionProcessParams input)
		{
			return Invoke<ISessionTasksService, GetSessionProcessParams, GetSessionProcessResults>(input, (s, p) => s.GetSessionProcess(p));
		}

		public TaskResults StopSessionProcess(StopSessionProcessParams input)
		{
			return Invoke<ISessionTasksService, StopSessionProcessParams, TaskResults>(input, (s, p) => s.StopSessionProcess(p));
		}

		public GetSessionProfileResults GetSessionProfile(GetSessionProfileParams input)
		{
			return Invoke<ISessionTasksService, GetSessionProfileParams, GetSessionProfileResults>(input, (s, p) => s.GetSessionProfile(p));
		}

		public GetSessionPrinterResults GetSessionPrinter(GetSessionPrinterParams input)
		{
			return Invoke<ISessionTasksService, GetSessionPrinterParams, GetSessionPrinterResults>(input, (s, p) => s.GetSessionPrinter(p));
		}

		/// <summary>
		/// Streaming session queries use their own contract, and this is its only operation here.
		/// </summary>
		public GetStreamingSessionResults GetStreamingSession(GetStreamingSessionParams input)
		{
			return Invoke<IStreamingTasksService, GetStreamingSessionParams, GetStreamingSessionResults>(input, (s, p) => s.GetStreamingSession(p));
		}

		/// <summary>
		/// Worker group reads and writes share one contract. Everything except GetWorkerGroup takes
		/// WorkerGroupTaskParams.
		/// </summary>
		public GetWorkerGroupResults GetWorkerGroup(GetWorkerGroupParams input)
		{
			return Invoke<IWorkerGroupTasksService, GetWorkerGroupParams, GetWorkerGroupResults>(input, (s, p) => s.GetWorkerGroup(p));
		}

		public TaskResults SetWorkerGroup(WorkerGroupTaskParams input)
		{
			return Invoke<IWorkerGroupTasksService, WorkerGroupTaskParams, TaskResults>(input, (s, p) => s.SetWorkerGroup(p));
		}

		public TaskResults NewWorkerGroup(WorkerGroupTaskParams input)
		{
			return Invoke<IWorkerGroupTasksService, WorkerGroupTaskParams, TaskResults>(input, (s, p) => s.NewWorkerGroup(p));
		}

		public TaskResults RemoveWorkerGroup(WorkerGroupTaskParams input)
		{
			return Invoke<IWorkerGroupTasksService, WorkerGroupTaskParams, TaskResults>(input, (s, p) => s.RemoveWorkerGroup(p));
		}

		public TaskResults DuplicateWorkerGroup(WorkerGroupTaskParams input)
		{
			return Invoke<IWorkerGroupTasksService, WorkerGroupTaskParams, TaskResults>(input, (s, p) => s.DuplicateWorkerGroup(p));
		}

		public TaskResults AddWorkerGroupServer(WorkerGroupTaskParams input)
		{
			return Invoke<IWorkerGroupTasksService, WorkerGroupTaskParams, TaskResults>(input, (s, p) => s.AddWorkerGroupServer(p));
		}

		public TaskResults RemoveWorkerGroupServer(WorkerGroupTaskParams input)
		{
			return Invoke<IWorkerGroupTasksService, WorkerGroupTaskParams, TaskResults>(input, (s, p) => s.RemoveWorkerGroupServer(p));
		}

		/// <summary>
		/// Listing a worker group's servers uses the same WorkerGroupTaskParams as the writes but
		/// returns GetWorkerGroupServerResults instead of TaskResults.
		/// </summary>
		public GetWorkerGroupServerResults GetWorkerGroupServer(WorkerGroupTaskParams input)
		{
			return Invoke<IWorkerGroupTasksService, WorkerGroupTaskParams, GetWorkerGroupServerResults>(input, (s, p) => s.GetWorkerGroupServer(p));
		}

		/// <summary>
		/// Zone operations go through the zone contract; GetZone and GetZoneHosts share
		/// GetZoneParams and differ in result type.
		/// </summary>
		public GetZoneResults GetZone(GetZoneParams input)
		{
			return Invoke<IZoneTasksService, GetZoneParams, GetZoneResults>(input, (s, p) => s.GetZone(p));
		}

		/// <summary>
		/// Changing a server's zone is the one write on the zone contract and returns the common
		/// TaskResults.
		/// </summary>
		public TaskResults SetServerZone(SetServerZoneParams input)
		{
			return Invoke<IZoneTasksService, SetServerZoneParams, TaskResults>(input, (s, p) => s.SetServerZone(p));
		}

		public GetZoneHostResults GetZoneHosts(GetZoneParams input)
		{
			return Invoke<IZoneTasksService, GetZoneParams, GetZoneHostResults>(input, (s, p) => s.GetZoneHosts(p));
		}
	}
}
