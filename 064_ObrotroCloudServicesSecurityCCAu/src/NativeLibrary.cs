namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Flavour of the native SDK library. With ANE the SDK sends its HTTP requests, signs, verifies and draws random
    /// numbers through the managed callbacks; the others do that work natively (iCA Proxy: the proxy build).
    /// Declared here, above the Interop namespace, so that it takes precedence over
    /// System.Runtime.InteropServices.NativeLibrary in the files that import both.
    /// </summary>
    public enum NativeLibrary
    {
        Default = 0,
        ANE = 1,
        IcaProxy = 2
    }
}
