/*
 * Holds large and small icon images as raw byte arrays.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class LegacyIcons
    {
        public byte[] LargeIcon { get; set; }
        public byte[] SmallIcon { get; set; }
    }
}
