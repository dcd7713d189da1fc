/*
 * Declares icon conversion and extraction from files, file types and URIs, share lookup on a
 * server, and variable expansion for a server.
 */
namespace Obrotro.Common.Commands
{
    using System;
    using System.Collections.Generic;

    internal interface IIconConverter
    {
        byte[] ToIco(byte[] iconData);

        byte[] ToPNIconV2(byte[] icon);

        byte[] ToPNIconV1(byte[] icon);

        IList<byte[]> ExtractIconsFromFile(string fileName);

        IList<byte[]> ExtractIconsFromFileType(string extension);

        IList<byte[]> ExtractIconsFromUri(Uri uri);

        IEnumerable<string> GetFormats(byte[] ico);

        IDictionary<string, string> GetServerShares(string serverName);

        byte[] RemoveUnsupportedFormats(byte[] iconData);

        /// <summary>
        /// IconConverter creates and disposes an EnvironmentVariableExpansion on each call, so no
        /// registry handles or cached values carry over between calls.
        /// </summary>
        string ExpandEnvironmentVariables(string file, string server);
    }
}
