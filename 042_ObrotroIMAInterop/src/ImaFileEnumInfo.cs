/*
 * Holds one file enumeration entry: a file name and a 16-bit attributes value.
 */
namespace Obrotro.IMA.Interop
{
    #region System Using Statements
    using System;
    #endregion

    #region IMA SDK Using Statements
    using Obrotro.IMA;
    #endregion 

    public class ImaFileEnumInfo : ImaCustomData
    {
        public String FileName { get; set; }
        public UInt16 Attributes { get; set; }
    }
}
