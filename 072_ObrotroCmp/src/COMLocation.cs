namespace Obrotro.Cmp
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Windows Location API's location object (CLSID_Location of locationapi.h), created by LocationProviderImp and
    /// used through ILocation.
    /// </summary>
    [ComImport, Guid("E5B8E079-EE6D-4E33-A438-C87F2E959254"), ClassInterface(ClassInterfaceType.None)]
    internal class COMLocation
    {
    }
}
