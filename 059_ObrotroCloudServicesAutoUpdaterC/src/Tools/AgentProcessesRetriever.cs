/*
 * Lists the executables packed in the MSI packages attached to a bootstrapper bundle, tagging each
 * with its package id and, for Windows services, the service name. For each attached .msi, the
 * File table supplies every .exe name, and the ServiceInstall table, when present, maps each
 * service to a component whose key path is a File row. Service executables are yielded first and
 * struck from the plain list, and the remaining executables follow with an empty service name.
 * Output is lazy, so the bundle and databases stay open until enumeration ends or the enumerator
 * is disposed.
 */
namespace Obrotro.CloudServices.AutoUpdater.Core.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.AgentHub.Api;
    using Obrotro.CloudServices.WindowsInstaller.Bundle;

    public sealed class AgentProcessesRetriever
    {
        private readonly ILogContext _logContext;

        public AgentProcessesRetriever(ILogContext logContext)
        {
            _logContext = logContext;
        }

        public IEnumerable<AgentProcessModel> GetAgentProcessModels(string bundlePath)
        {
            using (var bundleReader = new BundleReader(bundlePath, _logContext))
            {
                // An unreadable bundle gives an empty sequence instead of an exception.
                if (!bundleReader.ReadBundle())
                {
                    yield break;
                }

                var attachedMsis = bundleReader.AttachedContainerFiles;

                // The extension match is ordinal, so a file ending in ".MSI" is not opened.
                foreach (var msi in attachedMsis.Where((p) =>
                    System.IO.Path.GetExtension(p.FilePath) == ".msi"))
                {
                    using (var db = msi.GetDatabase())
                    {
                        // MSI file names may hold a short and a long name joined by '|', as in
                        // "AGENT~1.EXE|Agent.exe"; the last part, "Agent.exe", passes the filter
                        // and is kept as "Agent".
                        var processes = (from fileName in db.Files.Select(f => f.FileName).AsEnumerable()
                                         let f1 = fileName.Split('|').Last()
                                         where System.IO.Path.GetExtension(f1) == ".exe"
                                         select System.IO.Path.GetFileNameWithoutExtension(f1)).ToList();

                        if (db.Tables.Contains("ServiceInstall"))
                        {
                            using (var view = db.OpenView(db.Tables["ServiceInstall"].SqlSelectString))
                            {
                                view.Execute();

                                foreach (var record in view)
                                {
                                    var component = record.GetString("Component_");
                                    // First throws when no row matches, and the exception leaves
                                    // the enumeration at this point.
                                    var fileKey =
                                        db.Components.Where((c) => c.Component == component).AsEnumerable()
                                            .Select((c) => c.KeyPath)
                                            .First();
                                    var serviceExe =
                                        db.Files.Where((f) => f.File == fileKey).AsEnumerable()
                                            .Select((f) => f.FileName)
                                            .Select((f) => f.Split('|').Last())
                                            .Select((f) => System.IO.Path.GetFileNameWithoutExtension(f)).First();

                                    // Remove drops one occurrence, so the service's executable is
                                    // not yielded again below as a plain process.
                                    processes.Remove(serviceExe);

                                    yield return new AgentProcessModel
                                    {
                                        Name = msi.Id, ProcessName = serviceExe,
                                        ServiceName = record.GetString("Name")
                                    };
                                }
                            }
                        }

                        foreach (var processName in processes)
                        {
                            yield return new AgentProcessModel
                            {
                                Name = msi.Id, ProcessName = processName,
                                ServiceName = string.Empty
                            };
                        }
                    }
                }
            }
        }
    }
}
