/*
 * Holds a session task record where only Version is public. The session id, user name and client
 * name are private, so only code inside the class can reach them.
 */
namespace Obrotro.IMA
{
    using System;
    using System.Runtime.CompilerServices;

    public class SessionTask : ImaCustomData
    {
        public uint Version { get; set; }

        private uint SessionId { get; set; }

        private string UserName { get; set; }

        private string ClientName { get; set; }
    }
}
