using System.Collections.Generic;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Loads and saves the properties shared with the setup host (see <see cref="SharedPropertyManager"/>).
    /// </summary>
    public interface ISharedPropertyManager
    {
        IDictionary<string, string> Load();

        void Save(IDictionary<string, string> properties);
    }
}
