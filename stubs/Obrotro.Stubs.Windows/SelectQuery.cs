// Stand-in for System.Management's SelectQuery: a WQL "SELECT" query given as text, which ManagementObjectSearcher answers.
namespace System.Management
{
    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string queryOrClassName) : base(queryOrClassName)
        {
        }
    }
}
