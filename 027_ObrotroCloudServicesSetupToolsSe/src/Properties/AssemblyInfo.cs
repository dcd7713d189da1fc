using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Obrotro.CloudServices.SetupTools.Setup;

// The Burn engine loads this assembly and creates the bootstrapper application that it names here.
[assembly: BootstrapperApplication(typeof(SetupApplication))]
