// Stand-in for the content subsystem (IContent) of the XenApp farm behind the native remote access
// client: published content items (an address in place of a program), kept with the farm's
// published applications (FarmApplications.cs) so that the common application subsystem lists
// them. Only the calls that the application jobs make are served. Each is declared below as the
// product's interface declares it (subsystem, event code, parameters), so requests and replies go
// through the product's own marshalling (SubSystem.HandleMessage).
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IContent (Obrotro.IMA.Interop) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.Content)]
    internal partial interface IFarmContent
    {
        // IMA_EVENT_WRITE_APPLICATION4
        [EventHandler(0x20)]
        IMAResult WriteApplication4(ulong id, bool validateLogOn, ImaContentDataObject4 app, out ulong appUid, out string browserName);

        // IMA_EVENT_READ_APPLICATION4
        [EventHandler(0x21)]
        IMAResult ReadApplication4(ulong appUid, out ImaContentDataObject4 app);
    }

    internal sealed partial class ContentService : SubSystem, IFarmContent
    {
        private readonly FarmApplications applications;

        public ContentService(FarmApplications applications)
        {
            this.applications = applications;
        }

        public IMAResult WriteApplication4(ulong id, bool validateLogOn, ImaContentDataObject4 app, out ulong appUid, out string browserName)
        {
            lock (this.applications.Sync)
                return this.applications.WriteContent(id, app, out appUid, out browserName);
        }

        public IMAResult ReadApplication4(ulong appUid, out ImaContentDataObject4 app)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByUid(appUid);
                if (published == null || published.Content == null)
                {
                    app = new ImaContentDataObject4();
                    app.SetDefaults();
                    return IMAResult.EntryNotFound;
                }
                app = published.Content;
                return IMAResult.Success;
            }
        }
    }
}
