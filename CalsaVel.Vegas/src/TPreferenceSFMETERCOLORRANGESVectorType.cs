namespace CalsaVel.Vegas
{
    /// <summary>
    /// Implicit values are High 0, Low 1; reordering changes stored numbers.
    /// </summary>
    public enum TPreferenceSFMETERCOLORRANGESVectorType
    {
        /// <summary>
        /// Meter High Color Range
        /// </summary>
        TPT_MeterHighColorRange,
        /// <summary>
        /// Meter Low Color Range
        /// </summary>
        TPT_MeterLowColorRange
    }
}
