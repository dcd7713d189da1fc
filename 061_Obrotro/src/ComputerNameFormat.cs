namespace Obrotro
{
    /// <summary>
    /// Specifies the type of computer name; the values match the native COMPUTER_NAME_FORMAT.
    /// </summary>
    public enum ComputerNameFormat
    {
        NetBios = 0,
        DnsHostName = 1,
        DnsDomain = 2,
        DnsFullyQualified = 3,
        PhysicalNetBios = 4,
        PhysicalDnsHostName = 5,
        PhysicalDnsDomain = 6,
        PhysicalDnsFullyQualified = 7
    }
}
