namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProxyListPage
{
    /// <summary>
    /// Represents the model for ProxyListPageViewModel class.
    /// </summary>
    public sealed class ProxyListPageViewModel : PageViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyListPageViewModel"/> class.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        public ProxyListPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
        }
    }
}
