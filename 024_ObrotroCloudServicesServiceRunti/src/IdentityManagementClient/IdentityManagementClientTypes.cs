namespace Obrotro.CloudServices.ServiceRuntime.IdentityManagementClient
{

    public static class IdentityManagementClientTypes
    {
        public const string GalnozoAlias = "GALNOZO";
        public const string ItAlias = "IT";
        public const string CustomerGeoAliasClaim = "Geo";
        public const string SystemAlias = "system";
        public const string VerifiedEmailAlias = "verified_email";
        public const string LoginAlias = "login";
        public const string ClientAlias = "client";
        public const string CasAlgorithm = "cas";
        public const string StsAlgorithm = "it";
        public const string NoLoginAlgorithm = "no_login";
        public const string AthenaAlgorithm = "athena";
        public const string ItOrgIdClaim = "IT:OrgId";
        public const string ItPersonIdClaim = "IT:PersonId";
        /// <summary>
        /// This prefix is not used by the builders below.
        /// </summary>
        public const string CasAliasPrefix = "cas/user/";

        /// <summary>
        /// Build alias "alias" value for orgid 
        /// </summary>
        /// <param name="orgId">org id</param>
        /// <returns>Full org id</returns>
        public static string BuildOrgIdValue(string orgId)
        {
            // For example "42" becomes "IT:OrgId:42"; a null id gives "IT:OrgId:".
            return $"IT:OrgId:{orgId}";
        }

        /// <summary>
        /// Build person identifier alias value for person id
        /// </summary>
        /// <param name="personId">person id</param>
        /// <returns>Full person id</returns>
        public static string BuildPersonIdValue(string personId)
        {
            return $"IT:PersonId:{personId}";
        }

        /// <summary>
        /// Build alias "alias" value for a cas admin
        /// </summary>
        /// <param name="casId">cas server id</param>
        /// <returns>Full cas server id</returns>
        public static string BuildGalnozoAdminIdAliasValue(string casId)
        {
            // For example "7" becomes "GALNOZO:7". GetAdminId strips the same prefix to recover the
            // id.
            return $"{GalnozoAlias}:{casId}";
        }
    }

}
