/*
 * Holds the settings of one published content item: names, path, folder, icon, user table,
 * publishing flags and access options. SetDefaults fills every field but SequenceNumber with
 * empty, zero or new values, leaving no reference field null, and ImaContentDataObject4 calls it
 * when it wraps this object.
 */
using System.ComponentModel;

namespace Obrotro.IMA
{
    public class ImaContentDataObject3 : ImaCustomData
    {
        public string BrowserName { get; set; }

        public uint DataVersion { get; set; }

        [ReadOnly]
        public uint SequenceNumber { get; set; }

        public ulong FolderUid { get; set; }

        public string ContentPath { get; set; }

        public MFAppDetailsUserTable UserTable { get; set; }

        public string FriendlyName { get; set; }

        public string Folder { get; set; }

        public string Description { get; set; }

        public ImaPNIconV1 PNIcon { get; set; }

        public uint PNAttributes { get; set; }

        public byte DesktopIntegrate { get; set; }

        public uint PublishingSettings { get; set; }

        public string StartMenuLocation { get; set; }

        public bool RootStartMenuLocationInProgramsFolder  { get; set; }

        public bool EnableRemoteAccess { get; set; }

        public byte AccessSettings { get; set; }

        public string[] AccessConditions { get; set; }

        /// <summary>
        /// SetDefaults leaves SequenceNumber unchanged.
        /// </summary>
        public void SetDefaults()
        {
            this.BrowserName = "";
            this.DataVersion = 0;
            this.FolderUid = 0;
            this.ContentPath = "";
            this.UserTable = new MFAppDetailsUserTable();
            // Users gets an empty array so the new table lists no users rather than null.
            this.UserTable.Users = new string[0];
            this.FriendlyName = "";
            this.Folder = "";
            this.Description = "";
            this.PNIcon = new ImaPNIconV1();
            this.PNAttributes = 0;
            this.DesktopIntegrate = 0;
            this.PublishingSettings = 0;
            this.StartMenuLocation = "";
            this.RootStartMenuLocationInProgramsFolder = false;
            this.EnableRemoteAccess = false;
            // AccessSettings is the only field given a nonzero default.
            this.AccessSettings = 3;
            this.AccessConditions = new string[0];
        }
       
    }
}
