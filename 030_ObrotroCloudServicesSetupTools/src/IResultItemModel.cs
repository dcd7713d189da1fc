namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Interface for connectivity result items
    /// </summary>
    public interface IResultItemModel
    {
        /// <summary>
        /// Gets or sets the uri that was tested
        /// </summary>
        string Uri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the result item 
        /// was successful or not
        /// </summary>
        bool IsSuccess { get; set; }

        /// <summary>
        /// Gets or sets a description for the result
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the target for which the result is intended
        /// </summary>
        string Target { get; set; }
    }
}
