/*
 * Holds a loaded profile: its name, a description and the applications it contains. The
 * constructor creates Apps empty, and because its setter is private, callers fill it by adding
 * items.
 */
using System.Collections.Generic;
using Obrotro.Streaming.Profiles;
using Obrotro.IMA;

namespace Obrotro.IMA.Interop
{
    public sealed class RadeProfile
    {
        public RadeProfile()
        {
            Apps = new List<RadeProfileApp>();
        }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public IList<RadeProfileApp> Apps
        {
            get;
            private set;
        }
    }
}
