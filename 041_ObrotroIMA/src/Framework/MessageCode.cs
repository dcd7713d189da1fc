using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Obrotro.IMA
{
    /// <summary>
    /// Identifies a message: the authority (the subsystem that defines it) and the message id
    /// within that subsystem. Passed by value to the native client, so the layout is two 16-bit
    /// fields. A reply carries the request's code with the reply bit (0x8000) set in the id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MessageCode : IEquatable<MessageCode>
    {
        private const ushort ReplyBit = 0x8000;

        private short authority;
        private ushort messageId;

        public MessageCode(SubSystemId authority, ushort messageId)
        {
            this.authority = (short)authority;
            this.messageId = messageId;
        }

        public SubSystemId Authority
        {
            get { return (SubSystemId)this.authority; }
        }

        public ushort MessageId
        {
            get { return this.messageId; }
        }

        public bool IsReply
        {
            get { return (this.messageId & ReplyBit) != 0; }
        }

        public MessageCode AsRequest()
        {
            return new MessageCode(Authority, (ushort)(this.messageId & ~ReplyBit));
        }

        public MessageCode AsReply()
        {
            return new MessageCode(Authority, (ushort)(this.messageId | ReplyBit));
        }

        public bool Equals(MessageCode other)
        {
            return this.authority == other.authority && this.messageId == other.messageId;
        }

        public override bool Equals(object obj)
        {
            return obj is MessageCode && Equals((MessageCode)obj);
        }

        public override int GetHashCode()
        {
            return (this.authority << 16) | this.messageId;
        }

        public static bool operator ==(MessageCode a, MessageCode b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(MessageCode a, MessageCode b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0}:{1}{2}", Authority, this.messageId & ~ReplyBit, IsReply ? " (reply)" : "");
        }
    }

    /// <summary>
    /// A service: a subsystem and the revision of its interface. Value packs the two as
    /// subsystem in the high 16 bits and revision in the low 16 bits, the form the native
    /// service locator takes.
    /// </summary>
    public struct ServiceId : IEquatable<ServiceId>
    {
        private SubSystemId subSystem;
        private ushort revision;

        public ServiceId(SubSystemId subSystem, ushort revision)
        {
            this.subSystem = subSystem;
            this.revision = revision;
        }

        public SubSystemId SubSystem
        {
            get { return this.subSystem; }
        }

        public ushort Revision
        {
            get { return this.revision; }
        }

        public uint Value
        {
            get { return ((uint)(ushort)this.subSystem << 16) | this.revision; }
        }

        public bool Equals(ServiceId other)
        {
            return this.subSystem == other.subSystem && this.revision == other.revision;
        }

        public override bool Equals(object obj)
        {
            return obj is ServiceId && Equals((ServiceId)obj);
        }

        public override int GetHashCode()
        {
            return (int)Value;
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} rev {1}", this.subSystem, this.revision);
        }
    }
}
