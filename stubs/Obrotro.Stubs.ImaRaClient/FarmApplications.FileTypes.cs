// Stand-in for the file-type calls of the common application subsystem (IComApp) of the XenApp
// farm that the file-type jobs make (see FarmApplications.Apps.cs): the farm's file types (all, or
// those associated with an application), the file types a server's registry holds, which an
// update from that server adds to the farm or refreshes, and file types written from a profile or
// by an administrator. Declared as 041's IComApp declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmCommonApplications
    {
        [EventHandler(0x0517, Routing = EventRouting.Best)]
        IMAResult EnumerateAssociatedFileTypes(bool readFromLhc, out ImaFileType[] fileTypes, bool returnAssociatedOnly);

        [EventHandler(0x051A, Routing = EventRouting.ByHostIdParam)]
        IMAResult UpdateFileTypesFromRegistry(HostId hostId);

        [EventHandler(0x0521, Routing = EventRouting.Best)]
        IMAResult UpdateFileTypeFromAsc(ImaFileTypeFull[] fileTypes);
    }

    internal sealed partial class FarmApplications
    {
        /// <summary>
        /// The file types that the registry of the farm's servers holds beyond the farm's own, by
        /// host id: both servers of Zone-A the office documents, XA-SRV01 also the PDF reader's.
        /// </summary>
        private static readonly ImaFileTypeFull[][] RegistryFileTypes =
        {
            new[]
            {
                new ImaFileTypeFull { Name = "Word.Document.12", Description = "Word Document", Extensions = new[] { ".docx" }, MimeTypes = new[] { "application/vnd.openxmlformats-officedocument.wordprocessingml.document" }, Executables = new[] { "winword.exe" } },
                new ImaFileTypeFull { Name = "AcroExch.Document", Description = "PDF Document", Extensions = new[] { ".pdf" }, MimeTypes = new[] { "application/pdf" }, Executables = new[] { "acrord32.exe" } },
            },
            new[]
            {
                new ImaFileTypeFull { Name = "Word.Document.12", Description = "Word Document", Extensions = new[] { ".docx" }, MimeTypes = new[] { "application/vnd.openxmlformats-officedocument.wordprocessingml.document" }, Executables = new[] { "winword.exe" } },
            },
        };

        /// <summary>Adds each file type to the farm, or replaces the settings of the one of that name.</summary>
        public void WriteFileTypes(IEnumerable<ImaFileTypeFull> written)
        {
            foreach (ImaFileTypeFull type in written)
            {
                FarmFileType existing = FileTypeByName(type.Name);
                if (existing != null)
                    existing.Type = type;
                else
                    this.fileTypes.Add(NewFileType((uint)this.fileTypes.Count + 1, type.Name, type.Description, type.Extensions, type.MimeTypes, type.Executables));
            }
        }

        /// <summary>The file types in the registry of a server of the farm that the farm may lack.</summary>
        public static IEnumerable<ImaFileTypeFull> RegistryOf(FarmHost host)
        {
            return host.Id - 1 < RegistryFileTypes.Length ? RegistryFileTypes[host.Id - 1] : new ImaFileTypeFull[0];
        }
    }

    internal sealed partial class CommonApplicationService
    {
        /// <summary>The farm's applications, which other subsystems read.</summary>
        internal FarmApplications Applications
        {
            get { return this.applications; }
        }

        public IMAResult EnumerateAssociatedFileTypes(bool readFromLhc, out ImaFileType[] fileTypes, bool returnAssociatedOnly)
        {
            lock (this.applications.Sync)
                fileTypes = this.applications.FileTypes.Where(t => !returnAssociatedOnly || t.Apps.Count > 0).Select(t => t.Brief).ToArray();
            return IMAResult.Success;
        }

        /// <summary>Takes the file types of the server's registry into the farm.</summary>
        public IMAResult UpdateFileTypesFromRegistry(HostId hostId)
        {
            FarmHost host = ImaFarm.ServingHost;
            lock (this.applications.Sync)
                this.applications.WriteFileTypes(FarmApplications.RegistryOf(host));
            return IMAResult.Success;
        }

        /// <summary>A file type needs a name and at least one extension.</summary>
        public IMAResult UpdateFileTypeFromAsc(ImaFileTypeFull[] fileTypes)
        {
            if (fileTypes.Any(t => String.IsNullOrEmpty(t.Name) || t.Extensions == null || t.Extensions.Length == 0))
                return IMAResult.InvalidArgument;
            lock (this.applications.Sync)
                this.applications.WriteFileTypes(fileTypes.Select(t => new ImaFileTypeFull
                {
                    Name = t.Name,
                    Description = t.Description ?? String.Empty,
                    Extensions = t.Extensions,
                    MimeTypes = t.MimeTypes ?? new string[0],
                    Executables = t.Executables ?? new string[0],
                }));
            return IMAResult.Success;
        }
    }
}
