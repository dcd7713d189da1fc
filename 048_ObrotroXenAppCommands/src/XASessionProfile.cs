using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data Object describing a user's profile during a session.
    /// </summary>
    [DataContract]
    public class XASessionProfile : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves Path null and Size 0.
        /// </summary>
        internal XASessionProfile() { }

        /// <summary>
        /// Constructor for creating a session profile object from the path
        /// </summary>
        /// <param name="str">Session Path</param>
        public XASessionProfile(string str)
        {
            // Null or empty paths throw ArgumentNullException.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            // Size stays 0 here, so a profile whose size is truly zero looks the same as one whose
            // size was never given.
            Path = str;
        }

        /// <summary>
        /// Constructor for creating a session profile object from the path
        /// </summary>
        /// <param name="path">Profile Path on the client</param>
        /// <param name="size">Profile size</param>
        public XASessionProfile(string path, UInt64 size)
        {
            // Same check as the one-argument constructor, but the exception names "path".
            if (String.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            Path = path;
            // Size is unsigned, so a negative size cannot be stored.
            Size = size;
        }

        /// <summary>
        /// Profile Path
        /// </summary>
        [DataMember]
        public string Path { get; internal set; }

        /// <summary>
        /// Size
        /// </summary>
        [DataMember]
        public UInt64 Size { get; internal set; }

        /// <summary>
        /// ToString() Override for getting the Path.
        /// </summary>
        public override string ToString()
        {
            // Null when built without a path.
            return Path;
        }
    }
}
