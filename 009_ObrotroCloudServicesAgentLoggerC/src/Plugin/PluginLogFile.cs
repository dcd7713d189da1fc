/*
 * Default plugin log file over a path. Size and creation time are read from disk on each access,
 * the date and name are null, and FileProcessed deletes the file.
 */
using System;
using System.IO;

namespace Obrotro.CloudServices.AgentLogger.Common.Plugin;

public class PluginLogFile : IPluginLogFile
{
    private readonly string _filePath;

    public PluginLogFile(string filePath)
    {
        _filePath = filePath;
    }
    public DateTime CreationTimeUtc => File.GetCreationTimeUtc(_filePath);
    public string LogDateAsString => null;
    public string LogFileName => null;
    public void FileProcessed()
    {
        File.Delete(_filePath);
    }

    public string FilePath => _filePath;
    public long Length => new FileInfo(_filePath).Length;
}
