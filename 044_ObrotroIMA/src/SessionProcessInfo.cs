/*
 * Records one process in a session: its ID, name and parent ID.
 */
namespace Obrotro.IMA
{
    public class SessionProcessInfo : ImaCustomData
    {
        public uint ProcessId { get; set; }
        public string ProcessName { get; set; }
        public uint ParentId { get; set; }
    }
}
