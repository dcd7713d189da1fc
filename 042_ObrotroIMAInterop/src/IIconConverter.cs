/*
 * Declares icon work over raw byte arrays: converting formats, extracting icons by file name,
 * extension or URI, listing formats, stripping unsupported ones, and looking up a server's shares.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.IMA.Interop
{
    #region Icon conversion
    public interface IIconConverter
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
    }
    #endregion
}
