/*
 * Constant names for the Action and LogPath properties, matching the IContext members of the same
 * names.
 */
using System;
using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;

namespace Obrotro.CloudServices.SetupTools.CustomActions
{
    internal static class WellKnownProperty
    {
        public const string Action = "Action";
        public const string LogPath = "LogPath";
    }
}
