namespace Obrotro
{
    /// <summary>
    /// Specifies the operating system product type; the values match the WMI
    /// Win32_OperatingSystem ProductType numbers.
    /// </summary>
    public enum OperatingSystemProductType
    {
        Unknown = 0,
        Workstation = 1,
        DomainController = 2,
        Server = 3
    }
}
