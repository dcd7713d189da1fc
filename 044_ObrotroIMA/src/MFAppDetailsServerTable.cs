using System;
using System.Linq;

namespace Obrotro.IMA 
{
    /// <summary>
    /// This class represents an server table, which contains a server list and is used in
    /// <see cref="MFAppDetailsV5">MFAppDetailsV5</see> object.
    /// </summary>
    public class MFAppDetailsServerTable : ICustomMarshalledType
    {
        /// <summary>
        /// Collection of Application-Server Configurations.
        /// </summary>
        public MFAppServerConfig[] Servers 
        { 
            // The entries themselves are kept, so a change to an entry's program, directory or
            // settings is written with the table.
            get
            {
                // A table with no entries yields an empty array.
                return this.servers ?? new MFAppServerConfig[0];
            }
            set
            {
                this.servers = value ?? new MFAppServerConfig[0];
            }
        }

        /// <summary>
        /// The server uids of the entries; setting it makes one entry with no program, directory
        /// or settings per uid.
        /// </summary>
        public ulong[] ServerArray
        {
            get { return this.servers == null ? null : this.servers.Select(s => s.ServerUid).ToArray(); }
            set { this.servers = value == null ? null : value.Select(uid => new MFAppServerConfig { ServerUid = uid }).ToArray(); }
        }

        private MFAppServerConfig[] servers;

   

        /// <summary>
        /// Method required by the <see cref="ICustomMarshalledType" /> interface.
        /// </summary>
        /// <param name="writer">MessageWriter object that the Load Evaluator data will be written to.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if parameter 'writer' is null.</exception>
        /// <exception cref="System.ImaException">Thrown if an IMA related exception occurs.  Do not derrive from this exception.</exception>
        public void  Marshal( MessageWriter writer )
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            // A table never given entries throws; the count is cast to ushort.
            UInt16 numTableEntries = (UInt16)this.servers.Length;
            writer.Write(numTableEntries);
            foreach (MFAppServerConfig server in this.servers)
            {
                writer.Write(server.ServerUid);
                writer.Write(server.InitialProgram ?? "");
                writer.Write(server.WorkingDirectory ?? "");
                writer.Write(server.Settings);
            }
        }
        /// <summary>
        /// Method required by the <see cref="ICustomMarshalledType" /> interface.
        /// </summary>
        /// <param name="reader">MessageReader object that the will be used to retrieve the data that needs to be unmarshaled into this object.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if parameter 'reader' is null.</exception>
        /// <exception cref="System.ImaException">Thrown if an IMA related exception occurs.  Do not derrive from this exception.</exception>
        public void  UnMarshal( MessageReader reader )
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // Each entry holds a uid, two strings and a settings byte.
            UInt16 numTableEntries = reader.ReadUShort();
            this.servers = new MFAppServerConfig[numTableEntries];
            for (int i = 0; i < numTableEntries; i++)
            {
                this.servers[i] = new MFAppServerConfig { ServerUid = reader.ReadULong(), InitialProgram = reader.ReadString(), WorkingDirectory = reader.ReadString(), Settings = reader.ReadByte() };
            }
        }
    }
}
