namespace Obrotro.CloudServices.Registry.Api.Models.Tags;

using System.Collections.Generic;

/// <summary>
/// Represents an item that has been tagged with an arbitrary value.
/// </summary>
public class TaggedItem
{
    /// <summary>
    /// Gets or sets the ID of the entity that is being tagged.
    /// </summary>
    /// <example>2d8e34de-f851-4519-b1f2-313eb5967ace</example>
    public string TaggedObjectId { get; set; } = null!;

    /// <summary>
    /// Gets or sets the type of the entity that is being tagged.
    /// </summary>
    public string ObjectType { get; set; } = null!;

    /// <summary>
    /// Gets or sets the tag associated with the entity.
    /// </summary>
    public string Tag { get; set; } = null!;
}

/// <summary>
/// Represents a segmented query result of <see cref="TaggedItem"/>.
/// </summary>
public class TaggedItemsSegment
{
    /// <summary>
    /// Gets or sets the collection of tagged items in the response.
    /// </summary>
    public IEnumerable<TaggedItem> Items { get; set; } = null!;

    /// <summary>
    /// Gets or sets the total count of all tagged items matching the query against the database.
    /// </summary>
    public int Count { get; set; }

    /// <summary>
    /// ContinuationToken is a string provided by the response which contains the information to call subsequent query.
    /// This token can be provided again to query from the next item in the list.
    /// </summary>
    public string NextToken { get; set; } = null!;
}
