/*
 * Represents users and groups chosen for publishing. VUSER stores a name, its distinguished name
 * and a group flag, takes a short domain name from the DN's first DC component, and builds a
 * one-row Grid showing domain\name. AppV_UserList collects VUSER entries through Add. The static
 * helpers pull domain and user names out of DNs, FQDNs, LDAP paths and UPNs; the regex-based
 * helpers throw ArgumentException when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace Obrotro.XenApp.PublishFromAppv
{
    public class VUSER
    {
        public string MyPath;
        public string MyUpn;
        public bool isGroup;
        public string MyUserName;
        public string MyDomainName;


        public TextBlock MyTextBlockName;
        public Grid MyGrid;

        public VUSER(string name, string distinguishedname, bool isgroup)
        {
            MyPath = distinguishedname;
            // MyUpn and MyUserName both receive the name exactly as passed; no UPN parsing happens
            // here.
            MyUpn = name;
            isGroup = isgroup;

            MyUserName = name;
            MyDomainName = GetDomainNameFromDN(distinguishedname);

            MyGrid = new Grid();
            MyGrid.Margin = new Thickness(2, 5, 5, 2);

            // create grid columns
            ColumnDefinition gridcol1 = new ColumnDefinition();
            MyGrid.ColumnDefinitions.Add(gridcol1);



            RowDefinition gridRow1 = new RowDefinition();
            gridRow1.Height = new GridLength(18);
            MyGrid.RowDefinitions.Add(gridRow1);

            // create textblock
            MyTextBlockName = new TextBlock();
            MyTextBlockName.Text = MyDomainName + "\\" + MyUserName;
            Grid.SetRow(MyTextBlockName, 0);
            Grid.SetColumn(MyTextBlockName, 0);
            MyGrid.Children.Add(MyTextBlockName);
        }

        /// <summary>
        /// Returns the text of the first component starting with "DC=". For example,
        /// "CN=Sales,OU=Groups,DC=corp,DC=local" gives "corp". The match is case-sensitive, so
        /// "dc=" or " DC=" after a space is not found and "" is returned. A null DN throws inside
        /// the try and also yields "".
        /// </summary>
        public static String GetDomainNameFromDN(String distinguishedname)
        {
            String com = "";
            try
            {
                String[] breakdown = distinguishedname.Split(',');
                foreach (String b in breakdown)
                    if (b.StartsWith("DC="))
                        return b.Substring(3);
            }
            catch { }
            return com;
        }

        /// <summary>
        /// Returns the first run of non-dot characters, upper-cased. For example, "corp.local"
        /// gives "CORP". An empty string has no match and throws.
        /// </summary>
        public static String GetDomainNameFromFqdn(String fqdn)
        {
            // Match against the non-dotted domain name with an optional trailing dot
            Match m = System.Text.RegularExpressions.Regex.Match(fqdn, @"(?<DomainName>[^.]+)([.]+)?",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (m.Success) return m.Groups["DomainName"].Value.ToUpper();
            else
                throw new ArgumentException("Failed to extract the domain name from " + fqdn + ".");
        }

        public static String GetDomainFqdnFromLdap(String ldapPath)
        {
            // Match against a DNS name with an optional trailing dot (not required by ADSI, but quite commonly used)
            Match m = System.Text.RegularExpressions.Regex.Match(ldapPath, @"LDAP://(?<DomainFQDN>[^/]+)(/[.]*)?",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (m.Success) return m.Groups["DomainFQDN"].Value;
            else
                throw new ArgumentException("Failed to extract the domain FQDN from " + ldapPath + ".");
        }

        public static String GetUserNameFromUpn(String upn)
        {
            // Match against the user name with an optional trailing @ part
            Match m = System.Text.RegularExpressions.Regex.Match(upn, @"(?<UserName>[^@]+)(@[.]+)?",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (m.Success) return m.Groups["UserName"].Value;
            else
                throw new ArgumentException("Failed to extract the user name from " + upn + ".");
        }
    }

    /// <summary>
    /// Table to be populated by Users in AD
    /// </summary>
    public class AppV_UserList
    {
        public List<VUSER> MyUserList = new List<VUSER>();

        /// <summary>
        /// Function to gather users in a directory
        /// </summary>
        public AppV_UserList()
        {
        }

        /// <summary>
        /// No duplicate check is made, so each call appends a new entry even for the same name.
        /// </summary>
        public void Add(string name, string distinguishedname, bool isgroup)
        {
            // The domain shown for the entry is read from distinguishedname.
            VUSER oneuser = new VUSER(name, distinguishedname, isgroup);
            MyUserList.Add(oneuser);

        }
    }
}
