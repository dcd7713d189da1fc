using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;

namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    public sealed class BundleReader : IDisposable
    {
        private uint _uxOffset;
        private uint _acOffset;
        internal Stream Stream;
        internal CabEngine Engine;
        private bool _disposed;
        public ILogContext LogContext { get; }
        public string Tag { get; private set; }

        public BundleReader(string bundlePath, ILogContext logContext)
        {
            LogContext = logContext;
            // The stream stays open for the reader's lifetime because GetStream unpacks from it on
            // demand.
            Stream = File.OpenRead(bundlePath);
            Engine = new CabEngine { UseTempFiles = false };
        }

        public bool ReadBundle()
        {
            try
            {
                FindCabOffsets(Stream);

                // The manifest is the entry named "0" in the UX cabinet, so the offsets must be
                // found first.
                Manifest = XDocument.Load(Engine.Unpack(new SubStream(Stream, _uxOffset), "0"));

                var serializer = new XmlSerializer(typeof(Payload), "http://schemas.microsoft.com/wix/2008/Burn");
                var msiPackageSerializer = new XmlSerializer(typeof(MsiPackagePayload), "http://schemas.microsoft.com/wix/2008/Burn");
                var registrationSerializer = new XmlSerializer(typeof(RegistrationPayload), "http://schemas.microsoft.com/wix/2008/Burn");

                // Add each UX file
                var uxPayloads = Manifest.XPathSelectElements("//*[local-name()='UX']/*[local-name()='Payload']")
                                         .Select(e => (Payload) serializer.Deserialize(e.CreateReader())).ToList();

                uxPayloads.ForEach(f =>
                {
                    f.Reader = this;
                });

                // Add each attached container file
                var acFiles = Manifest.XPathSelectElements("//*[local-name()='Payload' and @Container='WixAttachedContainer']")
                                      .Select(e => (Payload) serializer.Deserialize(e.CreateReader())).ToList();

                acFiles.ForEach(f =>
                {
                    f.Reader = this;
                });

                // Copy each MSI package's install condition onto the attached container payload with the same id.
                var msiPackages = Manifest.XPathSelectElements("//*[local-name()='Chain']/*[local-name()='MsiPackage']")
                                           .Select(e => (MsiPackagePayload)msiPackageSerializer.Deserialize(e.CreateReader()))
                                           .ToList();

                msiPackages.ForEach(i =>
                                    {
                                        // Ids match case-insensitively and only the first match is
                                        // updated; packages without a matching payload are
                                        // skipped.
                                        var certificatePayload = acFiles.FirstOrDefault(a => a.Id.Equals(i.Id, StringComparison.InvariantCultureIgnoreCase));
                                        if (certificatePayload != null)
                                        {
                                            // A missing condition becomes an empty string, so a
                                            // matched payload never receives null here.
                                            certificatePayload.InstallCondition = i.InstallCondition ?? string.Empty;
                                        }
                                    });

                // Only the first Registration element counts; without one, Tag becomes null.
                var registration = Manifest.XPathSelectElements("//*[local-name()='Registration']")
                                            .Select(e => (RegistrationPayload)registrationSerializer.Deserialize(e.CreateReader())).FirstOrDefault();
                Tag = registration?.Tag;

                // These are assigned last, so they only change when every step succeeded; Manifest
                // may already be replaced when a later step fails.
                UxFiles = new ReadOnlyCollection<Payload>(uxPayloads);
                AttachedContainerFiles = new ReadOnlyCollection<Payload>(acFiles);

                return true;
            }
            catch (Exception e)
            {
                // Every failure, including malformed headers, is logged and reported as false
                // rather than thrown.
                LogContext.Log.Error("BundleReader error, " + e.Message + " " + e.StackTrace + " ");
                return false;
            }
        }

        public XDocument Manifest { get; private set; }

        public ReadOnlyCollection<Payload> UxFiles { get; private set; }

        public ReadOnlyCollection<Payload> AttachedContainerFiles { get; private set; }

        internal Stream GetStream(string sourcePath)
        {
            // Names starting with 'u' come from the UX cabinet and all others from the attached
            // container; an empty name throws.
            return Engine.Unpack(new SubStream(Stream, sourcePath[0] == 'u' ? _uxOffset : _acOffset), sourcePath);
        }

        private void FindCabOffsets(Stream stream)
        {
            ushort ReadUInt16(byte[] bytes, uint offset)
            {
                // Little-endian: bytes 0x34, 0x12 give 0x1234.
                return (ushort)(bytes[offset] + (bytes[offset + 1] << 8));
            }

            uint ReadUInt32(byte[] bytes, uint offset)
            {
                return bytes[offset] + ((uint)bytes[offset + 1] << 8) + ((uint)bytes[offset + 2] << 16) + ((uint)bytes[offset + 3] << 24);
            }

            ulong ReadUInt64(byte[] bytes, uint offset)
            {
                return ReadUInt32(bytes, offset) + ((ulong)ReadUInt32(bytes, offset + 4) << 32);
            }

            // Any function that manipulates _uxOffset or _acOffset should leave the stream in a predictable position.
            // That means the current stream position is equivalent to the uncached provided offsets.
            // Essentially a no-op function should not change around stream position.

            var buffer = new byte[256];            // enough for two DOS_HEADERs (64 bytes) and two Cabinet_HEADERs (20 bytes).

            // Bytes 60 to 63 of the DOS header hold the file offset of the new header.
            stream.Read(buffer, 0, 64);

            // Seek to the pointer to the new EXE header
            var imageFileHeader = ReadUInt32(buffer, 60);

            // Seek to the new EXE header, read it.
            stream.Seek(imageFileHeader, SeekOrigin.Begin);
            // 24 bytes are the 4-byte signature plus the 20-byte file header, so buffer offset 6
            // is the section count and offset 20 the optional header size.
            stream.Read(buffer, 0, 24);

            var optionalHeaderSize = ReadUInt16(buffer, 20);
            var sectionCount = ReadUInt16(buffer, 6);

            // Seek to the end of the optional header, get the debug data.
            stream.Read(buffer, 0, optionalHeaderSize);

            // The last 128 bytes of the optional header are 16 eight-byte data directory entries,
            // so 96 bytes from the end is the fifth entry, assuming all 16 are present.
            var sizeOfData = ReadUInt32(buffer, optionalHeaderSize - 96u);
            var calculatedDataOffset = ReadUInt32(buffer, optionalHeaderSize - 96u + 4);

            // Seek to the image section headers in the file
            stream.Seek(imageFileHeader + 24 + optionalHeaderSize, SeekOrigin.Begin);

            // Seek through the image section headers to find the section with the UX CAB and AC CAB markers in it.
            for (var section = 0; section < sectionCount; section++)
            {
                stream.Read(buffer, 0, 40);

                const ulong cabinetMarker = 7958552557304510254;

                // check if this is the UX section marker.
                if (ReadUInt64(buffer, 0) == cabinetMarker)
                {
                    // Breaking keeps the matching header in the buffer for the seek below.
                    break;
                }
            }

            // Seek to the offset of the section (UX section)
            stream.Seek(ReadUInt32(buffer, 20), SeekOrigin.Begin);
            // Buffer offset 20 still holds the raw data pointer of the matching section header;
            // the fields read below all lie inside these 56 bytes.
            stream.Read(buffer, 0, 56);

            // Get the UX cab offset
            _uxOffset = ReadUInt32(buffer, 24);

            var postUxCabOffset = ReadUInt32(buffer, 48);

            // Determine the AC offset
            var checksum = ReadUInt32(buffer, 32);
            var manifestStreamSize = ReadUInt32(buffer, 44);
            // _acOffset stays 0 unless manifestStreamSize is above 1; otherwise the checksum
            // field, when nonzero, plus the 32-bit value at offset 36 gives the offset.
            _acOffset = manifestStreamSize > 1
                           ? checksum > 0
                                 ? checksum + ReadUInt32(buffer, 36)
                                 : sizeOfData > 0 && 2 > manifestStreamSize
                                       ? sizeOfData + calculatedDataOffset
                                       : _uxOffset + postUxCabOffset    // this is better than leaving it at zero, but it should never happen.
                           : 0; // The manifest stream was created and must be at least 1 since the pointer to the first byte is 1.
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // dispose managed state (managed objects).
                Stream?.Dispose();

                Engine?.Dispose();
            }

            _disposed = true;
        }
    }
}
