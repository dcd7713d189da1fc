using Obrotro.XenApp.Commands;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    // The older copies of these contracts: built from DataContracts.cs.
#if OLDER_050_CONTRACTS
    #region Account Data Contracts

    /// <summary>
    /// Get-XAAccount task result
    /// </summary>
    [DataContract]
    public class GetAccountResults : TaskResults
    {
        /// <summary>
        /// Null or empty when no account matched.
        /// </summary>
        [DataMember]
        public XAAccount[] Accounts;
    }

    /// <summary>
    /// Get-XAAccount microsoft filter type per server task result.
    /// </summary>
    [DataContract]
    public class GetAccountAuthorityResults : TaskResults
    {
        /// <summary>
        /// One filter entry per authority type found on the queried servers.
        /// </summary>
        [DataMember]
        public XAMicrosoftFilter[] MicrosoftFilters;
    }

    /// <summary>
    /// Get-XAAccount task input params.
    /// </summary>
    [DataContract]
    public class GetAccountParams : TaskParams
    {
        [DataMember]
        public string[] AccountName;
        
        /// <summary>
        /// Accounts from an earlier query; when set, AccountName is not needed.
        /// </summary>
        [DataMember]
        public XAAccount[] InputObject;
        
        /// <summary>
        /// Limits the results to the given account authority types.
        /// </summary>
        [DataMember]
        public XAMicrosoftFilter[] MicrosoftFilter;

        [DataMember]
        public string FolderPath;

        /// <summary>
        /// Only has meaning together with FolderPath; when set, subfolders are included as well.
        /// </summary>
        [DataMember]
        public SwitchParameter ChildFolders;
    }

    /// <summary>
    /// Get-XAAccountAuthority task input params.
    /// </summary>
    [DataContract]
    public class GetAccountAuthorityParams : TaskParams
    {
        [DataMember]
        public XAAccount[] InputObject;
        
        /// <summary>
        /// Filters may be given with or without InputObject.
        /// </summary>
        [DataMember]
        public XAMicrosoftFilter[] MicrosoftFilter;
    }
    #endregion
#endif

    #region Account Tasks Contracts

    /// <summary>
    /// Service contract for account tasks.
    /// </summary>
    [ServiceContract]
    public interface IAccountTasks
    {
        /// <summary>
        /// Wrapper for Get-XAAccount; gets XenApp account data.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetAccountResults GetAccount(GetAccountParams input);

        /// <summary>
        /// Wrapper for Get-XAAccount; gets XenApp account authorities for the supplied servers.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetAccountAuthorityResults GetAccountAuthority(GetAccountAuthorityParams input);
    }
    #endregion
}
