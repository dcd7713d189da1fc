// Stand-in for the cabinet engine of WiX DTF (Microsoft.Deployment.Compression.CompressionEngine and
// Microsoft.Deployment.Compression.Cab.CabEngine), which calls cabinet.dll. It reads one cabinet file (MS-CAB format)
// from a stream and unpacks a file from it into memory. Folders stored without compression or with MSZIP are read;
// Quantum and LZX folders and files that span cabinets are not.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Microsoft.Deployment.Compression
{
    public abstract class CompressionEngine : IDisposable
    {
        /// <summary>Files are always unpacked into memory here, so the setting changes nothing.</summary>
        public bool UseTempFiles { get; set; } = true;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Microsoft.Deployment.Compression.Cab
{
    public class CabEngine : CompressionEngine
    {
        private const int HeaderSize = 36;
        private const ushort FlagPreviousCabinet = 0x0001;
        private const ushort FlagNextCabinet = 0x0002;
        private const ushort FlagReservePresent = 0x0004;
        private const int MszipWindow = 32768;

        /// <summary>
        /// Reads the cabinet that starts at the stream's current position and returns a stream over the named file,
        /// or null when the cabinet holds no file of that name.
        /// </summary>
        public Stream Unpack(Stream archiveStream, string path)
        {
            var header = new byte[HeaderSize];
            archiveStream.ReadExactly(header, 0, HeaderSize);
            if (header[0] != 'M' || header[1] != 'S' || header[2] != 'C' || header[3] != 'F')
                throw new InvalidDataException("The stream does not hold a cabinet file.");

            var cabinetSize = (int)BinaryPrimitives.ReadUInt32LittleEndian(header.AsSpan(8));
            var cab = new byte[cabinetSize];
            Buffer.BlockCopy(header, 0, cab, 0, HeaderSize);
            archiveStream.ReadExactly(cab, HeaderSize, cabinetSize - HeaderSize);

            var filesOffset = (int)UInt32(cab, 16);
            var folderCount = UInt16(cab, 26);
            var fileCount = UInt16(cab, 28);
            var flags = UInt16(cab, 30);

            var position = HeaderSize;
            int folderReserve = 0, dataReserve = 0;
            if ((flags & FlagReservePresent) != 0)
            {
                folderReserve = cab[position + 2];
                dataReserve = cab[position + 3];
                position += 4 + UInt16(cab, position);
            }
            if ((flags & FlagPreviousCabinet) != 0)
                position = SkipString(cab, SkipString(cab, position));
            if ((flags & FlagNextCabinet) != 0)
                position = SkipString(cab, SkipString(cab, position));
            var foldersOffset = position;

            position = filesOffset;
            for (var i = 0; i < fileCount; i++)
            {
                var size = (int)UInt32(cab, position);
                var offsetInFolder = (int)UInt32(cab, position + 4);
                var folder = UInt16(cab, position + 8);
                var nameEnd = Array.IndexOf(cab, (byte)0, position + 16);
                var name = Encoding.UTF8.GetString(cab, position + 16, nameEnd - position - 16);
                position = nameEnd + 1;

                if (!string.Equals(name, path, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (folder >= folderCount)
                    throw new NotSupportedException("The file " + name + " continues in another cabinet.");

                var folderEntry = foldersOffset + folder * (8 + folderReserve);
                var data = ReadFolder(cab, (int)UInt32(cab, folderEntry), UInt16(cab, folderEntry + 4), UInt16(cab, folderEntry + 6), dataReserve, offsetInFolder + size);
                return new MemoryStream(data, offsetInFolder, size, false);
            }

            return null;
        }

        /// <summary>Unpacks the data blocks of a folder until at least <paramref name="needed"/> bytes are out.</summary>
        private static byte[] ReadFolder(byte[] cab, int position, int blockCount, int compression, int dataReserve, int needed)
        {
            var output = new MemoryStream();
            for (var i = 0; i < blockCount && output.Length < needed; i++)
            {
                var compressedSize = UInt16(cab, position + 4);
                var uncompressedSize = UInt16(cab, position + 6);
                var start = position + 8 + dataReserve;
                switch (compression & 0x000F)
                {
                    case 0:
                        output.Write(cab, start, compressedSize);
                        break;
                    case 1:
                        InflateMszipBlock(cab, start, compressedSize, uncompressedSize, output);
                        break;
                    default:
                        throw new NotSupportedException("Cabinet compression type " + (compression & 0x000F) + " is not supported.");
                }
                position = start + compressedSize;
            }

            if (output.Length < needed)
                throw new InvalidDataException("The cabinet folder ends before the file does.");
            return output.ToArray();
        }

        /// <summary>
        /// An MSZIP block is "CK" and a deflate stream whose back-references may reach into the previous 32 KB of the
        /// folder. DeflateStream takes no preset dictionary, so that window is put in front as a stored deflate block.
        /// </summary>
        private static void InflateMszipBlock(byte[] cab, int start, int length, int uncompressedSize, MemoryStream output)
        {
            if (length < 2 || cab[start] != 'C' || cab[start + 1] != 'K')
                throw new InvalidDataException("An MSZIP block lacks its signature.");

            var windowLength = (int)Math.Min(MszipWindow, output.Length);
            var input = new MemoryStream();
            if (windowLength > 0)
            {
                input.WriteByte(0);
                input.WriteByte((byte)windowLength);
                input.WriteByte((byte)(windowLength >> 8));
                input.WriteByte((byte)~windowLength);
                input.WriteByte((byte)(~windowLength >> 8));
                input.Write(output.GetBuffer(), (int)output.Length - windowLength, windowLength);
            }
            input.Write(cab, start + 2, length - 2);
            input.Position = 0;

            var block = new byte[windowLength + uncompressedSize];
            using (var inflater = new DeflateStream(input, CompressionMode.Decompress))
            {
                inflater.ReadExactly(block, 0, block.Length);
            }
            output.Write(block, windowLength, uncompressedSize);
        }

        private static int SkipString(byte[] cab, int position) => Array.IndexOf(cab, (byte)0, position) + 1;

        private static ushort UInt16(byte[] cab, int position) => BinaryPrimitives.ReadUInt16LittleEndian(cab.AsSpan(position));

        private static uint UInt32(byte[] cab, int position) => BinaryPrimitives.ReadUInt32LittleEndian(cab.AsSpan(position));
    }
}
