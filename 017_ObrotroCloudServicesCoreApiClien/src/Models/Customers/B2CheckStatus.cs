/*
 * B2CheckStatus outcomes carry explicit values 0 to 5, and Passed is 0, so default(B2CheckStatus)
 * reads as Passed.
 */
using System;

namespace Obrotro.CloudServices.Core.ApiClient.Models.Customers
{
    public enum B2CheckStatus
    {
        Passed = 0,
        Blocked = 1,
        LegalApprovalRequired = 2,
        SupportCaseExists = 3,
        Exception = 4,
        QuestionnaireRequired = 5,
        Undefined = int.MaxValue
    }
}
