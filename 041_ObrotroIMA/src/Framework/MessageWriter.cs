using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obrotro.IMA
{
    /// <summary>
    /// Writes the IMA wire format into a stream, little-endian:
    /// bool and byte take 1 byte, 16/32/64-bit integers their size; a string is a 32-bit count of
    /// UTF-16 code units including the terminating zero, then the units (a null string is a count
    /// of 0); a byte array is a 32-bit length then the bytes; other arrays and lists are a 32-bit
    /// count then the elements; enums use their underlying type; HostId, UID and IMAResult their
    /// integer value; ICustomMarshalledType values write themselves.
    /// </summary>
    public class MessageWriter
    {
        private readonly Stream stream;

        public MessageWriter(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            this.stream = stream;
        }

        public long Position
        {
            get { return this.stream.Position; }
            set { this.stream.Position = value; }
        }

        public void Write(byte value)
        {
            this.stream.WriteByte(value);
        }

        public void Write(bool value)
        {
            this.stream.WriteByte(value ? (byte)1 : (byte)0);
        }

        public void Write(short value)
        {
            WriteRaw(BitConverter.GetBytes(value));
        }

        public void Write(ushort value)
        {
            WriteRaw(BitConverter.GetBytes(value));
        }

        public void Write(int value)
        {
            WriteRaw(BitConverter.GetBytes(value));
        }

        public void Write(uint value)
        {
            WriteRaw(BitConverter.GetBytes(value));
        }

        public void Write(long value)
        {
            WriteRaw(BitConverter.GetBytes(value));
        }

        public void Write(ulong value)
        {
            WriteRaw(BitConverter.GetBytes(value));
        }

        public void Write(string value)
        {
            if (value == null)
            {
                Write((uint)0);
                return;
            }
            Write((uint)(value.Length + 1));
            WriteRaw(Encoding.Unicode.GetBytes(value));
            Write((ushort)0);
        }

        /// <summary>
        /// Writes a byte array with its 32-bit length in front.
        /// </summary>
        public void Write(byte[] value)
        {
            if (value == null)
            {
                Write((uint)0);
                return;
            }
            Write((uint)value.Length);
            this.stream.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Writes count bytes of buffer from offset, with no length in front.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            this.stream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Writes the bytes of buffer with no length in front; the reader finds the end of the
        /// data at the end of the message.
        /// </summary>
        public void WriteNoLength(byte[] buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            this.stream.Write(buffer, 0, buffer.Length);
        }

        public void Write<T>(T value)
        {
            Write(typeof(T), value);
        }

        /// <summary>
        /// Writes value in the wire form of type (a by-ref type is written as its element type).
        /// </summary>
        public void Write(Type type, object value)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            if (type.IsByRef)
                type = type.GetElementType();

            if (type.IsEnum)
            {
                Write(Enum.GetUnderlyingType(type), Convert.ChangeType(value, Enum.GetUnderlyingType(type), System.Globalization.CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(byte)) { Write((byte)value); return; }
            if (type == typeof(sbyte)) { Write(unchecked((byte)(sbyte)value)); return; }
            if (type == typeof(bool)) { Write((bool)value); return; }
            if (type == typeof(short)) { Write((short)value); return; }
            if (type == typeof(ushort)) { Write((ushort)value); return; }
            if (type == typeof(char)) { Write((ushort)(char)value); return; }
            if (type == typeof(int)) { Write((int)value); return; }
            if (type == typeof(uint)) { Write((uint)value); return; }
            if (type == typeof(long)) { Write((long)value); return; }
            if (type == typeof(ulong)) { Write((ulong)value); return; }
            if (type == typeof(string)) { Write((string)value); return; }
            if (type == typeof(byte[])) { Write((byte[])value); return; }
            if (type == typeof(IMAResult)) { Write(((IMAResult)value).Value); return; }
            if (type == typeof(HostId)) { Write(((HostId)value).Value); return; }
            if (type == typeof(UID)) { Write(((UID)value).Value); return; }
            if (typeof(ICustomMarshalledType).IsAssignableFrom(type))
            {
                // A missing record is written as a default one, so the layout stays intact.
                ICustomMarshalledType custom = (ICustomMarshalledType)(value ?? Activator.CreateInstance(type));
                custom.Marshal(this);
                return;
            }
            Type elementType = GetElementType(type);
            if (elementType != null)
            {
                IList list = value as IList;
                if (list == null)
                {
                    Write((uint)0);
                    return;
                }
                Write((uint)list.Count);
                foreach (object item in list)
                {
                    Write(elementType, item);
                }
                return;
            }
            throw new NotSupportedException("Type " + type + " cannot be written to an IMA message");
        }

        /// <summary>
        /// The element type of an array or of a generic list/collection interface, otherwise null.
        /// </summary>
        internal static Type GetElementType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                if (definition == typeof(IList<>) || definition == typeof(List<>) || definition == typeof(ICollection<>)
                    || definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyList<>))
                    return type.GetGenericArguments()[0];
            }
            return null;
        }

        private void WriteRaw(byte[] bytes)
        {
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            this.stream.Write(bytes, 0, bytes.Length);
        }
    }
}
