/*
 * Mutable pair of an error message and a flag for whether a separator is shown with it.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.UI
{
    public sealed class ErrorItem
    {
        /// <summary>
        /// Chains to the two-argument constructor, so a default item has an empty message and a
        /// hidden separator.
        /// </summary>
        public ErrorItem()
        :this(string.Empty, false)
        {
        }

        public ErrorItem(string error, bool isSeperatorVisible)
        {
            Error = error;
            IsSeperatorVisible = isSeperatorVisible;
        }

        public string Error { get; set; }

        public bool IsSeperatorVisible { get; set; }
    }
}
