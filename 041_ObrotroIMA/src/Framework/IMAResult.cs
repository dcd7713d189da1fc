using System;
using System.Globalization;

namespace Obrotro.IMA
{
    /// <summary>
    /// Result code of an IMA call. The value is laid out like an HRESULT: the top bit marks an
    /// error, bits 16-30 hold the facility and the low 16 bits the code, so any negative value is
    /// an error. It travels on the wire as a 32-bit integer.
    /// </summary>
    public struct IMAResult : IEquatable<IMAResult>
    {
        public static readonly IMAResult Success = new IMAResult(0);
        public static readonly IMAResult Failure = new IMAResult(true, 0, 1);
        public static readonly IMAResult InvalidArgument = new IMAResult(true, 0, 2);
        public static readonly IMAResult AccessDenied = new IMAResult(true, 0, 3);
        public static readonly IMAResult Timeout = new IMAResult(true, 0, 4);
        public static readonly IMAResult TooBusy = new IMAResult(true, 0, 5);
        public static readonly IMAResult DestinationUnreachable = new IMAResult(true, 0, 6);
        public static readonly IMAResult EntryNotFound = new IMAResult(true, 50, 7);

        private readonly int value;

        public IMAResult(int value)
        {
            this.value = value;
        }

        public IMAResult(bool isError, int facility, int code)
        {
            this.value = (isError ? unchecked((int)0x80000000) : 0) | ((facility & 0x7FFF) << 16) | (code & 0xFFFF);
        }

        public int Value
        {
            get { return this.value; }
        }

        public bool IsError
        {
            get { return this.value < 0; }
        }

        /// <summary>
        /// Readable text for the code: the name of a known result, otherwise facility and code.
        /// </summary>
        public string Message
        {
            get
            {
                string name = null;
                if (this == Success) name = "Success";
                else if (this == Failure) name = "Failure";
                else if (this == InvalidArgument) name = "Invalid argument";
                else if (this == AccessDenied) name = "Access denied";
                else if (this == Timeout) name = "Timeout";
                else if (this == TooBusy) name = "Too busy";
                else if (this == DestinationUnreachable) name = "Destination unreachable";
                else if (this == EntryNotFound) name = "Entry not found";
                string text = String.Format(CultureInfo.InvariantCulture, "IMA result 0x{0:X8} (facility {1}, code {2})",
                    this.value, (this.value >> 16) & 0x7FFF, this.value & 0xFFFF);
                return name == null ? text : name + ": " + text;
            }
        }

        public override string ToString()
        {
            return Message;
        }

        public bool Equals(IMAResult other)
        {
            return this.value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is IMAResult && Equals((IMAResult)obj);
        }

        public override int GetHashCode()
        {
            return this.value;
        }

        public static bool operator ==(IMAResult a, IMAResult b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(IMAResult a, IMAResult b)
        {
            return a.value != b.value;
        }
    }
}
