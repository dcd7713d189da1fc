using System;


namespace Obrotro.IMA
{
    /// <summary>
    /// This class represents a user table, which contains a user list and used in <see cref="MFAppDetailsV5">
    /// MFAppDetailsV5</see> object.
    /// </summary>
    public class MFAppDetailsUserTable : ICustomMarshalledType
    {

        /// <summary>
        /// An array of users objects.
        /// </summary>
        public string[] Users { get; set; }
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

            // The count is cast to ushort, so more than 65535 users would wrap the count; a null
            // Users throws.
            UInt16 count = (UInt16)Users.Length;
            writer.Write(count);
            foreach (string userName in Users)
            {
                // Names are written in array order with no check for duplicates or nulls.
                writer.Write(userName);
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

            // The ushort prefix limits the table to 65535 users.
            UInt16 numTableEntries = reader.ReadUShort();
            // Any earlier Users array is replaced.
            Users = new string[numTableEntries];
            for (int i = 0; i < numTableEntries; i++)
            {
                Users[i] = reader.ReadString();
            }
        }
    }
}
