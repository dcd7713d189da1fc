namespace Obrotro.IdentityManagement.Client.Models.Customers.Workspace.IdpClientConfiguration
{
    /// <summary>
    /// LEGACY - AndroidWebView Types 
    /// Sender must not send this value, receiver must not accept this values.
    /// </summary>
    public static class AndroidWebViewTypes
    {
        /// <summary>
        /// String constants rather than an enum; these are the exact lowercase values carried on
        /// the wire, so changing their text breaks matching with the service.
        /// </summary>
        public const string CustomTabs = "customTabs";
        public const string WebView = "webview";
    }

    /// <summary>
    /// LEGACY - iOSWebView Types 
    /// Sender must not send this value, receiver must not accept this values.
    /// </summary>
    public static class IosWebViewTypes
    {
        public const string Safari = "safari";
        public const string WkWebview = "wkwebview";
    }
}
