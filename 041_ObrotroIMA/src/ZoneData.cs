/*
 * Two ImaCustomData property bags: a zone name with an array of server-name and byte ranking
 * pairs.
 */
namespace Obrotro.IMA
{
#region generated code - DO NOT MODIFY!
    public class ImaZoneMemberRanking : ImaCustomData
    {
        public string   ServerName { get; set; }
        public byte     Ranking { get; set; }
    }
    public class ImaZoneData : ImaCustomData
    {
        public string                ZoneName { get; set; }
        /// <summary>
        /// Rankings starts null; each Ranking byte holds 0 to 255.
        /// </summary>
        public ImaZoneMemberRanking[] Rankings { get; set; }
    }
#endregion
}
