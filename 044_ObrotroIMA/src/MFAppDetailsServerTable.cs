using System;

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
            // Builds fresh config objects on each read, so changing their program, directory or
            // settings has no effect.
            get
            {
                // A null ServerArray yields an empty array.
                int count = (ServerArray != null) ? ServerArray.Length : 0;
                MFAppServerConfig[] configs = new MFAppServerConfig[count];
                for (int i = 0; i < count; i++)
                {
                    configs[i] = new MFAppServerConfig { ServerUid = ServerArray[i] };
                }
                return configs;
            }
            set
            {
                // Only ServerUid of each entry is kept; other fields are dropped, and a null
                // element throws.
                int count = (value != null) ? value.Length : 0;
                ServerArray = new ulong[count];
                for (int i = 0; i < count; i++)
                {
                    ServerArray[i] = value[i].ServerUid;
                }
            }
        }

        public ulong[] ServerArray { get; set; }

   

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

            // A null ServerArray throws; the count is cast to ushort.
            UInt16 numTableEntries = (UInt16)ServerArray.Length;
            writer.Write(numTableEntries);
            foreach (ulong serverUid in ServerArray)
            {
                writer.Write(serverUid);

                // Each entry always carries an empty program, an empty directory and zero
                // settings, whatever the configs held.
                String initialProgram = "";
                String workingDirectory = "";
                byte settings = 0;
                writer.Write(initialProgram);
                writer.Write(workingDirectory);
                writer.Write(settings);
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

            // Each entry holds a uid, two strings and a settings byte; only the uid is kept.
            UInt16 numTableEntries = reader.ReadUShort();
            ServerArray = new ulong[numTableEntries];
            for (int i = 0; i < numTableEntries; i++)
            {
                ServerArray[i] = reader.ReadULong();
                // Read to advance the stream; the values are discarded.
                reader.ReadString();
                reader.ReadString();
                reader.ReadByte();
            }
        }
    }
}
