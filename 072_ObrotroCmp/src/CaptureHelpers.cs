using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace Obrotro.Cmp
{
    /// <summary>
    /// This class contains capture implementation helpers exposed as internal static member functions.
    /// </summary>
    /// <remarks>
    /// This includes:
    /// - Format interval helper that conforms to the wire protocol's message format.
    /// - Parse Client Meta Data helper that converts the client meta data file into a dictionary of id and values.
    /// </remarks>
    internal static class CaptureHelpers
    {
        /// <summary>
        /// The interval minimum/maximum is greater than/equal to one millisecond but no larger than the maximum tolerated by wire protocol.
        /// </summary>
        internal static double FormatInterval(double milliseconds)
        {
            // Clamp to the range [1, int.MaxValue] milliseconds. For example, 0 or a negative
            // value becomes 1, and 3e9 becomes 2147483647. NaN gives NaN from Math.Min, and then
            // Math.Max(1, NaN) returns NaN, so NaN is not clamped.
            double tempMilliseconds = Math.Min(milliseconds, int.MaxValue);
            // The order matters: the cap is applied first and the floor second, so any input below
            // 1 ends at exactly 1.
            tempMilliseconds = Math.Max(1d, tempMilliseconds);
            return tempMilliseconds;
        }

        /// <summary>
        /// Returns null when the name is null or empty or the file does not exist. Returns an empty
        /// dictionary when the file holds no usable "key:value" lines. The IO, access, security and
        /// memory failures caught below are rethrown as CmpException.
        /// </summary>
        internal static Dictionary<string, string> ProcessMetaData(string clientFileName)
        {
            // Process the client meta-data file into a dictionary of id and values.
            // The dictionary only contains those entries that were found
            // else null if the meta-data file does not exist or could not be processed.
            Dictionary<string, string> clientMetaData = null;
            // File.Exists returns false instead of throwing for unreadable or malformed paths, so
            // those cases also produce null rather than an exception.
            if (!string.IsNullOrEmpty(clientFileName) && File.Exists(clientFileName))
            {
                clientMetaData = new Dictionary<string, string>();
                bool result = false;
                string copyFileName = null;
                try
                {
                    // Client Meta Data File Open
                    string path = Path.GetTempPath();
                    // Only the file name is kept, so two sources with the same name in different
                    // folders map to the same temp path. The copy below overwrites whatever is
                    // already there.
                    string filename = Path.GetFileName(clientFileName);
                    copyFileName = Path.Combine(path, filename);
                    // The file is read from a temp copy, not from the original. The delete in the
                    // finally block depends on result being set only after this copy succeeds;
                    // without that, it could remove a file this method did not write.
                    File.Copy(clientFileName, copyFileName, true);
                    result = true;
            
                    // Client Meta Data File Read
                    using (StreamReader reader = new StreamReader(copyFileName))
                    {
                        while (!reader.EndOfStream)
                        {
                            string entry = reader.ReadLine();
                            if (!string.IsNullOrEmpty(entry))
                            {
                                // Only the first colon splits the line, so a value may itself
                                // contain colons. A line with no colon, or one that starts with a
                                // colon (empty key), is skipped.
                                int position = entry.IndexOf(":");
                                if (0 < position)
                                {
                                    string key = entry.Substring(0, position).Trim();
                                    string value = null;
                                    // With end = Length - 1, a value is read only when at least
                                    // one character follows the colon. For "a:" (position 1, end
                                    // 1) the value stays null. For "a:b" (position 1, end 2) the
                                    // value is "b".
                                    int end = entry.Length - 1;
                                    if (position < end)
                                    {
                                        // The length end - position covers everything after the
                                        // colon through the last character. For "id: x" that is "
                                        // x", which trims to "x".
                                        value = entry.Substring(position + 1, end - position);
                                        value = value.Trim();
                                    }

                                    // If a key repeats, the later line replaces the earlier value.
                                    // Keys are trimmed and compared case-sensitively.
                                    clientMetaData[key] = value;
                                }
                            }
                        }
                    }
                }
                catch (ArgumentException exception)
                {
                    throw new CmpException(exception.Message, exception);
                }
                catch (IOException exception)
                {
                    throw new CmpException(exception.Message, exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    throw new CmpException(exception.Message, exception);
                }
                catch (NotSupportedException exception)
                {
                    throw new CmpException(exception.Message, exception);
                }
                catch (OutOfMemoryException exception)
                {
                    throw new CmpException(exception.Message, exception);
                }
                catch (SecurityException exception)
                {
                    throw new CmpException(exception.Message, exception);
                }
                finally
                {
                    // Cleanup errors are swallowed so they cannot hide the exception, or the
                    // result, from the read above.
                    if (result)
                    {
                        // Client Meta Data File Close
                        try
                        {
                            File.Delete(copyFileName);
                        }
                        catch (ArgumentException)
                        {
                        }
                        catch (IOException)
                        {
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                        catch (NotSupportedException)
                        {
                        }
                        catch (SecurityException)
                        {
                        }
                    }
                }
            }

            return clientMetaData;
        }
    } 
}
