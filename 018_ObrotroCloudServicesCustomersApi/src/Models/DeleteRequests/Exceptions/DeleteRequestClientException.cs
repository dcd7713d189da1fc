/*
 * Exception for delete-request client errors; only this assembly can construct it.
 */
using System;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests.Exceptions
{
    public class DeleteRequestClientException : Exception
    {
        public string ClientErrorCode { get; }
        public string ClientErrorMessage { get; }

        internal DeleteRequestClientException(string clientErrorCode, string message, Exception inner = null) : base(message, inner)
        {
            ClientErrorCode = clientErrorCode;
            // ClientErrorMessage repeats the base message, so both properties read the same text.
            ClientErrorMessage = message;
        }
    }
}
