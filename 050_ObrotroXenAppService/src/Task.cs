using System.Runtime.Serialization;
using System.ServiceModel;
using Obrotro.XenApp.Commands;


namespace Obrotro.XenApp.Service
{
    #region Task data contracts

    /// <summary>
    /// Represents the state of a XenApp task.
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// Default member; a value of zero on the wire, such as from an unset field, reads as
        /// Unspecified rather than any real state.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Queued, Active and Completed keep their numeric values; the contract carries the number,
        /// so reordering or renumbering would change what older peers read.
        /// </summary>
        Queued = 1,
        Active = 2,
        Completed = 3,
        /// <summary>
        /// Faulted is the state in which XaTaskInfo.Exception is expected to carry the error
        /// details.
        /// </summary>
        Faulted = 4,
        Canceled = 5
    };

    /// <summary>
    /// The XaTaskInfo object is the result of querying the remote server for the status of the requested
    /// task ID.  
    /// </summary>
    [DataContract]
    public class XaTaskInfo
    {
        /// <summary>
        /// The Id of the task.
        /// </summary>
        [DataMember]
        public int TaskId;

        /// <summary>
        /// The <see cref="TaskState" /> of the task.
        /// </summary>
        [DataMember]
        public TaskState TaskState;

        /// <summary>
        /// If successfully complete, this member will be populated with the deserialized
        /// results of the task, if any were returned.
        /// </summary>
        [DataMember]
        public TaskResults Results;

        /// <summary>
        /// Information about an error that prevented the task from completing.
        /// </summary>
        [DataMember]
        public TaskException Exception;
    }

    /// <summary>
    /// Contains information about an exception that occurred during a XenApp Remote task.
    /// </summary>
    [DataContract]
    public class TaskException 
    {
        /// <summary>
        /// The <see cref="XaTaskError" /> error code.
        /// </summary>
        [DataMember]
        public XaTaskError ErrorCode;

        /// <summary>
        /// The detailed message for the exception.
        /// </summary>
        [DataMember]
        public string Message;

        /// <summary>
        /// StackTrace information from the server of the exception.
        /// </summary>
        [DataMember]
        public string StackTrace;

        /// <summary>
        /// Details of an inner exception.
        /// </summary>
        [DataMember]
        public TaskException InnerException;

        /// <summary>
        /// Details about whether the exception needs to be reported.
        /// </summary>
        [DataMember]
        public PSMinimumSecurityFlags MinSecurity;
    }

    /// <summary>
    /// Represents the Task SOAP input parameters.
    /// </summary>
    [DataContract]
    public class TaskParams
    {
    }

    /// <summary>
    /// Contains the serialized XML of the task results and a hash XML signature.
    /// </summary>
    [DataContract]
    public class TaskResults
    {
    }

    /// <summary>
    /// The task results that are returned if GetTaskOutput is called before the remote task
    /// has finished.
    /// </summary>
    [DataContract]
    public class TaskInProgressResults : TaskResults
    {
        /// <summary>
        /// Command text sent back while the task is still running; it may be null when no test
        /// session applies.
        /// </summary>
        [DataMember]
        public string XaTestSessionCommand;
        [DataMember]
        public string XaCloseSessionCommand;
        /// <summary>
        /// Name of the ICA launch file produced for the task, if any.
        /// </summary>
        [DataMember]
        public string IcaFileName;
        /// <summary>
        /// Name of the RDP launch file produced for the task, if any.
        /// </summary>
        [DataMember]
        public string RdpFileName;
    }

    /// <summary>
    /// Input params for GetTaskStatus.
    /// </summary>
    [DataContract]
    public class GetTaskStatusParams : TaskParams
    {
        /// <summary>
        /// Task ID of interest.
        /// </summary>
        [DataMember]
        public int TaskId;

        /// <summary>
        /// Delay before returning the results.
        /// </summary>
        [DataMember]
        public int DelayMilliseconds;

        /// <summary>
        /// If TRUE, wait for the state of the task to become terminated before returning. Note that this
        /// may cause this call to take much longer to complete.
        /// </summary>
        [DataMember]
        public bool WaitForCompletion;
    }

    /// <summary>
    /// Represents the Task SOAP input parameters.
    /// </summary>
    [DataContract]
    public class GetTaskOutputParams : TaskParams
    {
        /// <summary>
        /// Task ID of interest.
        /// </summary>
        [DataMember]
        public int TaskId;

        /// <summary>
        /// Action to take upon getting the results. None means just get the results, StopXaTestSessions means to
        /// stop the XaTestSessions that should have been created for the task. StopAllSessions means
        /// stop all sessions associated with the task.
        /// </summary>
        [DataMember]
        public TaskActions TaskAction;
    }
    #endregion

    #region Task Service Contracts
    /// <summary>
    /// Service contracts for controlling XenApp Remote services.
    /// </summary>
    [ServiceContract]
    public interface ITaskControl
    {
        /// <summary>
        /// Returns the state of the supplied task. If the task doesn't exist
        /// an exception will be thrown.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        XaTaskInfo GetTaskStatus(GetTaskStatusParams input);
        /// <summary>
        /// Returns the output of the task if task is done.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults GetTaskOutput(GetTaskOutputParams input);

    }
    #endregion
}
