namespace Ixmebex.Observations
{
    /// <summary>
    /// ERA types
    /// </summary>
    public enum ERAType
    {
        /// <summary>
        /// Unknown ERA type
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Blue ERA 
        /// </summary>
        Blue = 1,
        /// <summary>
        /// Yellow ERA
        /// </summary>
        Yellow = 2
    };
}
