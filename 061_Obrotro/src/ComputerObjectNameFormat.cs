namespace Obrotro
{
    /// <summary>
    /// Specifies the format of a directory object name; the values match the native
    /// EXTENDED_NAME_FORMAT.
    /// </summary>
    public enum ComputerObjectNameFormat
    {
        Unknown = 0,
        FullyQualifiedDN = 1,
        SamCompatible = 2,
        Display = 3,
        UniqueId = 6,
        Canonical = 7,
        UserPrincipal = 8,
        CanonicalEx = 9,
        ServicePrincipal = 10,
        DnsDomain = 12
    }
}
