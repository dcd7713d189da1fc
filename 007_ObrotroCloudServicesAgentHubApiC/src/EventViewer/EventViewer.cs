/*
 * Enums for the outcome and kind of an event viewer operation.
 */
using System.Text.Json.Serialization;
using Obrotro.CloudServices.AspNetCore.ApiClient;

namespace Obrotro.CloudServices.AgentHub.ApiClient.EventViewer
{
    public enum EventViewerOperationResult
    {
        /// <summary>
        /// Success is 0, the default value of the enum.
        /// </summary>
        Success,
        Error,
    }

    public enum EventViewerOperation
    {
        GetValue,
        SetValue
    }
}
