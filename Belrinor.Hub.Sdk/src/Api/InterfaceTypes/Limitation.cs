namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    /// <summary>
    /// Limits of the user's plan, per feature.
    /// </summary>
    public class Limitation
    {
        /// <summary>
        /// Speech to text.
        /// </summary>
        public FeatureLimitation STT { get; set; }
    }

    public class FeatureLimitation
    {
        public long MaxSecond { get; set; }
    }
}
