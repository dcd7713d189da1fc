/*
 * Declares the AAMS subsystem's account-authority calls, all with Best routing. EnumerateAATypes
 * lists type names, and one of those goes into EnumerateAAInst. Its ImaAAInfo records go into
 * GetAAInstanceDetails and GetTrustDataByAA. The account calls name an authority by aaType and
 * aaName strings and convert between account names and DNs, singly or in batches, some also taking
 * an ImaCredential. Event codes mix hex and decimal: 0x004c is 76, clear of 66 and 68, and 0x0019
 * is 25.
 */
namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.AAMS)]
    public interface IUser
    {
				
		[EventHandler(0x0005, Routing = EventRouting.Best)]
		IMAResult EnumerateAATypes(out string[] aaType);

		[EventHandler(0x0007, Routing = EventRouting.Best)]
		IMAResult EnumerateAAInst(
			string aaType,
			out ImaAAInfo[]  imaAAInfos
		);		
		
		/// <summary>
		/// Takes server names and returns one primary ImaAABasicInfo, the type
		/// EnumerateTreeObjects2 takes, plus an ImaAAInfo array.
		/// </summary>
		[EventHandler(0x0027, Routing = EventRouting.Best)]
        IMAResult ComputeTrustIntersection(bool computeHierarchy, string[] serverNames,
				out ImaAABasicInfo primaryAA, out ImaAAInfo[] aas);

		/// <summary>
		/// The only call here that uses ImaCustomMarshaller; it takes credentials as a separate
		/// name, password bytes and authority name instead of an ImaCredential.
		/// </summary>
		[EventHandler(68, Routing = EventRouting.Best)]
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
		IMAResult EnumerateTreeObjects2(
			ImaAABasicInfo aaInfo, 
			uint acctType,
			string treePath, 
			uint maxCount, 
			string lastValue,		// Can be NULL, which will be marshalled as an empty string
			string credUserName,	// Can be NULL for no credentials, at least one credential type must be provided
			byte[] credPwd,		// Can be NULL, cannot be empty if used
			string credAAName,		// Can be NULL, which will be marshalled as an empty string
			out ImaAccountResolveInfo[]  users
        );

		/// <summary>
		/// Unlike ResolveAccountNameToDN, which takes an ImaAccountBasicInfo and no credential,
		/// this takes the name and type as plain arguments plus an ImaCredential.
		/// </summary>
		[EventHandler(53, Routing=EventRouting.Best)]
		IMAResult ResolveAccountNameToDNExt1(string		aaType,
                                           string       aaName,
                                           string		acctName,
                                           uint         acctType,
                                           ImaCredential cred,
                                           out string	dn);

		/// <summary>
		/// Returns ImaAccountDN records, the type BatchResolveDNToAccountNameExt2 takes, so this
		/// output can be passed to that call.
		/// </summary>
		[EventHandler(57, Routing = EventRouting.Best)]
		IMAResult BatchResolveAccountNameToDN(
			string aaType,
			string aaName,
			ImaAccountBasicInfo[] accts,
			out ImaAccountDN[] dns
		);

		[EventHandler(0x004c, Routing=EventRouting.Best)]
		IMAResult BatchResolveDNToAccountNameExt2
			(string aaType,
		     string aaName,
		     ImaCredential cred,
		     ImaAccountDN[] dns,
		     out string primaryName,
		     out ImaAccountResolveInfo[] accts);

		[EventHandler(55, Routing = EventRouting.Best)]
		IMAResult ResolveDNToAccountName(
			string aaType,
			string aaName,
			string dn,
			out ImaAccountPrimaryInfo acct
		);

		[EventHandler( 0x0019, Routing=EventRouting.Best)]
		IMAResult ResolveAccountNameToDN
		(
			string aaType,
			string aaName,
			ImaAccountBasicInfo acct,
			out string dn
		);

		[EventHandler(0x0029, Routing = EventRouting.Best)]
		IMAResult GetAAInstanceDetails(
			ImaAAInfo aaInfo,
			out ImaTrustDescriptor trust
		);

		[EventHandler( 11, Routing = EventRouting.Best)]
		IMAResult GetTrustDataByAA(
			ImaAAInfo aaInfo,
			out System.Collections.Generic.IList<ImaServerName> servers
		);

		[EventHandler(66, Routing = EventRouting.Best)]
		IMAResult EnumerateAccountGroups(
			string aaType,
			string aaName,
			bool fullSearch,
			string accountName,
			string lastGroup,
			ImaCredential cred,
			out ImaAccountGroupsResult groups
		);
	}
}
