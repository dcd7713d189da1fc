using System;

namespace Obrotro.IMA
{
    /// <summary>
    /// Represents a Load Evaluator.  See <see cref="ICustomMarshalledType" />.
    /// </summary>
    public class LMLoadEvaluator : ICustomMarshalledType
    {
        /// <summary>
        /// The Load Evaluator UID.
        /// </summary>
        public ulong Uid { get; set; }
        /// <summary>
        /// The Load Evaluator Name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The Load Evaluator Description.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Whether this Load Evaluator is a default.
        /// </summary>
        public bool IsDefault { get; set; }
        /// <summary>
        /// Method required by the <see cref="ICustomMarshalledType" /> interface.
        /// </summary>
        /// <param name="writer">MessageWriter object that the Load Evaluator data will be written to.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if parameter 'writer' is null.</exception>
        /// <exception cref="System.ImaException">Thrown if an IMA related exception occurs.  Do not derrive from this exception.</exception>
        public virtual void Marshal(MessageWriter writer)
        {
            // Writing the Uid only when nonzero lets a zero Uid mean a new evaluator whose message
            // carries no id.
            if (writer == null)
                throw new ArgumentNullException("writer");

            // IsDefault is never written, although UnMarshal reads a trailing byte for it.
            if (Uid != 0)
                writer.Write(Uid);
            writer.Write(Name);
            writer.Write(Description);
        }
        /// <summary>
        /// Method required by the <see cref="ICustomMarshalledType" /> interface.
        /// </summary>
        /// <param name="reader">MessageReader object to used to retrieve the data from that need to un marshaled into this object.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if parameter 'reader' is null.</exception>
        /// <exception cref="System.ImaException">Thrown if an IMA related exception occurs.  Do not derrive from this exception.</exception>
        public virtual void UnMarshal(MessageReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // Field order on read is Name, Uid, Description, default flag, which differs from the
            // write order.
            Name = reader.ReadString();
            Uid = reader.ReadULong();
            Description = reader.ReadString();
            // Any nonzero byte reads as true.
            IsDefault = Convert.ToBoolean(reader.ReadByte());
        } // UnMarshal(MessageReader reader).
    } // Class LMLoadEvaluator.
} // Nmeaspace Obrotro.IMA.
