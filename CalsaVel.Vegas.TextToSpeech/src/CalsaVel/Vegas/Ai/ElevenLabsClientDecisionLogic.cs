/*
 * Holds the decision rules for a text-to-speech panel backed by the ElevenLabs service. These
 * rules check synthesis options against a checked-in catalog, narrow voices by language, pick a
 * model id for a voice, and turn a check-in response into UI flags and token-storage calls. The
 * methods keep no state and work only on the catalog and values passed in. ValidateOptions reads
 * the per-request text limit through the selected model. GetVoicesForLanguage and ResolveModelId
 * share the model tests at the end of the class. A null catalog never throws: it means "not
 * checked in", an empty voice list, or the default model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalsaVel.Vegas.Ai
{
    internal static class ElevenLabsClientDecisionLogic
    {
        /// <summary>
        /// Fallback model id returned by ResolveModelId when there is no catalog, no voice id or no
        /// better match. It is also accepted as a multilingual choice when a language is given.
        /// </summary>
        private const string DefaultModelId = "eleven_multilingual_v2";

        /// <summary>
        /// Checks run in a fixed order and the first failure is returned, so the error names the
        /// earliest missing step: check-in, token, language, voice, then text length. Only the
        /// text-length error also carries the limit.
        /// </summary>
        public static ElevenLabsOptionsValidationResult ValidateOptions(
            TTS.ElevenLabsCatalogResponse catalog,
            string checkedInApiToken,
            TtsSynthesisOptions options)
        {
            if (catalog == null || string.IsNullOrWhiteSpace(checkedInApiToken))
            {
                return new ElevenLabsOptionsValidationResult
                {
                    Error = ElevenLabsOptionsValidationError.CheckInRequired
                };
            }

            if (options == null || string.IsNullOrWhiteSpace(options.ApiToken))
            {
                return new ElevenLabsOptionsValidationResult
                {
                    Error = ElevenLabsOptionsValidationError.EnterToken
                };
            }

            if (string.IsNullOrWhiteSpace(options.ElevenLabsLanguageId))
            {
                return new ElevenLabsOptionsValidationResult
                {
                    Error = ElevenLabsOptionsValidationError.SelectLanguage
                };
            }

            // A voice id equal to "no_voices", in any case, counts as no selection.
            if (string.IsNullOrWhiteSpace(options.ElevenLabsVoiceId) ||
                string.Equals(options.ElevenLabsVoiceId, "no_voices", StringComparison.OrdinalIgnoreCase))
            {
                return new ElevenLabsOptionsValidationResult
                {
                    Error = ElevenLabsOptionsValidationError.SelectVoice
                };
            }

            // A limit of zero, from a blank or unknown model id, turns the length check off. Null
            // text always passes. For example, with a limit of 5000, a 5001-character text fails
            // and a 5000-character text passes.
            var maximumTextLength = GetMaximumTextLength(catalog, options.ElevenLabsModelId);
            if (maximumTextLength > 0 && options.Text != null && options.Text.Length > maximumTextLength)
            {
                return new ElevenLabsOptionsValidationResult
                {
                    Error = ElevenLabsOptionsValidationError.TextTooLong,
                    MaximumTextLength = maximumTextLength
                };
            }

            return new ElevenLabsOptionsValidationResult
            {
                Error = ElevenLabsOptionsValidationError.None
            };
        }

        /// <summary>
        /// Narrows voices in three tiers: voices listing the language, else voices with no language
        /// list or with a multilingual model, else every voice. The result is empty only when the
        /// catalog is null or has no voices.
        /// </summary>
        public static IEnumerable<TTS.ElevenLabsVoice> GetVoicesForLanguage(
            TTS.ElevenLabsCatalogResponse catalog,
            string languageId)
        {
            if (catalog == null)
            {
                return Enumerable.Empty<TTS.ElevenLabsVoice>();
            }

            // Materialized once so both filters and the returned list work from the same snapshot.
            var allVoices = catalog.Voices.ToList();
            if (string.IsNullOrWhiteSpace(languageId))
            {
                return allVoices;
            }

            var verifiedVoices = allVoices.Where(voice =>
                voice.SupportedLanguageIds.Any(id => string.Equals(id, languageId, StringComparison.OrdinalIgnoreCase)))
                .ToList();
            if (verifiedVoices.Count > 0)
            {
                return verifiedVoices;
            }

            var languageIndependentVoices = allVoices.Where(voice =>
                voice.SupportedLanguageIds.Count == 0 ||
                voice.SupportedModelIds.Any(IsMultilingualModel))
                .ToList();
            return languageIndependentVoices.Count > 0 ? languageIndependentVoices : allVoices;
        }

        /// <summary>
        /// Picks, in order, a catalog-known model from the voice's verified languages, then for a
        /// given language a known supported model that is the default or contains "multilingual",
        /// then any known supported model, and finally a catalog-wide fallback.
        /// </summary>
        public static string ResolveModelId(TTS.ElevenLabsCatalogResponse catalog, string voiceId, string languageId)
        {
            if (catalog == null || string.IsNullOrWhiteSpace(voiceId))
            {
                return DefaultModelId;
            }

            var voice = catalog.Voices.FirstOrDefault(item =>
                string.Equals(item.VoiceId, voiceId, StringComparison.OrdinalIgnoreCase));
            // Voices that are not found or have no supported models go straight to the
            // catalog-wide fallback.
            if (voice != null && voice.SupportedModelIds.Count > 0)
            {
                // With a blank language id every verified entry qualifies, so the first entry
                // whose model the catalog knows wins.
                var verifiedModelId = voice.VerifiedLanguages
                    .Where(language => string.IsNullOrWhiteSpace(languageId) ||
                        string.Equals(language.LanguageId, languageId, StringComparison.OrdinalIgnoreCase))
                    .Select(language => language.ModelId)
                    .FirstOrDefault(id => IsKnownModel(catalog, id));
                if (!string.IsNullOrWhiteSpace(verifiedModelId))
                {
                    return verifiedModelId;
                }

                if (!string.IsNullOrWhiteSpace(languageId))
                {
                    var multilingualModelId = voice.SupportedModelIds.FirstOrDefault(id =>
                        IsKnownModel(catalog, id) &&
                        (string.Equals(id, DefaultModelId, StringComparison.OrdinalIgnoreCase) ||
                            id.IndexOf("multilingual", StringComparison.OrdinalIgnoreCase) >= 0));
                    if (!string.IsNullOrWhiteSpace(multilingualModelId))
                    {
                        return multilingualModelId;
                    }
                }

                var supportedModelId = voice.SupportedModelIds.FirstOrDefault(id => IsKnownModel(catalog, id));
                if (!string.IsNullOrWhiteSpace(supportedModelId))
                {
                    return supportedModelId;
                }
            }

            // Prefers the default id if the catalog lists it, else the catalog's first model, else
            // the constant. For example, models A and B without the default yield A, and an empty
            // model list yields the constant.
            return catalog.Models.Select(model => model.ModelId)
                .FirstOrDefault(id => string.Equals(id, DefaultModelId, StringComparison.OrdinalIgnoreCase)) ??
                catalog.Models.Select(model => model.ModelId).FirstOrDefault() ??
                DefaultModelId;
        }

        /// <summary>
        /// An invalid or null catalog deletes the stored token and returns the UI to token entry. A
        /// valid catalog persists the token and returns it with the catalog, so the caller shows
        /// the clear button instead of the input. Either callback may be null and is then skipped.
        /// </summary>
        public static ElevenLabsCheckInApplicationResult ApplyCheckInCatalog(
            TTS.ElevenLabsCatalogResponse catalog,
            string apiToken,
            Action<string> persistToken,
            Action deletePersistedToken)
        {
            if (catalog == null || !catalog.IsValid)
            {
                if (deletePersistedToken != null)
                {
                    deletePersistedToken();
                }

                return new ElevenLabsCheckInApplicationResult
                {
                    IsValid = false,
                    Catalog = null,
                    ApiToken = string.Empty,
                    ShowTokenInput = true,
                    ShowClearTokenButton = false
                };
            }

            if (persistToken != null)
            {
                persistToken(apiToken);
            }

            return new ElevenLabsCheckInApplicationResult
            {
                IsValid = true,
                Catalog = catalog,
                ApiToken = apiToken,
                ShowTokenInput = false,
                ShowClearTokenButton = true
            };
        }

        /// <summary>
        /// Returns 0 when the model id is blank or not in the catalog, which ValidateOptions reads
        /// as no limit.
        /// </summary>
        private static int GetMaximumTextLength(TTS.ElevenLabsCatalogResponse catalog, string modelId)
        {
            if (catalog == null || string.IsNullOrWhiteSpace(modelId))
            {
                return 0;
            }

            var model = catalog.Models.FirstOrDefault(item =>
                string.Equals(item.ModelId, modelId, StringComparison.OrdinalIgnoreCase));
            return model?.MaximumTextLengthPerRequest ?? 0;
        }

        /// <summary>
        /// Case-insensitive match of a non-blank id against the catalog's model list.
        /// </summary>
        private static bool IsKnownModel(TTS.ElevenLabsCatalogResponse catalog, string modelId)
        {
            return catalog != null &&
                !string.IsNullOrWhiteSpace(modelId) &&
                catalog.Models.Any(model => string.Equals(model.ModelId, modelId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Case-insensitive substring test, used by GetVoicesForLanguage for its second tier.
        /// </summary>
        private static bool IsMultilingualModel(string modelId)
        {
            return !string.IsNullOrWhiteSpace(modelId) &&
                modelId.IndexOf("multilingual", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
