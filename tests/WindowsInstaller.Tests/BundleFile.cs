/*
 * Writes the bundle as one byte array and saves it as a randomly named .exe under
 * TestEnvironment.Root, returning the path. The layout is the stub, then the UX cabinet, then the
 * attached cabinet. Cabinet lays out a single-folder MS-CAB file: header, folder entry, file
 * entries, then data blocks. Mszip compresses each block with the "CK" signature followed by raw
 * deflate data. The UInt16 and UInt32 helpers write all header fields little-endian.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace WindowsInstaller.Tests
{
    /// <summary>
    /// Writes a small bundle as the bootstrapper builds it: a PE stub with a ".wixburn" section that gives the offsets of
    /// the UX cabinet (holding the manifest as file "0") and of the attached container cabinet that follows it.
    /// </summary>
    internal static class BundleFile
    {
        /// <summary>
        /// Also written into the .wixburn data as the stub size, so the UX cabinet starts at byte
        /// 1024, right after the stub.
        /// </summary>
        private const int StubSize = 1024;

        public static string Write(string manifest, params (string Name, string Content)[] attachedFiles)
        {
            // The UX cabinet is MSZIP-compressed and holds the manifest as file "0". The attached
            // cabinet is stored uncompressed.
            var ux = Cabinet(true, ("0", manifest));
            var attached = Cabinet(false, attachedFiles);

            var stub = new byte[StubSize];
            stub[0] = (byte)'M';
            stub[1] = (byte)'Z';
            UInt32(stub, 60, 64);                       // offset of the PE header
            Encoding.ASCII.GetBytes("PE\0\0").CopyTo(stub, 64);
            UInt16(stub, 64 + 6, 1);                    // one section
            UInt16(stub, 64 + 20, 224);                 // optional header size
            // The section header starts after the 4-byte PE signature, the 20-byte file header and
            // the 224-byte optional header: 64 + 24 + 224 = 312.
            var section = 64 + 24 + 224;
            Encoding.ASCII.GetBytes(".wixburn").CopyTo(stub, section);
            // The section header's raw-data pointer is at offset 20, and the .wixburn fields are
            // then written relative to 512.
            UInt32(stub, section + 20, 512);            // raw data of the section
            UInt32(stub, 512 + 24, StubSize);           // stub size: the UX cabinet starts here
            UInt32(stub, 512 + 44, 2);                  // two containers
            UInt32(stub, 512 + 48, (uint)ux.Length);    // size of the UX cabinet

            var path = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".exe");
            Directory.CreateDirectory(TestEnvironment.Root);
            // Because the stub and the UX cabinet come first, the attached cabinet starts at 1024
            // + ux.Length.
            File.WriteAllBytes(path, stub.Concat(ux).Concat(attached).ToArray());
            return path;
        }

        private static byte[] Cabinet(bool mszip, params (string Name, string Content)[] files)
        {
            var names = files.Select(f => Encoding.UTF8.GetBytes(f.Name + "\0")).ToList();
            var folderData = files.SelectMany(f => Encoding.UTF8.GetBytes(f.Content)).ToArray();
            // A 36-byte header plus one 8-byte folder entry, so file entries start at 44.
            var filesOffset = 36 + 8;
            // Each file entry is 16 fixed bytes plus its null-terminated name. For the names "a0"
            // and "a1", data starts at 44 + 19 + 19 = 82.
            var dataOffset = filesOffset + names.Sum(n => 16 + n.Length);

            var blocks = new List<(byte[] Data, int Size)>();
            // The joined content is split into blocks of at most 32768 bytes, and each block keeps
            // its uncompressed size next to its stored bytes. Empty content produces no blocks.
            for (var start = 0; start < folderData.Length; start += 32768)
            {
                var chunk = folderData.Skip(start).Take(32768).ToArray();
                blocks.Add((mszip ? Mszip(chunk) : chunk, chunk.Length));
            }

            // Each data block takes an 8-byte header before its bytes.
            var cab = new byte[dataOffset + blocks.Sum(b => 8 + b.Data.Length)];
            Encoding.ASCII.GetBytes("MSCF").CopyTo(cab, 0);
            // The header records the total cabinet size at 8 and the offset of the first file
            // entry at 16.
            UInt32(cab, 8, (uint)cab.Length);
            UInt32(cab, 16, (uint)filesOffset);
            // Minor version 3 and major version 1, then one folder and the number of files.
            cab[24] = 3;
            cab[25] = 1;
            UInt16(cab, 26, 1);
            UInt16(cab, 28, (ushort)files.Length);
            // The folder entry gives the offset of the first data block, the block count, and the
            // compression type (1 for MSZIP, 0 for none).
            UInt32(cab, 36, (uint)dataOffset);
            UInt16(cab, 40, (ushort)blocks.Count);
            UInt16(cab, 42, (ushort)(mszip ? 1 : 0));

            var position = filesOffset;
            var offsetInFolder = 0;
            for (var i = 0; i < files.Length; i++)
            {
                // Sizes use UTF-8 byte counts, matching how folderData was built. Each file's
                // offset in the folder is the sum of the sizes before it.
                var size = Encoding.UTF8.GetByteCount(files[i].Content);
                UInt32(cab, position, (uint)size);
                UInt32(cab, position + 4, (uint)offsetInFolder);
                // Bytes 8 to 15 of each file entry stay zero, so every file belongs to folder 0.
                names[i].CopyTo(cab, position + 16);
                position += 16 + names[i].Length;
                offsetInFolder += size;
            }

            foreach (var block in blocks)
            {
                // Each block header holds the stored size at +4 and the uncompressed size at +6.
                // The checksum at +0 stays zero.
                UInt16(cab, position + 4, (ushort)block.Data.Length);
                UInt16(cab, position + 6, (ushort)block.Size);
                block.Data.CopyTo(cab, position + 8);
                position += 8 + block.Data.Length;
            }

            return cab;
        }

        private static byte[] Mszip(byte[] data)
        {
            var output = new MemoryStream();
            output.WriteByte((byte)'C');
            output.WriteByte((byte)'K');
            // leaveOpen keeps the MemoryStream usable after the DeflateStream is disposed. The
            // dispose flushes the final deflate data before ToArray reads it.
            using (var deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        private static void UInt16(byte[] buffer, int offset, ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(offset), value);

        private static void UInt32(byte[] buffer, int offset, uint value) => BinaryPrimitives.WriteUInt32LittleEndian(buffer.AsSpan(offset), value);
    }
}
