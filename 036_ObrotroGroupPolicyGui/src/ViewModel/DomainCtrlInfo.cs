/*
 * Holds a name and a site name, both set once by the constructor and exposed read-only, so nothing
 * changes them afterward.
 */
namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public class DomainCtrlInfo
    {
        private string _name;
        private string _siteName;

        /// <summary>
        /// Both values are stored exactly as given, with no validation.
        /// </summary>
        public DomainCtrlInfo(string name, string siteName)
        {
            _name = name;
            _siteName = siteName;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string SiteName
        {
            get
            {
                return _siteName;
            }
        }
    }
}
