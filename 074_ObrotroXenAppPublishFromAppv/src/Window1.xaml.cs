/*
 * Runs a multi-page wizard that lists two kinds of virtual applications, lets the user pick which
 * to publish, choose farm servers and user groups, review a summary and edit common publishing
 * settings, and then publishes each chosen application to the farm. Each Next or Back handler
 * hides one page and its bottom bar, shows the neighbouring pair, moves the progress marker
 * through StageInc and loads the data the new page needs. The steps depend on this order: the
 * first Next creates the application list objects, the second creates the server list, the third
 * creates the user list, and the fourth loads XPSI. All four are later read by the publishing
 * step. Publish and Publish5 talk to the farm by running commands on a shared PowerShell runspace.
 * They report through the shared Publish_Message string, which the final page splits into a
 * results tree. The SizeChanged handlers keep nested panels sized to their containers by
 * subtracting fixed margins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.DirectoryServices;
using System.Management.Automation;

using Obrotro.Management.Automation;

using Obrotro.XenApp;
using Obrotro.XenApp.Commands;
using Obrotro.XenApp.PublishFromAppv.Properties;
using Obrotro.XenApp.Sdk;
using Microsoft.Win32;

namespace Obrotro.XenApp.PublishFromAppv
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Common publishing settings, created in Initialize_XPSI when page four is left. Publish
        /// and Publish5 apply them to every new application, so they must be loaded before the last
        /// page runs.
        /// </summary>
        public XenPublishStdItem XPSI;
        /// <summary>
        /// These collections are static, so all Window1 instances share them. The handlers replace
        /// the whole collection rather than editing it, then point the list view's ItemsSource at
        /// the property so the view picks up the new object.
        /// </summary>
        public static ObservableCollection<VAPP4> _My4AppList = new ObservableCollection<VAPP4>();
        public static ObservableCollection<VAPP5> _My5AppList = new ObservableCollection<VAPP5>();
        /// <summary>
        /// Fixed pixel heights of the title bar, top and bottom panels and a spare margin. Their
        /// total (30 + 52 + 46 + 10 = 138) is the vertical space the body panel must leave free.
        /// </summary>
        private int _MainTitlebarHeight = 30;
        private int _MainTopWindowHeight = 52;
        private int _MainBottomWindowHeight = 46;
        private int _MainSludgeHeight = 10;
        /// <summary>
        /// Filled on the first Next click. The confirm and publish steps read selections from the
        /// objects these lists hold.
        /// </summary>
        AppV4_AppList MyApp4ListClass;
        AppV5_PkgAppList MyApp5ListClass;
        AppV_UserList MyUserListClass = new AppV_UserList();
        XenAppFarm_ServerList MyServerListClass;
        /// <summary>
        /// Written by Publish and Publish5 and read right after each call by the results page.
        /// Lines are separated by '\n', and the first line is shown next to the application name.
        /// </summary>
        public string Publish_Message = "";
        /// <summary>
        /// The getters return whatever collection the static field holds at the moment of the call,
        /// so they must be read again after each replacement.
        /// </summary>
        public ObservableCollection<VAPP4> My4AppList { get { return _My4AppList; } }
        public ObservableCollection<VAPP5> My5AppList { get { return _My5AppList; } }

        public Window1()
        {
            InitializeComponent();

            // At construction nothing has been laid out yet, so StageLine.ActualWidth is 0 and the
            // marker sits at offset 0, the first stage.
            StageInc(0);
        }

        /// <summary>
        /// Keeps the three stacked panels 10 pixels narrower than the window. Widths of 10 or less
        /// are ignored so no panel gets a negative width.
        /// </summary>
        private void Window1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged == true)
            {
                if (e.NewSize.Width > 10) {  // simple error checking
                    MainTopPanel.Width = e.NewSize.Width - 10;
                    MainBodyPanel.Width = e.NewSize.Width - 10;
                    MainBottomPanel.Width = e.NewSize.Width - 10;
                }
            }
            if (e.HeightChanged == true)
            {
                // The offset comes to 138. A 600-pixel window gives a 462-pixel body, and a window
                // of 138 or less leaves the body height unchanged.
                int MyHeightOffset = (_MainTopWindowHeight + _MainBottomWindowHeight) + (_MainTitlebarHeight + _MainSludgeHeight);
                if (e.NewSize.Height > MyHeightOffset)
                {
                    MainBodyPanel.Height = e.NewSize.Height - MyHeightOffset;
                }
            }
        }

        private void MainTopPanel_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged == true)
            {
                if (e.NewSize.Width > 10)
                {
                    SubTitleBlock.Width = e.NewSize.Width - 10;
                    HeaderPath.Width = e.NewSize.Width - 10;
                }
            }
        }

        /// <summary>
        /// Sizes all six page panels to the body: 6 pixels narrower, and exactly as tall.
        /// </summary>
        private void MainBodyPanel_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged == true)
            {
                int MyWidthOffset = 6;
                if (e.NewSize.Width > MyWidthOffset)
                {
                    FirstPage.Width = e.NewSize.Width - MyWidthOffset;
                    SecondPage.Width = e.NewSize.Width - MyWidthOffset;
                    ThirdPage.Width = e.NewSize.Width - MyWidthOffset;
                    FourthPage.Width = e.NewSize.Width - MyWidthOffset;
                    FifthPage.Width = e.NewSize.Width - MyWidthOffset;
                    SixthPage.Width = e.NewSize.Width - MyWidthOffset;
                }
            }
            if (e.HeightChanged == true)
            {
                int MyHeightOffset = (_MainTopWindowHeight + _MainBottomWindowHeight) + (_MainTitlebarHeight + _MainSludgeHeight);
                // The 138 threshold is compared with the body height here, not the window height.
                // For example, a window of 300 gives a body of 162, which passes, while a window
                // of 250 gives a body of 112 and the pages keep their old height.
                if (e.NewSize.Height > MyHeightOffset)
                {
                    FirstPage.Height = e.NewSize.Height;
                    SecondPage.Height = e.NewSize.Height;
                    ThirdPage.Height = e.NewSize.Height;
                    FourthPage.Height = e.NewSize.Height;
                    FifthPage.Height = e.NewSize.Height;
                    SixthPage.Height = e.NewSize.Height;
                }
            }
        }

        private void MainBottomPanel_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged == true)
            {
                if (e.NewSize.Width > 10)
                {
                    FirstPage_Bottom.Width = e.NewSize.Width - 10;
                    SecondPage_Bottom.Width = e.NewSize.Width - 10;
                    ThirdPage_Bottom.Width = e.NewSize.Width - 10;
                    FourthPage_Bottom.Width = e.NewSize.Width - 10;
                    FifthPage_Bottom.Width = e.NewSize.Width - 10;
                    SixthPage_Bottom.Width = e.NewSize.Width - 10;
                }
            }
        }

        /// <summary>
        /// Row widths on the first page trail the page width by 40 pixels. The rows are updated
        /// only when the page is wider than that.
        /// </summary>
        private void FirstPage_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            int MyWidthOffset = 40;
            if (e.WidthChanged == true)
            {
                if (e.NewSize.Width > MyWidthOffset)
                {
                    FirstPage_Row0.Width = e.NewSize.Width - MyWidthOffset;
                    FirstPage_Row1.Width = e.NewSize.Width - MyWidthOffset;
                    FirstPage_Row2.Width = e.NewSize.Width - MyWidthOffset;
                    FirstPage_Row3.Width = e.NewSize.Width - MyWidthOffset;
                }
            }
        }

        /// <summary>
        /// Shares the second page's height between its two list rows after taking off a 40-pixel
        /// strip for the other rows.
        /// </summary>
        private void SecondPage_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            int MyWidthOffset = 5;
            if (e.WidthChanged == true)
            {
                if (e.NewSize.Width > MyWidthOffset)
                {
                    SecondPage_Row0.Width = e.NewSize.Width - MyWidthOffset;
                    SecondPage_Row1.Width = e.NewSize.Width - MyWidthOffset;
                    SecondPage_Row2.Width = e.NewSize.Width - MyWidthOffset;
                    SecondPage_Row3.Width = e.NewSize.Width - MyWidthOffset;
                }
            }
            if (e.HeightChanged == true)
            {
                int MyHeightOffset = 40;
                // Requiring Row1 to have a real height stops a not-yet-laid-out row from giving a
                // zero ratio, which would collapse the upper list. It also keeps the denominator
                // above zero.
                if (e.NewSize.Height > MyHeightOffset && SecondPage_Row1.ActualHeight > 0)
                {
                    // keep the split between the two lists
                    double MyRatio = SecondPage_Row1.ActualHeight / (SecondPage_Row1.ActualHeight + SecondPage_Row3.ActualHeight);
                    // Example: rows of 200 and 100 give a ratio of 2/3. A new page height of 640
                    // leaves 600, which splits into 400 and 200.
                    SecondPage_Row1.Height = (e.NewSize.Height - MyHeightOffset) * MyRatio;
                    SecondPage_Row3.Height = (e.NewSize.Height - MyHeightOffset) * (1 - MyRatio);
                }
            }
        }

        /// <summary>
        /// Copies the row's new width back onto the row's Width property.
        /// </summary>
        private void SecondPage_Row0_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged == true)
            {
                SecondPage_Row0.Width = e.NewSize.Width;
            }
        }

        /// <summary>
        /// Keeps the first list view 5 pixels shorter than its row. The row's button gets the same
        /// value, as a width.
        /// </summary>
        private void SecondPage_Row1_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged == true)
            {
                if (e.NewSize.Height > 5)
                {
                    App4ListView.Height = e.NewSize.Height - 5;
                    SecondPage_Row1_Button.Width = e.NewSize.Height - 5;
                }
            }
            // Leaves the routed event unhandled so that handlers further along the route still see
            // it.
            e.Handled = false;
        }

        /// <summary>
        /// Same sizing as the first list row, applied to the second list and its button.
        /// </summary>
        private void SecondPage_Row3_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged == true)
            {
                if (e.NewSize.Height > 5)
                {
                    App5ListView.Height = e.NewSize.Height - 5;
                    SecondPage_Row3_Button.Width = e.NewSize.Height - 5;
                }
            }
            e.Handled = false;
        }

        private void OnClick_Page1_Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Moves to the application page and loads both application lists from fresh list objects.
        /// </summary>
        private void OnClick_Page1_Next(object sender, RoutedEventArgs e)
        {
            FirstPage.Visibility = Visibility.Hidden;
            FirstPage_Bottom.Visibility = Visibility.Hidden;
            SecondPage.Visibility = Visibility.Visible;
            SecondPage_Bottom.Visibility = Visibility.Visible;

            StageInc(1);

            // A new list object is built on every visit to this page, so going back and forward
            // again reloads the applications and drops earlier ticks.
            MyApp4ListClass = new AppV4_AppList();
            ObservableCollection<VAPP4> MyList = new ObservableCollection<VAPP4>();
            foreach (VAPP4 vapp4 in MyApp4ListClass.MyAppList)
            {
                MyList.Add(vapp4);
            }
            // The new collection replaces the static one before ItemsSource is reset, so the view
            // binds to the new object.
            _My4AppList = MyList;
            App4ListView.ItemsSource = My4AppList;
            setAppListRows();
            App4ListView.InvalidateVisual();

            MyApp5ListClass = new AppV5_PkgAppList();
            ObservableCollection<VAPP5> MyList5 = new ObservableCollection<VAPP5>();
            // Packages are flattened: every application of every package goes into one list in
            // package order, so a package with three applications adds three rows.
            foreach (VPKG5 vpkg5 in MyApp5ListClass.MyPkgList)
            {
              
                foreach (VAPP5 vapp5 in vpkg5.MyApplications)
                {
                    MyList5.Add(vapp5);
                }
            }
            _My5AppList = MyList5;
            App5ListView.ItemsSource = My5AppList;
            setApp5ListRows();
            App5ListView.InvalidateVisual();
        }

        /// <summary>
        /// Adds a tooltip with the name and version to each row whose application is already
        /// published. ListItem is meant to track the row's index in the view. A failure on a row is
        /// swallowed so the other rows are still processed.
        /// </summary>
        private void setAppListRows()
        {
            int ListItem = 0;
            foreach (VAPP4 vapp in App4ListView.Items)
            {
                try
                {
                    if (vapp.bIsPublished == true)
                    {
                        TextBlock TT = new TextBlock();
                        TT.Text = ("XenApp Name=" + vapp.MyPervertedName + "\nVersion=" + vapp.MyVersion);
                        ToolTip tool = new ToolTip(); 
                        tool.Content = TT;
                        (App4ListView.Items[ListItem] as ListViewItem).ToolTip = tool;   
                    }
                    ListItem++;
                }
                catch { }
            }
        }

        /// <summary>
        /// Same as setAppListRows for the second list, with the target and arguments added to the
        /// tooltip.
        /// </summary>
        private void setApp5ListRows()
        {
            int ListItem = 0;
            foreach (VAPP5 vapp in App5ListView.Items)
            {
                try
                {
                    if (vapp.bIsPublished == true)
                    {
                        TextBlock TT = new TextBlock();
                        TT.Text = ("XenApp Name=" + vapp.MyPervertedName + "\nVersion=" + vapp.MyVersion + "\nTarget=" + vapp.MyTarget + " " + vapp.MyArguments);
                        ToolTip tool = new ToolTip(); 
                        tool.Content = TT;
                        (App5ListView.Items[ListItem] as ListViewItem).ToolTip = tool;   
                    }
                    ListItem++;
                }
                catch { }
            }
        }
         
        /// <summary>
        /// Goes back to the first page without touching any loaded data.
        /// </summary>
        private void OnClick_Page2_Back(object sender, RoutedEventArgs e)
        {
            FirstPage.Visibility = Visibility.Visible;
            FirstPage_Bottom.Visibility = Visibility.Visible;
            SecondPage.Visibility = Visibility.Hidden;
            SecondPage_Bottom.Visibility = Visibility.Hidden;

            StageInc(0);
        }

        /// <summary>
        /// Rebuilds the first list from new objects so the view redraws its check state.
        /// Already-published entries are copied unticked, and every other entry is ticked.
        /// </summary>
        private void Button_ClickPage2_SelectAll(object sender, RoutedEventArgs e)
        {
            // need to force the issue here
            // so go thru and create a fresh VAPP4 item based on this one
            ObservableCollection<VAPP4> MyList = new ObservableCollection<VAPP4>();
            foreach (VAPP4 vapp4_from in App4ListView.Items)
            {
                // Only the name and icon name are passed on. Any other state on the displayed item
                // is not copied by this call.
                VAPP4 vapp4_to = new VAPP4(vapp4_from.MyName, vapp4_from.MyIconName);
                if (vapp4_from.bIsPublished == false)
                {
                    vapp4_to.IWantToPublish = true;
                }
                MyList.Add(vapp4_to);
            }
            _My4AppList = MyList;
            App4ListView.ItemsSource = My4AppList;
            setAppListRows();
            App4ListView.InvalidateVisual();
        }

        /// <summary>
        /// Same select-all rebuild for the second list. Package, name, icon, target, arguments,
        /// description and working directory are carried into each copy.
        /// </summary>
        private void Button_ClickPage2_SelectAll5(object sender, RoutedEventArgs e)
        {
            // need to force the issue here
            ObservableCollection<VAPP5> MyList = new ObservableCollection<VAPP5>();
            foreach (VAPP5 vapp5_from in App5ListView.Items)
            {
                VAPP5 vapp5_to = new VAPP5(vapp5_from.MyPackageName,vapp5_from.MyName, vapp5_from.MyIconName,vapp5_from.MyTarget,vapp5_from.MyArguments,vapp5_from.MyDescription,vapp5_from.MyWorkingDirectory);
                if (vapp5_from.bIsPublished == false)
                {
                    vapp5_to.IWantToPublish = true;
                }
                MyList.Add(vapp5_to);
            }
            _My5AppList = MyList;
            App5ListView.ItemsSource = My5AppList;
            setApp5ListRows();
            App5ListView.InvalidateVisual();

        }
        /// <summary>
        /// Moves to the server page and fills it from a newly built server list for the farm.
        /// </summary>
        private void OnClick_Page2_Next(object sender, RoutedEventArgs e)
        {
            SecondPage.Visibility = Visibility.Hidden;
            SecondPage_Bottom.Visibility = Visibility.Hidden;
            ThirdPage.Visibility = Visibility.Visible;
            ThirdPage_Bottom.Visibility = Visibility.Visible;

            StageInc(2);

            // Replaced on every visit. The publish steps read the check boxes of whichever server
            // list object is current when they run.
            MyServerListClass = new XenAppFarm_ServerList();
            ServerTextBlock.Text = "Select XenApp Servers from farm " + MyServerListClass.MyFarmName + " to Publish to:";
            this.ServerListBox.Background = System.Windows.Media.Brushes.AliceBlue;
            ServerListBox.Items.Clear();
            foreach (VSERVER vserver in MyServerListClass.MyServerList)
            {
                // The list box shows each server's own grid, so the check box inside it stays
                // bound to its VSERVER entry.
                ServerListBox.Items.Add(vserver.MyGrid);
            }
        }

        /// <summary>
        /// Goes back to the application page. The list views keep their contents.
        /// </summary>
        private void OnClick_Page3_Back(object sender, RoutedEventArgs e)
        {
            SecondPage.Visibility = Visibility.Visible;
            SecondPage_Bottom.Visibility = Visibility.Visible;
            ThirdPage.Visibility = Visibility.Hidden;
            ThirdPage_Bottom.Visibility = Visibility.Hidden;

            StageInc(1);
        }

        /// <summary>
        /// Moves to the group page and replaces the user list with a newly built one.
        /// </summary>
        private void OnClick_Page3_Next(object sender, RoutedEventArgs e)
        {
            ThirdPage.Visibility = Visibility.Hidden;
            ThirdPage_Bottom.Visibility = Visibility.Hidden;
            FourthPage.Visibility = Visibility.Visible;
            FourthPage_Bottom.Visibility = Visibility.Visible;
            
            StageInc(3);

            // Get Groups
            
            MyUserListClass = new AppV_UserList();
            this.UserListBox.Background = System.Windows.Media.Brushes.AliceBlue;
            // Because the list object has just been replaced, groups added earlier through the Add
            // button belong to the old object and are no longer shown or published.
            UserListBox.Items.Clear();
            foreach (VUSER vuser in MyUserListClass.MyUserList)
            {
                UserListBox.Items.Add(vuser.MyGrid);
            }
            
        }

        /// <summary>
        /// Goes back to the server page without changing the user list.
        /// </summary>
        private void OnClick_Page4_Back(object sender, RoutedEventArgs e)
        {
            ThirdPage.Visibility = Visibility.Visible;
            ThirdPage_Bottom.Visibility = Visibility.Visible;
            FourthPage.Visibility = Visibility.Hidden;
            FourthPage_Bottom.Visibility = Visibility.Hidden;

            StageInc(2);
        }

        /// <summary>
        /// Moves to the confirm page, builds a summary tree of the chosen applications, servers and
        /// groups, and then loads the common settings.
        /// </summary>
        private void OnClick_Page4_Next(object sender, RoutedEventArgs e)
        {
            FourthPage.Visibility = Visibility.Hidden;
            FourthPage_Bottom.Visibility = Visibility.Hidden;
            FifthPage.Visibility = Visibility.Visible;
            FifthPage_Bottom.Visibility = Visibility.Visible;

            StageInc(4);

            // Fill in the Confirm Page.

            this.ConfirmTreeBox.Background = System.Windows.Media.Brushes.AliceBlue;
            // The tree is cleared and rebuilt on every visit, so moving back and forward never
            // duplicates nodes.
            ConfirmTreeBox.Items.Clear();
            TreeViewItem Main_Item = new TreeViewItem();
            Main_Item.Header = "Details";
            ConfirmTreeBox.Items.Add(Main_Item);
            TreeViewItem Sub_Item = new TreeViewItem();
            Sub_Item.Header = "Applications";
            Main_Item.Items.Add(Sub_Item);

            // Selections are read from the list objects created on the application page, not from
            // the collections bound to the list views.
            foreach (VAPP4 vapp4 in MyApp4ListClass.MyAppList)
            {
                if (vapp4.IWantToPublish)
                {
                    TreeViewItem TVI = new TreeViewItem();
                    TVI.Header = vapp4.MyName;
                    Sub_Item.Items.Add(TVI);
                }
            }
            foreach (VPKG5 vpkg5 in MyApp5ListClass.MyPkgList)
            {
                foreach (VAPP5 vapp5 in vpkg5.MyApplications)
                {
                    if (vapp5.IWantToPublish)
                    {
                        TreeViewItem TVI = new TreeViewItem();
                        TVI.Header = vapp5.MyName;
                        Sub_Item.Items.Add(TVI);
                    }
                }
            }
            
            TreeViewItem Sub_Item2 = new TreeViewItem();
            Sub_Item2.Header = "Servers";
            Main_Item.Items.Add(Sub_Item2);
            // Only servers whose check box is ticked (IsChecked == true, not null) are listed. The
            // publish methods use the same test.
            foreach (VSERVER vserver in MyServerListClass.MyServerList)
            {
                if (vserver.MyCheck.IsChecked == true)
                {
                    TreeViewItem TVI = new TreeViewItem();
                    TVI.Header = vserver.MyName;
                    Sub_Item2.Items.Add(TVI);
                }
            }
            TreeViewItem Sub_Item3 = new TreeViewItem();
            Sub_Item3.Header = "Groups";
            Main_Item.Items.Add(Sub_Item3);
            // Every entry of the user list is shown here. Publish and Publish5 send only the
            // entries whose isGroup is true.
            foreach (VUSER vuser in MyUserListClass.MyUserList)
            {
                TreeViewItem TVI = new TreeViewItem();
                TVI.Header = vuser.MyDomainName  + @"\" + vuser.MyUserName;
                Sub_Item3.Items.Add(TVI);
            }
            // Expanding all four levels shows the whole summary at once. Initialize_XPSI runs
            // next, so the settings panel is filled only after this page is reached.
            Main_Item.IsExpanded = true;
            Sub_Item.IsExpanded = true;
            Sub_Item2.IsExpanded = true;
            Sub_Item3.IsExpanded = true;

            // load up the standard items from registry

            Initialize_XPSI();

        }

        /// <summary>
        /// Goes back to the summary page. The settings panel is first read back and saved to the
        /// registry, so edits made on this page are kept.
        /// </summary>
        private void OnClick_Page5_Back(object sender, RoutedEventArgs e)
        {
            FourthPage.Visibility = Visibility.Visible;
            FourthPage_Bottom.Visibility = Visibility.Visible;
            FifthPage.Visibility = Visibility.Hidden;
            FifthPage_Bottom.Visibility = Visibility.Hidden;

            StageInc(3);

            // save the standard items to registry
            Retrieve_XPSI_fromDisplay();
        }

        /// <summary>
        /// Moves to the last page before publishing. The settings are read from the panel and saved
        /// so that Publish and Publish5 use the values on screen.
        /// </summary>
        private void OnClick_Page5_Next(object sender, RoutedEventArgs e)
        {
            FifthPage.Visibility = Visibility.Hidden;
            FifthPage_Bottom.Visibility = Visibility.Hidden;
            SixthPage.Visibility = Visibility.Visible;
            SixthPage_Bottom.Visibility = Visibility.Visible;

            StageInc(5);

            // save the standard items to registry
            Retrieve_XPSI_fromDisplay();

        }

        /// <summary>
        /// Goes back to the settings page. The stored settings are not reloaded from the registry.
        /// </summary>
        private void OnClick_Page6_Back(object sender, RoutedEventArgs e)
        {
            FifthPage.Visibility = Visibility.Visible;
            FifthPage_Bottom.Visibility = Visibility.Visible;
            SixthPage.Visibility = Visibility.Hidden;
            SixthPage_Bottom.Visibility = Visibility.Hidden;

            StageInc(4);
        }

        /// <summary>
        /// Shows the results page and publishes each chosen application in turn, adding one tree
        /// node per application and keeping a running count.
        /// </summary>
        private void OnClick_Page6_Next(object sender, RoutedEventArgs e)
        {
            SixthPage.Visibility = Visibility.Hidden;
            SixthPage_Bottom.Visibility = Visibility.Hidden;
            SeventhPage.Visibility = Visibility.Visible;
            SeventhPage_Bottom.Visibility = Visibility.Visible;

            StageInc(6);

            // Do the actual operation

            this.ResultsTreeBox.Background = System.Windows.Media.Brushes.AliceBlue;
            ResultsTreeBox.Items.Clear();
            TreeViewItem Main_Item = new TreeViewItem();
            Main_Item.Header = "Results";
            ResultsTreeBox.Items.Add(Main_Item);
            TreeViewItem Sub_Item = new TreeViewItem();
            Sub_Item.Header = "Applications";
            Main_Item.Items.Add(Sub_Item);
            Main_Item.IsExpanded = true;
            Sub_Item.IsExpanded = true;

            // Num_all is counted in a first pass so that the status line can show the full total
            // from the very first result.
            int Num_Good = 0;
            int Num_Bad = 0;
            int Num_all = 0;
            foreach (VAPP4 vapp4 in MyApp4ListClass.MyAppList)
            {
                if (vapp4.IWantToPublish)
                {
                    Num_all++;
                }
            }
            foreach (VPKG5 vpkg5 in MyApp5ListClass.MyPkgList)
            {
                foreach (VAPP5 vapp5 in vpkg5.MyApplications)
                {
                    if (vapp5.IWantToPublish)
                    {
                        Num_all++;
                    }
                }
            }
            // Applications of the first kind are published before those of the second kind, in
            // list order.
            foreach (VAPP4 vapp4 in MyApp4ListClass.MyAppList)
            {
                if (vapp4.IWantToPublish)
                {
                    // Publish sets Publish_Message afresh on every call, so the split below always
                    // reads this application's message.
                    bool bResult = Publish(vapp4);
                    // Example: a name clash returns " FAILURE\n An application by this name
                    // already exists in the farm." This gives a header of the app name plus "
                    // FAILURE" and one child node with the explanation.
                    string[] MyStringArray = Publish_Message.Split('\n');

                    TreeViewItem TVI = new TreeViewItem();
                    TVI.Header = vapp4.MyName + " " + MyStringArray[0];
                    Sub_Item.Items.Add(TVI);
                    for (int i=1; i<MyStringArray.Length; i++)
                    {
                        TreeViewItem TVI2 = new TreeViewItem();
                        TVI2.Header = MyStringArray[i];
                        TVI.Items.Add(TVI2);
                    }
                   
                    if (bResult)
                    {
                        Num_Good++;
                    }
                    else
                    {
                        Num_Bad++;
                    }
                    // After each result the status line is rewritten. For example, with 3 chosen
                    // and the first succeeding, it reads Success: 1, Fail: 0, of 3 applications.
                    this.TB_ResCount.Text = "Success: " + Num_Good.ToString() + "      Fail: " + Num_Bad.ToString() + "      of " + Num_all.ToString() + " applications.";
                }
                Main_Item.IsExpanded = true;
                Sub_Item.IsExpanded = true;
            }
            foreach (VPKG5 vpkg5 in MyApp5ListClass.MyPkgList)
            {
                foreach (VAPP5 vapp5 in vpkg5.MyApplications)
                {
                    if (vapp5.IWantToPublish)
                    {
                        // bResult starts false so that an exception inside the try counts as a
                        // failure. If an exception is thrown after Publish5 returned true, the
                        // success still counts.
                        bool bResult = false;
                        try
                        {
                            // Publish5 leaves one "got" line per returned application in
                            // Publish_Message. After the success prefix, the split gives a header
                            // line, a child per "got" line and an empty child from the trailing
                            // newline.
                            bResult = Publish5(vapp5);
                            string[] MyStringArray = Publish_Message.Split('\n');

                            TreeViewItem TVI = new TreeViewItem();
                            TVI.Header = vapp5.MyName + " " + MyStringArray[0];
                            Sub_Item.Items.Add(TVI);
                            for (int i = 1; i < MyStringArray.Length; i++)
                            {
                                TreeViewItem TVI2 = new TreeViewItem();
                                TVI2.Header = MyStringArray[i];
                                TVI.Items.Add(TVI2);
                            }
                        }
                        catch { }
                        if (bResult)
                        {
                            Num_Good++;
                        }
                        else
                        {
                            Num_Bad++;
                        }
                        this.TB_ResCount.Text = "Success: " + Num_Good.ToString() + "      Fail: " + Num_Bad.ToString() + "      of " + Num_all.ToString() + " applications.";
                    }
                    Main_Item.IsExpanded = true;
                    Sub_Item.IsExpanded = true;
                }
            }
        }
        
        // Helper module
        
        private void StageInc(int level)
        {
            // Moves the marker along StageLine in sixths, so levels 0 to 6 give seven positions.
            // With a 600-pixel line, level 2 puts it at 200. The width is read at each call, so
            // the position follows the current layout.
            double MystageLineWidth = StageLine.ActualWidth;
            double MyOffset = level * MystageLineWidth / 6;
            
            this.StageEllipse.RenderTransform = new TranslateTransform(MyOffset, 0);
            this.StageEllipse.InvalidateVisual();
        }

        /// <summary>
        /// Opens the group picker as a modal dialog. After an Add exit, each selected group is
        /// appended to the current user list and shown.
        /// </summary>
        private void Button_ClickPage4_Add(object sender, RoutedEventArgs e)
        {
            GroupUserSelect MyGroupSelect = new GroupUserSelect();
            MyGroupSelect.ShowDialog();
            // The dialog has already closed here, because ShowDialog blocks until it does.
            if (MyGroupSelect.bExitedWithAdd)
            {
                foreach (GUS_GROUP gus_group in MyGroupSelect.AD_GROUPlist)
                {
                    try
                    {
                        if (gus_group.IsSelected)
                        {
                            // The third argument marks the entry as a group. Publishing only sends
                            // entries with isGroup true, so this flag decides which entries reach
                            // Accounts.
                            MyUserListClass.Add(gus_group.GROUP.Name, gus_group.GROUP.DistinguishedName, true);
                            // Takes the last entry of MyUserList as the one just added. A failure
                            // for one group is swallowed and the loop goes on to the next.
                            UserListBox.Items.Add(MyUserListClass.MyUserList[MyUserListClass.MyUserList.Count - 1].MyGrid);
                        }
                    }
                    catch { }
                }
            }
        }
        
        
        /// <summary>
        /// Loads the common settings from the registry, falls back to defaults when that load
        /// reports failure, and shows them in the settings panel.
        /// </summary>
        public void Initialize_XPSI()
        {
            XPSI = new XenPublishStdItem();
            if (!XPSI.InitializeFromRegistry())
            {
                XPSI.InitializeDefaultValues();
            }
            
            XPSI.AddToDisplay(CommonXenAppPublishingParms);
        }

        /// <summary>
        /// Reads the panel back into XPSI and saves it to the registry. It needs Initialize_XPSI to
        /// have run first, because XPSI is created there.
        /// </summary>
        public void Retrieve_XPSI_fromDisplay()
        {
            XPSI.PullFromDisplay(CommonXenAppPublishingParms);
            XPSI.SaveToRegistry();
        }

        /// <summary>
        /// Publishes one application of the first kind as a server-installed application. It
        /// returns false, with a failure text in Publish_Message, on a name clash or any exception.
        /// </summary>
        public bool Publish(VAPP4 vapp4)
        {
            // The message is cleared first so that the empty check at the end can tell a plain
            // success from one with messages.
            Publish_Message = "";
            // Setup load PowerShell

            try
            {

                // Make sure the Farm is available
                GetXAFarm fct = new GetXAFarm();
                // The farm query's output is enumerated and thrown away. If the query throws, the
                // catch below reports it and the method returns false before anything is created.
                foreach (XAFarm Farm in ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand<XAFarm>(fct))
                {
                    // do nothing with the output
                }

                // The check uses MyPervertedName, which is also the name given to the new
                // application.
                if (DoesAppExistInFarm(vapp4.MyPervertedName))
                {
                    Publish_Message = " FAILURE\n An application by this name already exists in the farm.";
                    return false;
                }

                // ExecuteCommand Setup
                NewXAApplicationByName MyXA_Prog = new NewXAApplicationByName(ApplicationType.ServerInstalled, vapp4.MyPervertedName);
                MyXA_Prog.DisplayName = vapp4.MyPervertedName;
                MyXA_Prog.Description = "App-V 4 Virtual Application " + vapp4.MyPervertedName;
                // Builds a command line of the quoted launcher path, " /launch " and the quoted
                // application name. For example, a launcher C:\L\run.exe and the name Calc give
                // "C:\L\run.exe" /launch "Calc".
                MyXA_Prog.CommandLineExecutable = '"' + MyApp4ListClass.Launcher + @"""" + " /launch " + '"' + vapp4.MyName + '"';
                MyXA_Prog.WorkingDirectory = MyApp4ListClass.DefaultDir;
                MyXA_Prog.ApplicationType = ApplicationType.ServerInstalled;

                // Only ticked servers from the current server list are included. If none are
                // ticked, the command gets an empty array.
                List<string> MyServerList = new List<string>();
                foreach (VSERVER vserver in MyServerListClass.MyServerList)
                {
                    if (vserver.MyCheck.IsChecked == true)
                    {
                        MyServerList.Add(vserver.MyName);
                    }
                }
                MyXA_Prog.ServerNames = MyServerList.ToArray();

                // Create the USERS group.

                List<string> UserList = new List<string>();
                foreach (VUSER vuser in MyUserListClass.MyUserList)
                {
                    try
                    {
                        // Only entries marked as groups become accounts, written as domain\name. A
                        // failure on one entry is skipped.
                        if (vuser.isGroup)
                        {
                            UserList.Add(vuser.MyDomainName + @"\" + vuser.MyUserName);
                        }
                    }
                    catch { }
                }
                MyXA_Prog.AddToClientStartMenu = true;
                MyXA_Prog.Accounts = UserList.ToArray();

                // Load Icon

                if (vapp4.MyByteArrayImage != null)
                {
                    // The icon bytes are sent Base64-encoded. If encoding throws, the icon is left
                    // unset and publishing continues.
                    try
                    {
                        MyXA_Prog.EncodedIconData = Convert.ToBase64String(vapp4.MyByteArrayImage);
                    }
                    catch (Exception e)
                    {
                        String MyStr = e.Message;
                    }
                }

                // load patching from standard item

                XPSI.ApplyStandardItems(MyXA_Prog);


                // The common settings were applied just before this, after all the per-application
                // fields. Running the command creates the application, and its output is
                // enumerated to completion and ignored.
                foreach (Obrotro.XenApp.Commands.XAApplication MyApplication in ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand<Obrotro.XenApp.Commands.XAApplication>(MyXA_Prog))
                {
                }


            }

            catch (Exception e)
            {
                // Any exception is also shown in a message box before being recorded, so the user
                // sees it even while the results tree is still being built.
                MessageBox.Show(e.Message, Properties.Resources.ProductName + ": Error accessing Farm to Add Apps");
                Publish_Message += "Failure to Publish " + vapp4.MyName + "  " + e.Message;
                return false;
            }
            // Nothing in this method appends to Publish_Message on the success path, so this
            // branch normally ends with " SUCCESS".
            if (Publish_Message.Length == 0)
            {
                Publish_Message = " SUCCESS";
            }
            else
            {
                Publish_Message = "SUCCCESS with messages\n" + Publish_Message;
            }

            return true;
        }

        /// <summary>
        /// Publishes one application of the second kind. It follows the same steps as Publish, but
        /// uses the application's own target, arguments and working directory.
        /// </summary>
        public bool Publish5(VAPP5 vapp5)
        {
            Publish_Message = "";

            try
            {

                // Make sure the Farm is available
                GetXAFarm fct = new GetXAFarm();
                foreach (XAFarm Farm in ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand<XAFarm>(fct))
                {
                }


                // ExecuteCommand Setup
                if (DoesAppExistInFarm(vapp5.MyPervertedName))
                {
                    Publish_Message = " FAILURE\n An application by this name already exists in the farm.";
                    return false;
                }

                NewXAApplicationByName MyXA_Prog = new NewXAApplicationByName(ApplicationType.ServerInstalled, vapp5.MyPervertedName);
                MyXA_Prog.DisplayName = vapp5.MyPervertedName;
                MyXA_Prog.Description = "App-V 5 Virtual Application " + vapp5.MyPervertedName;
                // The target and arguments are joined with one space and are not quoted. This
                // differs from the quoted launcher command used in Publish.
                MyXA_Prog.CommandLineExecutable = vapp5.MyTarget + " " + vapp5.MyArguments;
                MyXA_Prog.WorkingDirectory = vapp5.MyWorkingDirectory;
                MyXA_Prog.ApplicationType = ApplicationType.ServerInstalled;

                List<string> MyServerList = new List<string>();
                foreach (VSERVER vserver in MyServerListClass.MyServerList)
                {
                    if (vserver.MyCheck.IsChecked == true)
                    {
                        MyServerList.Add(vserver.MyName);
                    }
                }
                MyXA_Prog.ServerNames = MyServerList.ToArray();

                // Create the USERS group.

                List<string> UserList = new List<string>();
                // Builds the same domain\name group list as Publish, from the current user list.
                foreach (VUSER vuser in MyUserListClass.MyUserList)
                {
                    try
                    {
                        if (vuser.isGroup)
                        {
                            UserList.Add(vuser.MyDomainName + @"\" + vuser.MyUserName);
                        }
                    }
                    catch { }
                }

                MyXA_Prog.AddToClientStartMenu = true;
                MyXA_Prog.Accounts = UserList.ToArray();

                // Load Icon
                if (vapp5.MyByteArrayImage != null)
                {
                    try
                    {
                        MyXA_Prog.EncodedIconData = Convert.ToBase64String(vapp5.MyByteArrayImage);
                    }
                    catch (Exception e)
                    {
                        String MyStr = e.Message;
                    }
                }

                // load patching from standard item

                XPSI.ApplyStandardItems(MyXA_Prog);

                // Each application the command returns appends a "got" line. Any output therefore
                // makes the result a success with messages, not a plain success.
                foreach (Obrotro.XenApp.Commands.XAApplication MyApplication in ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand<Obrotro.XenApp.Commands.XAApplication>(MyXA_Prog))
                {
                    Publish_Message += "got " + vapp5.MyName + "\n";
                }


            } 

            catch (Exception e)
            {
                MessageBox.Show(e.Message, Properties.Resources.ProductName + ": Error accessing Farm to Add Apps");
                Publish_Message += "Failure to Publish " + vapp5.MyName + "  " + e.Message;
                return false;
            }
            // An empty message here means the create command returned nothing.
            if (Publish_Message.Length == 0)
            {
                Publish_Message = " SUCCESS";
            }
            else
            {
                Publish_Message = "SUCCCESS with messages\n" + Publish_Message;
            }

            return true;
        }

        /// <summary>
        /// Asks the farm for applications with the given browser name and returns true as soon as
        /// one comes back.
        /// </summary>
        public bool DoesAppExistInFarm(string AppName)
        {
            try
            {
                // The name is passed as a one-element array, so the query covers exactly one name.
                GetXAApplicationByName PS_Command = new GetXAApplicationByName();
                PS_Command.BrowserName = new string[] { AppName };
                var PS_CommandOutput = ObrotroRunspaceFactory.DefaultRunspace.ExecuteCommand<Obrotro.XenApp.Commands.XAApplication>(PS_Command);
                // If a result then return true
                foreach (Obrotro.XenApp.Commands.XAApplication MyApplication in PS_CommandOutput)
                {
                    // Returning on the first item ends enumeration, so further matches are not
                    // read.
                    return (true);  // we could get multiple instances back
                }
            }
            catch (Exception)
            {
                // An exception in the query is reported as "not found", so publishing goes on to
                // the create command.
                return (false);
            }

            return (false); // nothing found
        }  ///////////////////   End DoesAppExistInFarm //////////////////
    }    // End Class
} // End Name Space
