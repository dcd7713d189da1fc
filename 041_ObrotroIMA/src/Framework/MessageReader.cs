/*
 * Decodes the little-endian layout that MessageWriter produces, reading straight from the given
 * stream at its current position. The fixed-size readers go through ReadRaw, which fixes byte
 * order, and ReadBytes, which loops until the full count arrives. Read(Type) picks a form by type
 * and calls itself for enum underlying types and for the elements of arrays and lists. Lengths
 * read from the data are checked against the bytes left through CheckAvailable, but only on a
 * seekable stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obrotro.IMA
{
    /// <summary>
    /// Reads the IMA wire format written by <see cref="MessageWriter"/>. Reading past the end of
    /// the data throws EndOfStreamException.
    /// </summary>
    public class MessageReader
    {
        private readonly Stream stream;

        public MessageReader(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            this.stream = stream;
        }

        public long Position
        {
            get { return this.stream.Position; }
        }

        public long Seek(long offset, SeekOrigin origin)
        {
            return this.stream.Seek(offset, origin);
        }

        public byte ReadByte()
        {
            int b = this.stream.ReadByte();
            // Stream.ReadByte returns -1 at end of stream, so a negative value means the data ran
            // out.
            if (b < 0)
                throw new EndOfStreamException("IMA message ended before the data expected");
            return (byte)b;
        }

        public bool ReadBool()
        {
            // Any nonzero byte reads as true, although the writer only ever writes 1 or 0.
            return ReadByte() != 0;
        }

        public short ReadShort()
        {
            return BitConverter.ToInt16(ReadRaw(2), 0);
        }

        public ushort ReadUShort()
        {
            return BitConverter.ToUInt16(ReadRaw(2), 0);
        }

        public int ReadInt()
        {
            return BitConverter.ToInt32(ReadRaw(4), 0);
        }

        public uint ReadUInt()
        {
            return BitConverter.ToUInt32(ReadRaw(4), 0);
        }

        public long ReadLong()
        {
            return BitConverter.ToInt64(ReadRaw(8), 0);
        }

        public ulong ReadULong()
        {
            return BitConverter.ToUInt64(ReadRaw(8), 0);
        }

        /// <summary>
        /// Reads a counted, zero-terminated UTF-16 string; a count of 0 gives null.
        /// </summary>
        public string ReadString()
        {
            // The count includes the terminating zero, so "ab" arrives as count 3 followed by 6
            // bytes.
            uint count = ReadUInt();
            if (count == 0)
                return null;
            // Widening to long before doubling keeps a large count from wrapping around in uint
            // arithmetic before the comparison.
            CheckAvailable((long)count * 2);
            string text = Encoding.Unicode.GetString(ReadBytes((int)count * 2));
            // Cutting at the first zero drops the terminator, along with anything after an
            // embedded zero; text with no zero is returned whole.
            int end = text.IndexOf('\0');
            return end >= 0 ? text.Substring(0, end) : text;
        }

        /// <summary>
        /// Reads a byte array written with its 32-bit length in front.
        /// </summary>
        public byte[] ReadByteArray()
        {
            uint length = ReadUInt();
            // A length of 0 gives an empty array, so a null array written by MessageWriter reads
            // back as empty rather than null.
            CheckAvailable(length);
            return ReadBytes((int)length);
        }

        /// <summary>
        /// Reads exactly count bytes that have no length in front.
        /// </summary>
        public byte[] ReadByteArray(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            CheckAvailable(count);
            return ReadBytes(count);
        }

        public T Read<T>()
        {
            return (T)Read(typeof(T));
        }

        /// <summary>
        /// Reads a value in the wire form of type (a by-ref type is read as its element type).
        /// </summary>
        public object Read(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            // Parameters declared ref or out show up in reflection as by-ref types, so they are
            // read as their element type.
            if (type.IsByRef)
                type = type.GetElementType();

            if (type.IsEnum)
                return Enum.ToObject(type, Read(Enum.GetUnderlyingType(type)));
            if (type == typeof(byte)) return ReadByte();
            // The unchecked cast reinterprets the bits, so byte 0xFF reads as -1.
            if (type == typeof(sbyte)) return unchecked((sbyte)ReadByte());
            if (type == typeof(bool)) return ReadBool();
            if (type == typeof(short)) return ReadShort();
            if (type == typeof(ushort)) return ReadUShort();
            if (type == typeof(char)) return (char)ReadUShort();
            if (type == typeof(int)) return ReadInt();
            if (type == typeof(uint)) return ReadUInt();
            if (type == typeof(long)) return ReadLong();
            if (type == typeof(ulong)) return ReadULong();
            if (type == typeof(string)) return ReadString();
            if (type == typeof(byte[])) return ReadByteArray();
            if (type == typeof(IMAResult)) return new IMAResult(ReadInt());
            if (type == typeof(HostId)) return new HostId(ReadUInt());
            if (type == typeof(UID)) return new UID(ReadULong());
            if (typeof(ICustomMarshalledType).IsAssignableFrom(type))
            {
                // The type needs a public parameterless constructor, or must be a value type; the
                // new instance then fills itself from this reader.
                ICustomMarshalledType custom = (ICustomMarshalledType)Activator.CreateInstance(type);
                custom.UnMarshal(this);
                return custom;
            }
            // GetElementType returns non-null only for arrays and for List<T>, IList<T>,
            // ICollection<T>, IEnumerable<T> and IReadOnlyList<T>.
            Type elementType = MessageWriter.GetElementType(type);
            if (elementType != null)
            {
                uint count = ReadUInt();
                // Every element takes at least one byte, so a count beyond the data left is corrupt.
                CheckAvailable(count);
                Array items = Array.CreateInstance(elementType, (int)count);
                for (int i = 0; i < count; i++)
                {
                    items.SetValue(Read(elementType), i);
                }
                // For the list and interface types, a List<T> is returned, since it implements
                // each of the interfaces GetElementType accepts.
                if (type.IsArray)
                    return items;
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (object item in items)
                    list.Add(item);
                return list;
            }
            throw new NotSupportedException("Type " + type + " cannot be read from an IMA message");
        }

        private void CheckAvailable(long count)
        {
            // On a non-seekable stream the check is skipped, and short data instead surfaces as
            // EndOfStreamException from ReadBytes.
            if (this.stream.CanSeek && count > this.stream.Length - this.stream.Position)
                throw new EndOfStreamException("IMA message is shorter than the length it announces");
        }

        private byte[] ReadBytes(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                // Stream.Read may return fewer bytes than requested, so the loop keeps reading; a
                // return of 0 means the stream has ended.
                int n = this.stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException("IMA message ended before the data expected");
                read += n;
            }
            return buffer;
        }

        private byte[] ReadRaw(int count)
        {
            byte[] bytes = ReadBytes(count);
            // The wire is little-endian while BitConverter uses machine order, so on a big-endian
            // host the bytes are reversed before conversion.
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }
    }
}
