namespace Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates
{
    /// <summary>
    /// Base class of for the windows updates.
    /// </summary>
    public abstract class WindowsUpdateBase
    {
        /// <summary>
        /// Gets or sets id of the update.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets title of the update.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets description of the update.
        /// </summary>
        public string Description { get; set;  }        

        /// <summary>
        /// Gets or sets Support Url of the update.
        /// </summary>
        public string SupportUrl { get; set;  }

        /// <summary>
        /// Gets or sets categories of all the updates is separated by '&amp;' character.
        /// </summary>
        public string Categories { get; set; }        
    }
}
