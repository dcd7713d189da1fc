/*
 * Handles the picker's buttons against Active Directory. The OU button fills the shared OU list
 * once, searching the domain's default naming context and recording each OU's distinguished name
 * in a side dictionary. The group button counts the ticked OUs: with none or all ticked it lists
 * every group in the domain, otherwise it builds one PrincipalContext per ticked OU from the
 * stored distinguished name and lists the groups found there. The Add button sets the exit flag
 * and closes the window, so the caller can tell Add from a plain close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;


namespace Obrotro.XenApp.PublishFromAppv
{
    public partial class GroupUserSelect : Window
    {
        // Full distinguished name of each loaded OU, kept alongside the shared OU list.
        private static readonly Dictionary<GUS_OU, String> _OUdnByOU = new Dictionary<GUS_OU, String>();

        private void OU_CB_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
        }

        private void OU_Button_Click_1(object sender, RoutedEventArgs e)
        {

            // Runs only while the list is empty. Because the list is static, later windows reuse
            // the OUs already found, and a load that found nothing lets the next click try again.
            if (_AD_OUlist.Count == 0)
            {
                try
                {
                    // retrieve the distinguishedname path
                    DirectoryEntry root = new DirectoryEntry("LDAP://RootDSE");

                    String myDN;
                    // defaultNamingContext is the DN of the domain root, such as
                    // "DC=corp,DC=local", and serves both as the search base and as the suffix for
                    // fallback OU paths.
                    myDN = root.Properties["defaultNamingContext"].Value.ToString();

                    DirectoryEntry deBase = new DirectoryEntry("LDAP://" + myDN);
                    DirectorySearcher dsSearcher = new DirectorySearcher(deBase);
                    dsSearcher.Filter = "(objectCategory=OrganizationalUnit)";

                    // Subtree scope also finds nested OUs, not just those directly under the
                    // domain root.
                    dsSearcher.SearchScope = SearchScope.Subtree;
                    dsSearcher.PropertiesToLoad.Add("name");
                    dsSearcher.PropertiesToLoad.Add("distinguishedName");

                    // Enumerate the child objects under deBase
                    SearchResultCollection results = dsSearcher.FindAll();

                    if (results.Count == 0)
                    {
                        MessageBox.Show("No Organizational Units were located in the Directory. " + myDN, Obrotro.XenApp.PublishFromAppv.Properties.Resources.ProductName + ": Information");
                    }

                    foreach (SearchResult resEnt in results)
                    {
                        // Each entry has its own try, so an OU whose properties can't be read is
                        // skipped without stopping the rest. If only the distinguishedName read
                        // fails, the OU is already in the list with no stored DN.
                        try
                        {
                            String name2 = (String)resEnt.Properties["name"][0];
                            // The Domain Controllers OU is never offered as a choice.
                            if (!name2.Equals("Domain Controllers"))
                            { GUS_OU oneOU = new GUS_OU(resEnt.GetDirectoryEntry(), name2); _AD_OUlist.Add(oneOU); _OUdnByOU[oneOU] = (String)resEnt.Properties["distinguishedName"][0]; }
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Obrotro.XenApp.PublishFromAppv.Properties.Resources.ProductName + ": ERROR Enumerating OUs");
                }

                OU_CB.ItemsSource = AD_OUlist;
                OU_CB.InvalidateVisual();
            }
        }

        private void GU_CB_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
        }

        private void GU_Button_Click_1(object sender, RoutedEventArgs e)

        {
            ObservableCollection<GUS_GROUP> LocalAD_GROUPlist = new ObservableCollection<GUS_GROUP>();
            // Counts ticked OUs. For example, 2 of 5 ticked gives a per-OU search, while 5 of 5
            // becomes 0. With an empty OU list both values are 0, which also leads to a
            // domain-wide search.
            int howmanyselected = 0;

            if (_AD_OUlist.Count > 0)
            {
                foreach (GUS_OU ou in _AD_OUlist)
                {
                    if (ou.IsSelected == true) { howmanyselected++; }
                }
            }

            // if all OUs are selected, treat it as if nothing is selected
            if (howmanyselected == _AD_OUlist.Count)
            {
                howmanyselected = 0;
            }

            try
            {
                // retrieve the distinguishedname path
                DirectoryEntry root = new DirectoryEntry("LDAP://RootDSE");

                String myDN;
                myDN = root.Properties["defaultNamingContext"].Value.ToString();

                // A context with only the domain searches the whole domain, and these groups get
                // an empty OU label.
                if (howmanyselected == 0)
                {
                    //create a context
                    PrincipalContext contextDomain = new PrincipalContext(ContextType.Domain);

                    //create the group of interest
                    GroupPrincipal qbeGroup = new GroupPrincipal(contextDomain);

                    // create the searcher
                    PrincipalSearcher srch = new PrincipalSearcher(qbeGroup);

                    // find all matches
                    foreach (var found in srch.FindAll())
                    {
                        GroupPrincipal foundGroup = found as GroupPrincipal;

                        GUS_GROUP oneGroup = new GUS_GROUP(foundGroup, foundGroup.Name, "");
                        LocalAD_GROUPlist.Add(oneGroup);

                    }
                }
                else
                {
                    foreach (GUS_OU ou in _AD_OUlist)
                    {
                        if (ou.IsSelected == true)
                        {
                            //create a context
                            String ouDN;
                            // If no DN was stored, a path is built that treats the OU as directly
                            // under the root. For example, "Sales" with "DC=corp,DC=local" gives
                            // "OU=Sales,DC=corp,DC=local", which is wrong for nested OUs.
                            if (!_OUdnByOU.TryGetValue(ou, out ouDN)) { ouDN = "OU=" + ou.Name + "," + myDN; }
                            // The container argument limits this searcher to that OU.
                            PrincipalContext contextDomain = new PrincipalContext(ContextType.Domain, null, ouDN);

                            //create the group of interest
                            GroupPrincipal qbeGroup = new GroupPrincipal(contextDomain);

                            // create the searcher
                            PrincipalSearcher srch = new PrincipalSearcher(qbeGroup);

                            // find all matches
                            foreach (var found in srch.FindAll())
                            {
                                GroupPrincipal foundGroup = found as GroupPrincipal;

                                // Each group is labelled with the OU it was found under.
                                GUS_GROUP oneGroup = new GUS_GROUP(foundGroup, foundGroup.Name, ou.Name);
                                LocalAD_GROUPlist.Add(oneGroup);

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Obrotro.XenApp.PublishFromAppv.Properties.Resources.ProductName + ": ERROR Enumerating Groups");
            }

            // The groups collected before any exception are kept, so a failure part way through
            // still shows the partial list.
            _AD_GROUPlist = LocalAD_GROUPlist;
            // Rebinding is needed because the static field now points to a new collection, while
            // the combo box still holds the previous one.
            GU_CB.ItemsSource = AD_GROUPlist;
            GU_CB.InvalidateVisual();
        }


        private void Add_Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Marks that the window was closed through Add rather than any other way.
            bExitedWithAdd = true;
            this.Close();
        }
    }
}
