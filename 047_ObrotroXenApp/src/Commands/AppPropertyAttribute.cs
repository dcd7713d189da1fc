/*
 * Marks a property as belonging to an application UI page and records whether it is required and
 * which application types that page applies to. A static constructor fills a shared page-to-types
 * table once, and every constructor reads it through GetSupportedAppTypes. AppTypes is therefore
 * fixed by the page alone, so all attributes naming the same page report the same types. A page
 * that was never registered gives null AppTypes rather than an error.
 */
using System;
using System.Collections.Generic;


namespace Obrotro.XenApp.Commands
{
    /// <summary>Specifies a property to be a applicaton property notation</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class AppPropertyAttribute : Attribute
    {
        public AppPropertyAttribute(AppPage page)
        {
            Page = page;
            // The array returned here is the one stored in the shared table, not a copy. For
            // example, AppPage.ContentLocation gives a one-element array holding
            // ApplicationType.Content.
            AppTypes = GetSupportedAppTypes(page);
        }


        /// <summary>
        /// Chaining to this(page) sets Page and AppTypes first. Mandatory is only set here, so the
        /// single-argument constructor leaves it false.
        /// </summary>
        public AppPropertyAttribute(bool mandatory, AppPage page)
            : this(page)
        {
            Mandatory = mandatory;
        }

        /// <summary>Gets a page to be editable</summary>
        public AppPage Page { get; private set; }


        /// <summary>Gets supported application types for this property</summary>
        public ApplicationType[] AppTypes { get; private set; }


        /// <summary>Indicates whether this property is required</summary>
        public bool Mandatory { get; private set; }


        /// <summary>
        /// Gets SectionToAppTypes dictionary
        /// </summary>
        private static Dictionary<AppPage, ApplicationType[]> SectionToAppTypes { get; set; }


        /// <summary>
        /// Sets the supported application types for the specified UI page
        /// </summary>
        /// <param name="page">application UI page</param>
        /// <param name="types">supported application types</param>
        private static void AddPage(AppPage page, params ApplicationType[] types)
        {
            // The indexer is used rather than Add, so registering a page a second time replaces
            // its earlier types instead of throwing.
            SectionToAppTypes[page] = types;
        }


        /// <summary>
        /// The runtime runs this once, before the first instance is created or any static member is
        /// used. That guarantees the table is full before any constructor looks up a page.
        /// </summary>
        static AppPropertyAttribute()
        {
            // The dictionary must exist before the AddPage calls below, since each of them writes
            // into it.
            SectionToAppTypes = new Dictionary<AppPage, ApplicationType[]>();

            AddPage(AppPage.Location,
                    ApplicationType.ServerInstalled,
                    ApplicationType.StreamedToClientOrInstalled);
            AddPage(AppPage.Servers,
                    ApplicationType.ServerInstalled,
                    ApplicationType.ServerDesktop,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer,
                    ApplicationType.StreamedToServer);
            AddPage(AppPage.ContentRedirection,
                    ApplicationType.ServerInstalled,
                    ApplicationType.StreamedToClient,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer,
                    ApplicationType.StreamedToServer);
            AddPage(AppPage.Limits,
                    ApplicationType.ServerInstalled,
                    ApplicationType.ServerDesktop,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer,
                    ApplicationType.StreamedToServer);
            AddPage(AppPage.ClientOptions,
                    ApplicationType.ServerInstalled,
                    ApplicationType.ServerDesktop,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer,
                    ApplicationType.StreamedToServer);
            AddPage(AppPage.Appearance,
                    ApplicationType.ServerInstalled,
                    ApplicationType.ServerDesktop,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer,
                    ApplicationType.StreamedToServer);
            AddPage(AppPage.StreamingLocation,
                    ApplicationType.StreamedToClient,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer,
                    ApplicationType.StreamedToServer);
            AddPage(AppPage.AlternateProfiles,
                    ApplicationType.StreamedToClient,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer,
                    ApplicationType.StreamedToServer);
            // OfflineAccess and UserPrivilege leave out StreamedToServer, while StreamingLocation
            // and AlternateProfiles include it.
            AddPage(AppPage.OfflineAccess,
                    ApplicationType.StreamedToClient,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer);
            AddPage(AppPage.UserPrivilege,
                    ApplicationType.StreamedToClient,
                    ApplicationType.StreamedToClientOrInstalled,
                    ApplicationType.StreamedToClientOrStreamedToServer);
            // This is the only page listing ApplicationType.Content, so Content applications match
            // no other page here.
            AddPage(AppPage.ContentLocation,
                    ApplicationType.Content);
        }

        /// <summary>
        /// Gets the supported application types for the specified UI page
        /// </summary>
        /// <param name="page">application UI page</param>
        /// <returns>supported application types</returns>
        public static ApplicationType[] GetSupportedAppTypes(AppPage page)
        {
            ApplicationType[] appTypes;
            // When the page is absent, TryGetValue leaves appTypes null and returns false. The
            // method then returns null instead of throwing, as an indexer lookup would.
            SectionToAppTypes.TryGetValue(page, out appTypes);
            return appTypes;
        }
    }
}
