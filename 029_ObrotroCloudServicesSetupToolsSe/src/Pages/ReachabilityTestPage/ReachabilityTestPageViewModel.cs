namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ReachabilityTestPage
{
    /// <summary>
    /// Represents the model for ReachabilityTestPageViewModel class.
    /// </summary>
    public sealed class ReachabilityTestPageViewModel : PageViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReachabilityTestPageViewModel"/> class.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        public ReachabilityTestPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
        }
    }
}
