/*
 * Describes one plugin log file: its path, size, creation time, display date and name, and a
 * completion step.
 */
using System;

namespace Obrotro.CloudServices.AgentLogger.Common.Plugin;

public interface IPluginLogFile
{
    DateTime CreationTimeUtc { get; }

    string LogDateAsString { get; }

    string LogFileName { get; }

    void FileProcessed();

    string FilePath { get; }

    long Length { get; }
}
