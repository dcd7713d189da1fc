/*
 * Two plain holders that pair a directory object with display names and a selection flag. GUS_OU
 * wraps a DirectoryEntry and a name. GUS_GROUP wraps a GroupPrincipal, its group name and the name
 * of its OU. Both start unselected, and their state changes only through the public setters.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace Obrotro.XenApp.PublishFromAppv {
    public class GUS_OU {
        public bool IsSelected {
            get;
            set;
        }

        public String Name {
            get;
            set;
        }

        public DirectoryEntry OU {
            get;
            set;
        }

        public GUS_OU( DirectoryEntry ou, String name ) {
            OU = ou;
            Name = name;
            IsSelected = false;
        }
    }

    public class GUS_GROUP {
        public bool IsSelected {
            get;
            set;
        }

        public String GroupName {
            get;
            set;
        }

        public String OUName {
            get;
            set;
        }

        public GroupPrincipal GROUP {
            get;
            set;
        }

        /// <summary>
        /// OUName is stored as passed in; it is not read from the group.
        /// </summary>
        public GUS_GROUP(GroupPrincipal group, String groupname, String ouname ) {
            GROUP = group;
            GroupName = groupname;
            OUName = ouname;
            IsSelected = false;
        }
    }
}
