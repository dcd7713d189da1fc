/*
 * Admin records marshalled property by property through ImaCustomData. They cover basic, user and
 * contact info, folder task lists, and the enumerate, create and update shapes that combine them.
 * Each composite's constructor pre-creates its nested user, contact or basic-info objects, so a
 * fresh instance can be filled in field by field. Its Folders array stays null until it is set or
 * read.
 */
using System;

namespace Obrotro.IMA
{
    public class ImaFolderTask : ImaCustomData
    {
        public ulong FolderUid { get; set; }
        public uint[] TaskArray { get; set; }
    }

    public class ImaAdminBasicInfo : ImaCustomData
    {
        public uint Enabled { get; set; }
        public uint UserType { get; set; }
        public uint[] Privileges { get; set; }
    }


    public class ImaAdminUserInfo : ImaCustomData
    {
        /// <summary>
        /// UserDN starts empty and Info is pre-created, while FriendlyName stays null until it is
        /// assigned or unmarshalled.
        /// </summary>
        public ImaAdminUserInfo()
        {
            UserDN = String.Empty;
            Info = new ImaAdminBasicInfo();
        }

        public String UserDN { get; set; }
        public String FriendlyName { get; set; }
        public ImaAdminBasicInfo Info { get; set; }
    }

    public class ImaAdminContactInfo : ImaCustomData
    {
        public String EmailAddress { get; set; }
        public String SmsNumber { get; set; }
        public String SmsGateway { get; set; }
    }

    public class ImaAdminEnumInfo : ImaCustomData
    {
        public ImaAdminEnumInfo()
        {
            User = new ImaAdminUserInfo();
            Contact = new ImaAdminContactInfo();
        }
        /// <summary>
        /// Property order is the wire order. Here it is User, Uid, Folders, Contact, which differs
        /// from ImaAdminCreateInfo's User, Contact, Folders, so the two layouts are not
        /// interchangeable.
        /// </summary>
        public ImaAdminUserInfo User { get; set; }
        public ulong Uid { get; set; }
        public ImaFolderTask[] Folders { get; set; }
        public ImaAdminContactInfo Contact { get; set; }
    }

    public class ImaAdminCreateInfo : ImaCustomData
    {
        public ImaAdminCreateInfo()
        {
            User = new ImaAdminUserInfo();
            Contact = new ImaAdminContactInfo();
        }
        public ImaAdminUserInfo User { get; set; }
        public ImaAdminContactInfo Contact { get; set; }
        public ImaFolderTask[] Folders { get; set; }
    }

    public class ImaAdminUpdateInfo : ImaCustomData
    {
        public ImaAdminUpdateInfo()
        {
            Info = new ImaAdminBasicInfo();
            Contact = new ImaAdminContactInfo();
        }

        public ImaAdminBasicInfo Info { get; set; }
        public ImaFolderTask[] Folders { get; set; }
        public ImaAdminContactInfo Contact { get; set; }
    }
}
