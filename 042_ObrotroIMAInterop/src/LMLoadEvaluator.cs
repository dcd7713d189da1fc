/*
 * Encodes and decodes a load evaluator record for IMA. Marshal writes Name and Description,
 * preceded by Uid when it is set. UnMarshal reads Name, Uid, Description and a trailing byte that
 * becomes IsDefault.
 */
namespace Obrotro.IMA.Interop
{
    #region System Using Statements
    using System;
    #endregion

    #region Shared Using Statements
    using Obrotro.IMA;
    #endregion
    
    public class LMLoadEvaluator : ICustomMarshalledType
    {
        // The Uid is only written when it is non-zero.
        public UInt64 Uid { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public Boolean IsDefault { get; set; }

        public virtual void Marshal(MessageWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (this.Uid != 0)
            {
                writer.Write(this.Uid);
            }
            writer.Write(this.Name);
            writer.Write(this.Description);
        }

        /// <summary>
        /// Reads in the order Name, Uid, Description, flag byte. Any non-zero byte makes IsDefault
        /// true; for example, 2 yields true. Marshal never writes IsDefault.
        /// </summary>
        public virtual void UnMarshal(MessageReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            this.Name = reader.ReadString();
            this.Uid = reader.ReadULong();
            this.Description = reader.ReadString();
            this.IsDefault = Convert.ToBoolean(reader.ReadByte());
        }
    }
}
