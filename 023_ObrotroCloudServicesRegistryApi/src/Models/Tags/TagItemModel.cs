namespace Obrotro.CloudServices.Registry.Api.Models.Tags;

/// <summary>
/// Base model for both apply/remove tag operations.
/// </summary>
public class TagItemModel
{
    /// <summary>
    /// Object ID.
    /// </summary>
    public string ObjectId { get; set; } = null!;

    /// <summary>
    /// Object Type.
    /// </summary>
    public string ObjectType { get; set; } = null!;

    /// <summary>
    /// The tag.
    /// </summary>
    public string Tag { get; set; } = null!;
}
