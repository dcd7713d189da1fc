using System.Runtime.CompilerServices;

// The connectivity check pages (063) trace through this assembly's LocalTrace.
[assembly: InternalsVisibleTo("Obrotro.CloudServices.ConnectivityCheck.Shared.UI")]
