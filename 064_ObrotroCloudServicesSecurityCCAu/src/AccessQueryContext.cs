using System;

namespace Obrotro.CloudServices.Security.CCAuth
{
	/// <summary>
	/// Represents access query context information.
	/// </summary>
	public sealed class AccessQueryContext
	{
		/// <summary>
		/// Gets or sets the customer ID.
		/// </summary>
		public String CustomerId { get; set; }
		/// <summary>
		/// Gets or sets the user ID (Windows SID, Active Directory GUID, or ObrotroOnline userId).
		/// </summary>
		public String UserId { get; set; }
		/// <summary>
		/// Gets or sets the calling service name.
		/// </summary>
		public String ServiceName { get; set; }
		/// <summary>
		/// Gets or sets the calling service instance.
		/// </summary>
		public String ServiceInstanceId { get; set; }
		/// <summary>
		/// Gets or sets the administrator claims associated with the user stored in one or more user directories. May be null.
		/// </summary>
		public IAdminClaims AdminClaims { get; set; }
		/// <summary>
		/// Gets or sets the base64-encoded user bearer token from Microsoft AAD
		/// </summary>
		public String BearerToken { get; set; }
	}
}
