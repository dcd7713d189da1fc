using System.Runtime.CompilerServices;

// The setup bundle's assembly shares this assembly's LocalTrace and string resources.
[assembly: InternalsVisibleTo("Obrotro.CloudServices.SetupTools.Setup")]
