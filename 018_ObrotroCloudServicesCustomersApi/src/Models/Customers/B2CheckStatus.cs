/*
 * Check outcomes numbered 0 to 5, with Undefined pinned at int.MaxValue so it sorts after every
 * other member.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public enum B2CheckStatus
    {
        Passed,
        Blocked,
        LegalApprovalRequired,
        SupportCaseExists,
        Exception,
        QuestionnaireRequired,
        Undefined = int.MaxValue
    }
}
