/*
 * Product level data: MFProductLevelInfo holds four numeric levels, and MFProductLevelInfo2 wraps
 * one alongside string version, feature and service pack values.
 */
namespace Obrotro.IMA
{
    public class MFProductLevelInfo : ImaCustomData
    {
        public uint FRLevel { get; set; }
        public uint ProductFamilyLevel { get; set; }
        public uint ServicePackLevel { get; set; }
        public uint ProductVersion { get; set; }
    }

    public class MFProductLevelInfo2 : ImaCustomData
    {
        public MFProductLevelInfo OldProductLevel { get; set; }
        public string ProductVersion { get; set; }
        public string ProductFeature { get; set; }
        public string ServicePackLevel { get; set; }
    }
}
