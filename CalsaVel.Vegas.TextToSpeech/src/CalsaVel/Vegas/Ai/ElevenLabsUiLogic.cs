/*
 * Two result holders with no logic: one carries a validation error and maximum text length, the
 * other a token, catalog, validity and visibility flags for token controls.
 */
using TTS;

namespace CalsaVel.Vegas.Ai
{
    internal sealed class ElevenLabsOptionsValidationResult
    {
        public ElevenLabsOptionsValidationError Error { get; set; }
        public int MaximumTextLength { get; set; }
    }

    internal sealed class ElevenLabsCheckInApplicationResult
    {
        public bool IsValid { get; set; }
        public string ApiToken { get; set; } = string.Empty;
        public ElevenLabsCatalogResponse Catalog { get; set; }
        public bool ShowTokenInput { get; set; }
        public bool ShowClearTokenButton { get; set; }
    }
}
