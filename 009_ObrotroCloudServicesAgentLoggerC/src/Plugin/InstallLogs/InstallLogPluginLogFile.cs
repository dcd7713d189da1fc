/*
 * Parses installer log file names into a bundle prefix, a numeric timestamp, an optional sequence
 * number, a log name and a rollback flag. It wraps such a file as a plugin log file whose
 * FileProcessed advances a stored upload watermark instead of deleting the file. One
 * FileNameInfoExtractor can serve many files, because each ProcessFile call first resets every
 * field and the cached date text. InstallLogPluginLogFile parses its path once, in the
 * constructor.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs;

public sealed class FileNameInfoExtractor
{
    public string FilePath { get; private set; }
    public string FileName { get; private set; }
    public string Bundle { get; private set; }
    public ulong Date { get; private set; }
    public int Consecutive { get; private set; }
    public string LogName { get; private set; }
    public bool Rollback { get; private set; }

    /// <summary>
    /// Group 1 is the folder before the last slash or backslash, so a bare file name never matches.
    /// Group 2 is one of four bundle prefixes, group 3 the digits after it, group 4 optional digits
    /// framed by underscores, group 5 the lazy rest and group 6 a trailing _rollback.
    /// GALNOZOConnector_123_2_Main_rollback.log gives Date 123, Consecutive 2, LogName Main and
    /// Rollback true. GALNOZOConnector_123_Main.log gives LogName _Main, underscore included.
    /// </summary>
    private readonly Regex _regex = new(@"(^.+)[\\/]((?:GALNOZOConnector)|(?:GALNOZOConnectorComponents)|(?:GALNOZOConnectorPrerequisites)|(?:GALNOZOAutoUpdaterTask))_([0-9]+)(?:_([0-9]+)_)?(.*?)(?:_(rollback))?\.log$",
                                        RegexOptions.Compiled, matchTimeout: TimeSpan.FromMilliseconds(2000));

    public FileNameInfoExtractor()
    {
        Init();
    }

    public bool ProcessFile(string value)
    {
        // Resetting first keeps an earlier file's values out of a failed parse; on false every
        // field stays at its default.
        Init();

        if (value == null)
        {
            return false;
        }

        var match = _regex.Match(value);

        if (!match.Success || match.Groups.Count < 7)
        {
            return false;
        }

        FilePath = match.Groups[1].Success ? match.Groups[1].ToString() : string.Empty;
        // Taken from the whole input, so it keeps the .log extension.
        FileName = Path.GetFileName(value);
        Bundle = match.Groups[2].Success ? match.Groups[2].ToString() : string.Empty;
        if (match.Groups[3].Success)
        {
            // Digits too large for ulong fall back to 0, the same as no timestamp, so the date
            // text is empty and FileProcessed ignores the file.
            if (!ulong.TryParse(match.Groups[3].ToString(), out var temp))
            {
                temp = 0;
            }

            Date = temp;
        }
        else
        {
            Date = 0;
        }

        if (match.Groups[4].Success)
        {
            // A sequence number beyond int range becomes int.MinValue, the same marker as no
            // sequence number.
            if (!int.TryParse(match.Groups[4].ToString(), out var temp))
            {
                temp = int.MinValue;
            }

            Consecutive = temp;
        }
        else
        {
            Consecutive = int.MinValue;
        }

        LogName = match.Groups[5].Success ? match.Groups[5].ToString() : string.Empty;
        Rollback = match.Groups[6].Success;

        return true;
    }

    private string _dateAsString;

    /// <summary>
    /// Computes the text once per parse and caches it, empty results included. A valid 14-digit
    /// yyyyMMddHHmmss value is rewritten with separators and a literal Z appended, with no shift to
    /// UTC. Zero, other lengths and impossible dates give empty text.
    /// </summary>
    public string GetDateAsString()
    {
        if (_dateAsString != null)
        {
            return _dateAsString;
        }

        try
        {
            if (Date == 0)
            {
                _dateAsString = string.Empty;
                return string.Empty;
            }

            var dateTime = ConvertToDateTime(Date);

            if (dateTime == DateTime.MinValue)
            {
                _dateAsString = string.Empty;
                return string.Empty;
            }

            _dateAsString = dateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ");
            return _dateAsString;
        }
        catch (Exception)
        {
            return _dateAsString = string.Empty;
        }
    }

    /// <summary>
    /// Reads the number's decimal digits as yyyyMMddHHmmss under en-US and returns default
    /// (DateTime.MinValue) instead of throwing, so callers compare rather than catch.
    /// </summary>
    public static DateTime ConvertToDateTime(ulong date)
    {
        try
        {
            return DateTime.ParseExact(date.ToString(), "yyyyMMddHHmmss", new CultureInfo("en-US"));
        }
        catch (Exception)
        {
            return default;
        }
    }

    private void Init()
    {
        FilePath = string.Empty;
        FileName = string.Empty;
        Bundle = string.Empty;
        Date = 0;
        Consecutive = int.MinValue;
        LogName = string.Empty;
        Rollback = false;
        _dateAsString = null;
    }
}

public class InstallLogPluginLogFile : PluginLogFile, IPluginLogFile
{
    private readonly ISettings _settings;
    private readonly FileNameInfoExtractor _dateExtractor = new();

    public InstallLogPluginLogFile(string filePath, ISettings settings)
        : base(filePath)
    {
        _settings = settings;
        _dateExtractor.ProcessFile(filePath);
    }


    /// <summary>
    /// These hide the PluginLogFile members. Because the class lists IPluginLogFile again, calls
    /// through that interface reach these versions, while a PluginLogFile reference still reaches
    /// the base versions.
    /// </summary>
    public new string LogDateAsString => _dateExtractor.GetDateAsString();
    public new string LogFileName => _dateExtractor.FileName;

    /// <summary>
    /// Moves the stored watermark forward only. Take a stored timestamp of 100 with sequence 2. A
    /// file at 120 with sequence 1 stores 120 and 1. A file at 100 with sequence 3 stores sequence
    /// 3. A file at 90 changes nothing.
    /// </summary>
    public new void FileProcessed()
    {
        if (_dateExtractor.Date == 0)
        {
            return;
        }

        if (_dateExtractor.Date > _settings.LastInstallLogUploadedTimeStamp)
        {
            // A new timestamp starts its own sequence, so the stored sequence number moves with it.
            _settings.LastInstallLogUploadedTimeStamp = _dateExtractor.Date;
            _settings.LastInstallLogUploadedConsecutive = _dateExtractor.Consecutive;
        }
        else if (_dateExtractor.Date == _settings.LastInstallLogUploadedTimeStamp
                 && (_dateExtractor.Consecutive > _settings.LastInstallLogUploadedConsecutive || _dateExtractor.Consecutive == int.MinValue))
        {
            _settings.LastInstallLogUploadedConsecutive = _dateExtractor.Consecutive;
        }
    }
}
