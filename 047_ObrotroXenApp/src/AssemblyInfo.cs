using System.Resources;
using System.Reflection;

[assembly: AssemblyVersion("6.1.2.0")]
