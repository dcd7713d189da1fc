namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProxyBypassListPage
{
    /// <summary>
    /// Represents the model for ProxyBypassListPageViewModel class.
    /// </summary>
    public sealed class ProxyBypassListPageViewModel : PageViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyBypassListPageViewModel"/> class.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        public ProxyBypassListPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
        }
    }
}
