namespace Obrotro.CloudServices.Registry.Api.ChangeEvents;

using System.Text.Json;

using Obrotro.CloudServices.AspNetCore.ApiClient;

/// <summary>
/// Model for feeds registry change event.
/// </summary>
public class FeedsChangeEventModel : ChangeEventsModel
{
    /// <summary>
    /// The feed before change.
    /// </summary>
    public FeedsModel? FeedBeforeChange
    {
        // An empty BeforeChange yields null rather than a deserialization error on empty input.
        get => !string.IsNullOrEmpty(BeforeChange) ? JsonSerializer.Deserialize<FeedsModel>(BeforeChange, ServiceRequest.JsonOptions) : null;
        // Null is stored as an empty string, which the getter reads back as null, so the round
        // trip holds.
        set => BeforeChange = value == null ? string.Empty : JsonSerializer.Serialize(value, ServiceRequest.JsonOptions);
    }

    /// <summary>
    /// The feed after change.
    /// </summary>
    public FeedsModel? FeedAfterChange
    {
        // The same shared JSON options are used in both directions so property names match on read
        // and write.
        get => !string.IsNullOrEmpty(AfterChange) ? JsonSerializer.Deserialize<FeedsModel>(AfterChange, ServiceRequest.JsonOptions) : null;
        set => AfterChange = value == null ? string.Empty : JsonSerializer.Serialize(value, ServiceRequest.JsonOptions);
    }
}
