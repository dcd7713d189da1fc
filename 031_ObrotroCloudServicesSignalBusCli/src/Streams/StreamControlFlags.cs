/*
 * Bit flags for stream end and reset; both can combine, giving 3.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Client.Streams
{
    [Flags]
    enum StreamControlFlags : int
    {
        None = 0,
        EndOfStream = 1,
        Reset = 2,
    }
}
