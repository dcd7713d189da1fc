// The cmdlets, the commands service and the SDK build XA* objects through the internal constructors and setters.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Obrotro.XenApp.Commands")]
[assembly: InternalsVisibleTo("Obrotro.XenApp.Service")]
[assembly: InternalsVisibleTo("Obrotro.XenApp.Sdk")]
