using System;
using Obrotro.Cmp.Interop;

namespace Obrotro.Cmp
{
    /// <summary>
    /// The object used to represent the orientation state of the client.
    /// </summary>
    public class OrientationState
    {
        /// <summary>
        /// Bit flags; several may be set at once, so tests must mask rather than compare for
        /// equality.
        /// </summary>
        [Flags]
        internal enum OrientationFlags : short
        {
            None = 0,
            IsLocked = 1,
            IsFollowSensor = 2
        }

        /// <summary>
        /// The flag test runs before the orientation mapping, but each step is independent, so
        /// their order does not matter.
        /// </summary>
        internal OrientationState(short deviceOrientation, short appOrientation, short orientationFlags)
        {
            IsOrientationLocked = IsOrientationLockFlagSet(orientationFlags);
            ApplicationOrientation = CmpToLocalOrientation(appOrientation);
            DeviceOrientation = CmpToLocalOrientation(deviceOrientation);
        }

        /// <summary>
        /// Returns <c>true</c> if the orientation of the session is locked
        /// </summary>
        public bool IsOrientationLocked { get; private set; }

        /// <summary>
        /// The orientation of the application
        /// </summary>
        public Orientation ApplicationOrientation { get; private set; }

        /// <summary>
        /// The orientation of the device.
        /// </summary>
        public Orientation DeviceOrientation { get; private set; }

        /// <summary>
        /// Only the IsLocked bit is examined; IsFollowSensor is ignored here. Example: flags 3
        /// (locked and follow sensor) gives true, flags 2 gives false.
        /// </summary>
        private static bool IsOrientationLockFlagSet(short orientationFlags)
        {
            return (orientationFlags & (short)OrientationFlags.IsLocked) == (short)OrientationFlags.IsLocked;
        }

        /// <summary>
        /// Values not defined in Orientation map to Unknown instead of being cast blindly, so
        /// callers never see an undeclared enum value.
        /// </summary>
        private static Orientation CmpToLocalOrientation(int cmp)
        {
            if (Enum.IsDefined(typeof(Orientation), cmp))
            {
                return (Orientation) cmp;
            }
            else
            {
                return Orientation.Unknown;
            }
        }
    }
}
