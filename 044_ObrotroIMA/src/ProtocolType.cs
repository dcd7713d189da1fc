/*
 * Maps protocol names to unsigned 32-bit codes, with None as zero and Console as three.
 */
namespace Obrotro.IMA
{
    using System;

    public enum ProtocolType : uint
    {
        Console = 3,
        Ica = 2,
        Rdp = 1,
        None = 0
    }
}
