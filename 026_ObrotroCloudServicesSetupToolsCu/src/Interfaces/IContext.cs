/*
 * Setup context giving actions their log, action name, log path, exit code and named properties.
 */
using System;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface IContext
    {
        ILog Log { get; }

        string Action { get; }

        string LogPath { get; }

        int ExitCode { get; set; }

        string GetProperty(string propertyName);

        void Execute();
    }
}
