/*
 * Plain holders for evaluator assignments: LEAssignment pairs an Leuid with server uids and LEApp
 * entries carrying their own.
 */
namespace Obrotro.IMA
{
    public class LEApp : ImaCustomData
    {
        public ulong AppUid { get; set; }
        public ulong[] ServerUids { get; set; }
    }

    public class LEAssignment : ImaCustomData
    {
        public ulong Leuid { get; set; }
        public ulong[] ServerUids { get; set; }
        public LEApp[] Apps { get; set; }
    }
}
