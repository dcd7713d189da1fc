using System.Runtime.CompilerServices;

// The CMP runtime stand-in implements the runtime interfaces of Obrotro.Cmp.Interop.
[assembly: InternalsVisibleTo("Obrotro.Stubs.CmpRuntime")]
