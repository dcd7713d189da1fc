namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.VerifyAdConfigurationPage
{
    /// <summary>
    /// Represents the model for VerifyAdConfigurationPageViewModel class.
    /// </summary>
    public sealed class VerifyAdConfigurationPageViewModel : PageViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VerifyAdConfigurationPageViewModel"/> class.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        public VerifyAdConfigurationPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
        }
    }
}
