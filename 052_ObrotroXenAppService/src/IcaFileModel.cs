/*
 * Resolves a published application by name, asks the IMA interop layer to create ICA file content
 * for it with the supplied settings, and collects the returned strings as this model's items;
 * GetIcaFileResults pairs those items with the handler's errors.
 */
using System;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service {
    internal class IcaFileModel : TraceModel<string> {
        public GetIcaFileResults GetIcaFileResults {
            get { return new GetIcaFileResults { IcaFile = Items, ErrorItems = Handler.Errors }; }
        }

        public IcaFileModel(string msg) : base(msg) {
        }

        internal void GetIcaFile(string app, MFAppIcaFile config) {
            if (app == null) throw new ArgumentNullException("app");
            if (config == null) throw new ArgumentNullException("config");

            // If the application cannot be resolved, nothing is created and the items are left
            // unchanged.
            ImaCommonAppDetailsV1 appobj = AppConverter.GetCommonApp(app, this.Handler);
            if (appobj == null) {
                return;
            }

            ulong appUid = appobj.App.ApplicationId;

            string[] files;
            if (Handler.CheckImaError(
                ImaInterop.MFApp.CreateIcaFile(appUid, config, out files),
                LocalizedStrings.ErrorCreatingIcaFile,
                "CreateIcaFile", app)) {

                AddRange(files);
            }
        }
    }
}
