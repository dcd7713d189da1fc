namespace Obrotro.IconConverter
{
    /// <summary>
    /// Chooses how an icon image is scaled to another size.
    /// </summary>
    public enum ConversionMode
    {
        /// <summary>
        /// Nearest pixel: quick, and keeps hard edges.
        /// </summary>
        Fast,

        /// <summary>
        /// Each target pixel averages the source area it covers (alpha-weighted): smoother when
        /// shrinking.
        /// </summary>
        HighQuality
    }
}
