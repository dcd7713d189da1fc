/*
 * Returns current installation metadata; its BaseVersion becomes the version reported to AgentHub.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.CloudServices.SetupTools.CustomActions.Core;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface IInstallationMetadataFactory
    {
        InstallationMetadata GetCurrentInstallationMetadata();
    }
}
