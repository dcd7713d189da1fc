/*
 * Sets up the group picker window and binds its OU and group combo boxes to two static collections
 * shared by every instance of the window, so OUs loaded once stay available when the window is
 * opened again.
 */
using System.Collections.ObjectModel;
using System.Windows;


namespace Obrotro.XenApp.PublishFromAppv
{
    /// <summary>
    /// Interaction logic for GroupUserSelect.xaml
    /// </summary>
    public partial class GroupUserSelect : Window
    {
        public bool bExitedWithAdd;

        public static ObservableCollection<GUS_OU> _AD_OUlist = new ObservableCollection<GUS_OU>();
        public ObservableCollection<GUS_OU> AD_OUlist
        {
            get
            {
                return _AD_OUlist;
            }
        }

        /// <summary>
        /// The group button replaces this static field with a new collection, so the property
        /// returns whichever list was assigned last.
        /// </summary>
        public static ObservableCollection<GUS_GROUP> _AD_GROUPlist = new ObservableCollection<GUS_GROUP>();
        public ObservableCollection<GUS_GROUP> AD_GROUPlist
        {
            get
            {
                return _AD_GROUPlist;
            }
        }



        public GroupUserSelect()
        {
            this.InitializeComponent();
            OU_CB.ItemsSource = AD_OUlist;
            GU_CB.ItemsSource = AD_GROUPlist;

        }
    }
}
