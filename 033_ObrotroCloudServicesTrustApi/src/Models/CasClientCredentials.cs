/*
 * Marked obsolete; it adds nothing to ClientCredentials, so new code can use that base type.
 */
using System;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    [Obsolete]
    public class CasClientCredentials : ClientCredentials { }
}
