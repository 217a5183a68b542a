/*
 * Turns typed text into speech through TtsCmd and offers two engines: offline voices picked by
 * country, and ElevenLabs online voices that need a token check-in first. The constructor builds
 * the selection lists and restores a stored token. It then creates TtsCmd, subscribes to its
 * events and, when a token exists, queues a background check-in. A check-in fetches a catalog,
 * which fills the language combo and then the voice combo. UpdateGenerateButtonState runs after
 * almost every state change and gates the Start button on text length, the busy flags and whether
 * the chosen mode is ready. Generation builds options, validates online requests, awaits
 * SynthesizeAsync with a cancellable token, then shows either the playback and import controls or
 * an error. TtsCmd event handlers post their UI updates through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TTS;

namespace CalsaVel.Vegas.Ai
{
    public partial class TextToSpeechControl : UserControl, IDisposable
    {
        /// <summary>
        /// Stays null when ttsFound is false or creation throws; generation, check-in and playback
        /// check it first, and the Start gate requires it to be non-null.
        /// </summary>
        private TtsCmd _ttsCmd;
        /// <summary>
        /// Created fresh for each generation and disposed and nulled in that run's finally block,
        /// so a null value here means no generation is running and CancelButton_Click does nothing.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Replaced on each check-in with a source that cancels itself after
        /// ElevenLabsCheckInTimeoutSeconds; ClearElevenLabsState and Dispose also cancel it.
        /// </summary>
        private System.Threading.CancellationTokenSource _elevenLabsCheckInCancellationTokenSource;
        /// <summary>
        /// Holds the catalog from the last valid check-in. Null means not checked in, which keeps
        /// the ElevenLabs combos disabled and fails the online Start gate.
        /// </summary>
        private ElevenLabsCatalogResponse _elevenLabsCatalog;
        /// <summary>
        /// True while code refills the ElevenLabs combos, so their SelectionChanged handlers ignore
        /// those programmatic changes instead of refilling voices or re-running the gate part-way
        /// through.
        /// </summary>
        private bool _isUpdatingElevenLabsSelection;
        /// <summary>
        /// True while code copies or clears the two token boxes, so their change handlers skip the
        /// placeholder update; the caller updates the placeholder once at the end.
        /// </summary>
        private bool _isSynchronizingElevenLabsToken;
        /// <summary>
        /// Makes EvaluateGenerateGateForMode refuse online generation while a catalog request is in
        /// flight.
        /// </summary>
        private bool _isCheckingInElevenLabs;
        /// <summary>
        /// Read by the Start gate, by Retry and by UpdateTtsModeUi when it decides whether the
        /// ElevenLabs combos are enabled.
        /// </summary>
        private bool _isGeneratingSpeech;
        /// <summary>
        /// Incremented atomically by each check-in; after its await, a check-in whose number no
        /// longer matches drops its catalog, so only the newest request updates the UI.
        /// </summary>
        private int _checkInGeneration;
        /// <summary>
        /// Timeout in seconds for one catalog request; when it expires, the request ends in
        /// OperationCanceledException and the status label shows ElevenLabsCheckInTimeout.
        /// </summary>
        private const int ElevenLabsCheckInTimeoutSeconds = 20;
        private const int MinInputChars = 1;
        /// <summary>
        /// Both the character counter and the Start gate use this bound, so 5000 characters is
        /// allowed and 5001 disables Start.
        /// </summary>
        private const int MaxInputChars = 5000;
        /// <summary>
        /// Sent as OutputFormat only in online mode; offline options carry an empty string.
        /// </summary>
        private const string ElevenLabsOutputFormat = "wav_24000";
        /// <summary>
        /// Supplied by the constructor; the public constructor passes a WindowsCredentialStore, and
        /// the internal one accepts any store that implements the interface.
        /// </summary>
        private readonly IElevenLabsCredentialStore _credentialStore;
        
        // Voice image cache - stores frozen brushes per voice
        private Dictionary<string, Brush> _voiceImageCache = new Dictionary<string, Brush>();

        /// <summary>
        /// Resource names are read once for the type and shared by all instances;
        /// GetVoiceImageBrush searches this array rather than asking the assembly again for each
        /// voice.
        /// </summary>
        private static readonly string[] _assemblyResourceNames = typeof(TextToSpeechControl).Assembly.GetManifestResourceNames();

        // Runtime-only fallback if system credential storage is unavailable.
        private string _elevenLabsApiToken = string.Empty;

        // Last transport error captured from TTS listener streams; used as fallback when final exception message is generic.
        private volatile string _lastTtsStatusError = string.Empty;

        /// <summary>
        /// Host object used only for logging here and passed to TtsCmd; every log call uses ?. so a
        /// null host only skips the log line.
        /// </summary>
        internal Vegas Vegas { get; private set; }

        /// <summary>
        /// Delegates to the internal constructor with the Windows credential store as the token
        /// storage.
        /// </summary>
        public TextToSpeechControl(Vegas vegas, bool ttsFound, int port)
            : this(vegas, ttsFound, port, new WindowsCredentialStore())
        {
        }

        /// <summary>
        /// Order matters here. Named elements exist only after InitializeComponent, and the token
        /// must be loaded before UpdateTtsModeUi, which resets the ElevenLabs status labels only
        /// when no token is held.
        /// </summary>
        internal TextToSpeechControl(Vegas vegas, bool ttsFound, int port, IElevenLabsCredentialStore credentialStore)
        {
            Vegas = vegas;
            _credentialStore = credentialStore;
            InitializeComponent();

            // Attempt to restore the token before the onboarding check starts and before
            // the voice catalog is loaded, so both happen from a single place.
            TryLoadPersistedToken();

            // The country list must exist before the voice list, because the voice list is built
            // for whichever country item is selected.
            InitializeCountrySelection();
            // Used only when no country item is selected; otherwise the Tag code of the selected
            // item replaces it.
            var selectedCountryCode = Localizer.Localize("Country_UnitedStates");
            if (CountrySelectionComboBox?.SelectedItem is ComboBoxItem selectedCountryItem)
            {
                // Tag carries the two-letter code set in InitializeCountrySelection, and the code
                // "US" is used when the Tag is null.
                selectedCountryCode = selectedCountryItem.Tag?.ToString() ?? "US";
            }
            InitializeVoiceSelectionForCountry(selectedCountryCode);
            // Puts disabled placeholder items into the ElevenLabs combos so they show a check-in
            // hint before any catalog exists.
            InitializeElevenLabsSelectionPlaceholders();
            InitializeLocalization();
            // Runs before _ttsCmd is created, so the gate keeps Start disabled at this point; the
            // call inside the ttsFound branch re-evaluates it once TtsCmd exists.
            UpdateTtsModeUi();

            try
            {
                if (ttsFound)
                {
                    // Creates the speech engine client for the given port; if this throws, _ttsCmd
                    // stays null and the catch below only logs.
                    _ttsCmd = new TtsCmd(Vegas, port);
                    // These three subscriptions are removed in Dispose before TtsCmd is disposed.
                    _ttsCmd.PlaybackProgress += OnPlaybackProgress;
                    _ttsCmd.PlaybackCompleted += OnPlaybackCompleted;
                    _ttsCmd.StatusChanged += OnTtsStatusChanged;
                    UpdateGenerateButtonState();

                    // Re-validate the restored token against ElevenLabs in the background so the
                    // async gRPC call runs on the UI dispatcher instead of blocking the constructor.
                    if (!string.IsNullOrWhiteSpace(_elevenLabsApiToken))
                    {
                        // BeginInvoke defers the check-in until after construction. The async
                        // lambda runs as async void, so the try/catch inside it is the only place
                        // its exceptions are handled.
                        Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            try { await CheckInElevenLabsAsync(); }
                            catch (Exception ex) { Vegas?.LogEvent($"TTS: Background ElevenLabs re-validation failed: {ex.Message}"); }
                        }));
                    }
                }
                else
                {
                    // Without the engine, the control shows a note instead of failing; the buttons
                    // that need _ttsCmd stay disabled or do nothing.
                    ShowError(Localizer.Localize("Message.Note.Title"), Localizer.Localize("ErrT2SUnavailable"));
                }
            }
            catch (Exception ex)
            {
                Vegas?.LogEvent($"TTS: Failed to initialize TtsCmd: {ex.Message}");
            }
        }

        /// <summary>
        /// Copies a non-blank stored token into _elevenLabsApiToken; a blank value leaves the
        /// runtime token empty, and read errors are logged rather than thrown so construction
        /// continues.
        /// </summary>
        private void TryLoadPersistedToken()
        {
            try
            {
                var persisted = _credentialStore.Load();
                if (!string.IsNullOrWhiteSpace(persisted))
                    _elevenLabsApiToken = persisted;
            }
            catch (Exception ex)
            {
                Vegas?.LogEvent($"TTS: Could not load persisted ElevenLabs token: {ex.Message}");
            }
        }

        /// <summary>
        /// Called from check-in through ApplyCheckInCatalog; a storage failure is logged and the
        /// check-in still completes with the token held only in memory.
        /// </summary>
        private void TryPersistToken(string token)
        {
            try { _credentialStore.Save(token); }
            catch (Exception ex)
            {
                Vegas?.LogEvent($"TTS: Could not persist ElevenLabs token: {ex.Message}");
            }
        }

        /// <summary>
        /// Used by check-in and ClearElevenLabsState; errors are logged so clearing the in-memory
        /// state still goes ahead.
        /// </summary>
        private void TryDeletePersistedToken()
        {
            try { _credentialStore.Delete(); }
            catch (Exception ex)
            {
                Vegas?.LogEvent($"TTS: Could not delete persisted ElevenLabs token: {ex.Message}");
            }
        }

        /// <summary>
        /// Rebuilds the country combo from a fixed table. Each item shows localized text and
        /// carries the country code in Tag, and the first item is selected.
        /// </summary>
        private void InitializeCountrySelection()
        {
            if (CountrySelectionComboBox == null) return;
            
            CountrySelectionComboBox.Items.Clear();
            var countries = new[] {
                new { Name = "United States", Code = "US", LocKey = "Country_UnitedStates" },
                new { Name = "United Kingdom", Code = "UK", LocKey = "Country_UnitedKingdom" },
                new { Name = "Japan", Code = "JP", LocKey = "Country_Japan" },
                new { Name = "China", Code = "CN", LocKey = "Country_China" },
                new { Name = "Spain", Code = "ES", LocKey = "Country_Spain" },
                new { Name = "France", Code = "FR", LocKey = "Country_France" },
                new { Name = "Hindi", Code = "HI", LocKey = "Country_Hindi" },
                new { Name = "Italy", Code = "IT", LocKey = "Country_Italy" },
                new { Name = "Brazil", Code = "BR", LocKey = "Country_Brazil" }
            };
            
            foreach (var country in countries)
            {
                var categoryLabel = Localizer.Localize(country.LocKey);
                var item = new ComboBoxItem
                {
                    Content = categoryLabel,
                    Tag = country.Code
                };
                // The shared item style is optional; when the resource is missing, the item keeps
                // the default ComboBoxItem look.
                if (TryFindResource("ComboBoxItemStyle") is Style style)
                {
                    item.Style = style;
                }
                CountrySelectionComboBox.Items.Add(item);
            }
            
            if (CountrySelectionComboBox.Items.Count > 0)
            {
                CountrySelectionComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Fills the offline voice combo from TtsCmd.GetVoicesForCountry. Each item's Tag is the
        /// voice id that GetSelectedVoiceId returns. A null or empty list produces one disabled
        /// item tagged "no_voices".
        /// </summary>
        private void InitializeVoiceSelectionForCountry(string countryCode)
        {
            if (VoiceSelectionComboBox == null) return;
            
            VoiceSelectionComboBox.Items.Clear();
            
            var voices = TtsCmd.GetVoicesForCountry(countryCode);
            if (voices != null && voices.Count > 0)
            {
                foreach (var voice in voices)
                {
                    // The foreground is either an image brush from an embedded picture or the
                    // fallback brush, and it is cached per voice id.
                    var brush = GetVoiceImageBrush(voice.Id);
                    var item = new ComboBoxItem
                    {
                        Content = $"{voice.Name} ({voice.Gender})",
                        Tag = voice.Id,
                        Foreground = brush
                    };
                    if (TryFindResource("VoiceComboBoxItemStyle") is Style voiceStyle)
                    {
                        item.Style = voiceStyle;
                    }
                    VoiceSelectionComboBox.Items.Add(item);
                }
                // Selecting the first voice means a valid offline voice id is ready without user
                // action.
                VoiceSelectionComboBox.SelectedIndex = 0; // Select first available voice
            }
            else
            {
                // No voices available for this country (models not downloaded)
                var noVoicesItem = new ComboBoxItem
                {
                    Content = Localizer.Localize("NoVoicesAvailable"),
                    Tag = "no_voices",
                    IsEnabled = false,
                    Foreground = new SolidColorBrush(Color.FromArgb(0x33, 0xFF, 0xA5, 0x00)) // Dim orange
                };
// Same optional style as the real voice items, so the placeholder matches their layout.
if (TryFindResource("VoiceComboBoxItemStyle") is Style vStyle)
                    {
                        noVoicesItem.Style = vStyle;
                    }
                    VoiceSelectionComboBox.Items.Add(noVoicesItem);
                    VoiceSelectionComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Applies localized text to the labels and buttons; InputTextBox.Tag receives the hint
        /// text. Any exception is logged so a missing element or key does not stop construction.
        /// </summary>
        private void InitializeLocalization()
        {
            try
            {
                InputTextBox.Tag = Localizer.Localize("EnterText");
                CharactersLabel.Content = Localizer.Localize("Characters");
                voiceLabel.Content = Localizer.Localize("Voice");
                ttsModeLabel.Content = Localizer.Localize("TtsMode");
                ElevenLabsDescriptionText.Text = Localizer.Localize("ElevenLabsDescription");
                ElevenLabsApiTokenPlaceholderLabel.Content = Localizer.Localize("ElevenLabsTokenPlaceholder");
                AdvancedSettingsExpander.Header = Localizer.Localize("AdvancedSettings");
                speedLabel.Content = Localizer.Localize("Pace");
                pitchLabel.Content = Localizer.Localize("Pitch");
                energyLabel.Content = Localizer.Localize("Energy");
                
                StartButton.Content = Localizer.Localize("GenerateSpeech");
                CancelButton.Content = Localizer.Localize("CancelGeneration");
                PlayButton.ToolTip = Localizer.Localize("TipPlayPreview");
                ImportButton.Content = Localizer.Localize("AddToProjectMedia");
                AddButton.Content = Localizer.Localize("AddToTimeline");
                AddButton.ToolTip = Localizer.Localize("TipInsert");
                ErrorDismissButton.Content = Localizer.Localize("Dismiss");
                ErrorRetryButton.Content = Localizer.Localize("Retry");
            }
            catch (Exception ex)
            {
                Vegas?.LogEvent($"TTS: Failed to initialize localization: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns the brush for a voice id. It tries the cache first, then an embedded .jpg, .jpeg
        /// or .png resource, and falls back to a solid brush when nothing loads. An empty id
        /// returns a new brush without touching the cache.
        /// </summary>
        private Brush GetVoiceImageBrush(string voiceId)
        {
            if (string.IsNullOrEmpty(voiceId))
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#88FF00FF"));

            // The lock is held only for dictionary access; image decoding happens outside it, so
            // two callers may load the same id at the same time.
            lock (_voiceImageCache)
            {
                if (_voiceImageCache.TryGetValue(voiceId, out Brush cached))
                    return cached;
            }

            // Find the manifest resource whose name ends with the voice ID and an image extension.
            var asm = typeof(TextToSpeechControl).Assembly;
            string resolvedResource = null;
            try
            {
                // Matches by suffix, case-insensitively. For example, id am_adam matches any
                // resource whose name ends with ".VoiceImages.am_adam.png", and the first match in
                // manifest order wins.
                resolvedResource = _assemblyResourceNames.FirstOrDefault(
                    n => n.EndsWith($".VoiceImages.{voiceId}.jpg", StringComparison.OrdinalIgnoreCase) ||
                         n.EndsWith($".VoiceImages.{voiceId}.jpeg", StringComparison.OrdinalIgnoreCase) ||
                         n.EndsWith($".VoiceImages.{voiceId}.png", StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception)
            {
                // Ignore and fall through to the generated brush fallback
            }

            Brush result;
            if (resolvedResource != null)
            {
                try
                {
                    using (var stream = asm.GetManifestResourceStream(resolvedResource))
                    {
                        if (stream != null)
                        {
                            var image = new BitmapImage();
                            image.BeginInit();
                            image.StreamSource = stream;
                            // OnLoad decodes the whole image during EndInit, so the bitmap stays
                            // valid after the using block disposes the resource stream.
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.EndInit();
                            // A frozen bitmap is immutable and can be shared by many combo items
                            // and across threads.
                            image.Freeze();

                            var imageBrush = new ImageBrush(image)
                            {
                                Stretch = Stretch.UniformToFill,
                                Opacity = 1.0
                            };
                            // Freezing the brush as well lets one cached instance serve every item
                            // that uses this voice.
                            if (imageBrush.CanFreeze) imageBrush.Freeze();
                            result = imageBrush;
                        }
                        else
                        {
                            // A missing stream for a listed resource name is handled like a
                            // missing image.
                            result = CreateFallbackBrush();
                        }
                    }
                }
                catch (Exception)
                {
                    // Fallback to generated brush when image load fails
                    result = CreateFallbackBrush();
                }
            }
            else
            {
                // Reached when no resource name matched the voice id.
                result = CreateFallbackBrush();
            }

            lock (_voiceImageCache)
            {
                // If another call cached this id meanwhile, the first stored brush is kept, but
                // this call still returns its own result.
                if (!_voiceImageCache.ContainsKey(voiceId))
                    _voiceImageCache[voiceId] = result;
            }
            return result;
        }

        /// <summary>
        /// Each call makes a new frozen brush; caching is done by the caller.
        /// </summary>
        private Brush CreateFallbackBrush()
        {
            // Create a solid color brush as fallback (purple/violet highlight)
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#88FF00FF"));
            if (brush.CanFreeze) brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Async void click handler that runs one synthesis. It returns early without setting any
        /// state when TtsCmd is missing or the text is empty; after that point the finally block
        /// always resets the busy flag, the cancel button, the gate and the cancellation source.
        /// </summary>
        private async void GenerateSpeechButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ttsCmd == null)
            {
                ShowError(Localizer.Localize("Message.Note.Title"), Localizer.Localize("ErrT2SUnavailable"));
                return;
            }

            // Clears an error left from the last attempt before the new one starts.
            HideError();

            var inputText = InputTextBox.Text;
            // Only an empty string stops here; text made of whitespace goes on to synthesis.
            if (string.IsNullOrEmpty(inputText))
            {
                return;
            }

            // The busy flag makes the gate disable Start, so a second click cannot begin a
            // parallel run.
            _isGeneratingSpeech = true;
            if (CancelButton != null)
            {
                CancelButton.IsEnabled = true;
            }
            UpdateGenerateButtonState();

            // Unchecking a checked toggle raises PlayButton_Unchecked, which stops any preview of
            // the previous audio before new audio is made.
            if (PlayButton != null) 
            { 
                PlayButton.IsEnabled = false; 
                PlayButton.IsChecked = false; 
            }

            // CancelButton_Click cancels this source; the token is passed to SynthesizeAsync.
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();

            try
            {
                // Clear any stale error from a previous attempt before starting a new one.
                _lastTtsStatusError = string.Empty;

                // Reads the voice and the slider values once, at click time; later UI changes do
                // not affect this run.
                var voiceId = GetSelectedVoiceId();
                var speed = SpeedSlider.Value;
                var pitch = PitchSlider.Value;
                var energy = EnergySlider.Value;

                var options = BuildSynthesisOptions(inputText, voiceId, speed, pitch, energy);

                // Only online requests are validated here; offline requests go straight to
                // synthesis.
                if (options.TtsMode == global::TTS.TtsEngineType.ElevenLabsOnline)
                {
                    var validationError = ValidateElevenLabsOptions(options);
                    if (!string.IsNullOrEmpty(validationError))
                    {
                        ShowError(Localizer.Localize("Message.Note.Title"), validationError);
                        // Returning from inside try still runs the finally block, so the busy
                        // state and the cancellation source are cleaned up.
                        return;
                    }
                }

                // Shows an initial stage text with zero progress; OnTtsStatusChanged overwrites it
                // as status events arrive.
                if (TtsStatusPanel != null)
                {
                    TtsStatusPanel.Visibility = Visibility.Visible;
                    TtsStatusLabel.Content = options.TtsMode == global::TTS.TtsEngineType.ElevenLabsOnline
                        ? Localizer.Localize("SendingToElevenLabs")
                        : Localizer.Localize("GeneratingSpeechOffline");
                    TtsStatusProgressBar.Value = 0;
                }

                // The await resumes on the UI context, so the result handling below can touch
                // controls directly.
                await _ttsCmd.SynthesizeAsync(
                    options,
                    _cancellationTokenSource.Token);

                // A run that finishes without throwing but produces no audio is reported as
                // NoAudioData rather than as success.
                if (_ttsCmd.HasAudioData)
                {
                    // For example, an AudioDurationSeconds of 75.4 is shown as 01:15 by
                    // FormatTime.
                    DurationLabel.Content = FormatTime(_ttsCmd.AudioDurationSeconds);
                    TimeLabel.Content = FormatTime(0);
                    PositionSlider.Value = 0;
                    if (PlayButton != null) PlayButton.IsEnabled = true;

                    ResultPanel.Visibility = Visibility.Visible;
                    ResultButtonsPanel.Visibility = Visibility.Visible;
                    TtsStatusLabel.Content = Localizer.Localize("GenerationCompleted");
                    TtsStatusProgressBar.Value = 100;
                }
                else
                {
                    ShowError(Localizer.Localize("Message.Note.Title"), Localizer.Localize("NoAudioData"));
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is not shown as an error; the status panel shows Cancelled instead.
                HandleSynthesisCancelled();
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Cancelled)
            {
                // gRPC clients often surface cancellation as RpcException(StatusCode.Cancelled)
                // instead of System.OperationCanceledException.
                HandleSynthesisCancelled();
            }
            catch (Exception ex)
            {
                // The raw exception message always goes to the log, whatever text the user sees.
                Vegas?.LogEvent($"Text to Speech Error: {ex.Message}");
                // Prefers the status-stream error, then the exception text, then a generic
                // message. For example, with no stream error and a whitespace-only exception
                // message, TtsGenerationFailed is shown.
                var friendlyMessage = FirstNonEmpty(_lastTtsStatusError, ex.Message, Localizer.Localize("TtsGenerationFailed"));
                ShowError(Localizer.Localize("Message.Note.Title"), friendlyMessage);
            }
            finally
            {
                // Runs on success, on error and on cancellation alike, returning the controls to
                // idle.
                _isGeneratingSpeech = false;
                if (CancelButton != null)
                {
                    CancelButton.IsEnabled = false;
                }
                UpdateGenerateButtonState();
                
                // Nulling the field after disposal makes a later Cancel click a no-op instead of
                // touching a disposed source.
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }
            }
        }

        /// <summary>
        /// Handles both cancellation forms alike: it logs the event, hides any error raised during
        /// cancellation and shows Cancelled with progress reset to 0.
        /// </summary>
        private void HandleSynthesisCancelled()
        {
            Vegas?.LogEvent("Text to Speech: Operation cancelled by user");
            HideError();

            if (TtsStatusPanel != null)
            {
                TtsStatusPanel.Visibility = Visibility.Visible;
                TtsStatusLabel.Content = Localizer.Localize("Cancelled");
                TtsStatusProgressBar.Value = 0;
            }
        }

        /// <summary>
        /// In online mode, returns the ElevenLabs voice combo value, which may be empty. In offline
        /// mode, returns the selected item's Tag, and "am_adam" when nothing is selected or the
        /// item has no content.
        /// </summary>
        private string GetSelectedVoiceId()
        {
            if (GetSelectedTtsMode() == global::TTS.TtsEngineType.ElevenLabsOnline)
            {
                return GetComboValue(ElevenLabsVoiceComboBox);
            }

            if (VoiceSelectionComboBox == null || VoiceSelectionComboBox.SelectedItem == null)
            {
                return "am_adam"; // Default fallback
            }
            var selectedItem = VoiceSelectionComboBox.SelectedItem as ComboBoxItem;
            if (selectedItem != null && selectedItem.Content != null)
            {
                return selectedItem.Tag.ToString();
            }
            return "am_adam";
        }

        /// <summary>
        /// Only a Tag equal to "ElevenLabsOnline", ignoring case, selects the online engine; any
        /// other tag, or no selection, means Offline.
        /// </summary>
        private global::TTS.TtsEngineType GetSelectedTtsMode()
        {
            var selectedItem = TtsModeComboBox?.SelectedItem as ComboBoxItem;
            var tag = selectedItem?.Tag?.ToString();
            return string.Equals(tag, "ElevenLabsOnline", StringComparison.OrdinalIgnoreCase)
                ? global::TTS.TtsEngineType.ElevenLabsOnline
                : global::TTS.TtsEngineType.Offline;
        }

        /// <summary>
        /// Builds one request. The ElevenLabs fields and the output format are filled only in
        /// online mode and are empty otherwise. UseStatusStream is on only for online requests,
        /// which drive OnTtsStatusChanged. The model id is resolved from the catalog for the chosen
        /// voice and language.
        /// </summary>
        private TtsSynthesisOptions BuildSynthesisOptions(string inputText, string voiceId, double speed, double pitch, double energy)
        {
            var ttsMode = GetSelectedTtsMode();
            return new TtsSynthesisOptions
            {
                Text = inputText,
                VoiceId = voiceId,
                Speed = speed,
                Pitch = pitch,
                Energy = energy,
                TtsMode = ttsMode,
                UseStatusStream = ttsMode == global::TTS.TtsEngineType.ElevenLabsOnline,
                ElevenLabsVoiceId = ttsMode == global::TTS.TtsEngineType.ElevenLabsOnline ? voiceId : string.Empty,
                ElevenLabsLanguageId = ttsMode == global::TTS.TtsEngineType.ElevenLabsOnline ? GetComboValue(ElevenLabsLanguageComboBox) : string.Empty,
                ElevenLabsModelId = ttsMode == global::TTS.TtsEngineType.ElevenLabsOnline
                    ? ResolveElevenLabsModelId(voiceId, GetComboValue(ElevenLabsLanguageComboBox))
                    : string.Empty,
                ApiToken = string.IsNullOrWhiteSpace(_elevenLabsApiToken) ? GetElevenLabsTokenInput() : _elevenLabsApiToken,
                OutputFormat = ttsMode == global::TTS.TtsEngineType.ElevenLabsOnline ? ElevenLabsOutputFormat : string.Empty
            };
        }

        /// <summary>
        /// Maps the decision-logic result to a localized message; an empty string means the options
        /// are valid. For TextTooLong, the limit reported by the validator is placed into the
        /// message.
        /// </summary>
        private string ValidateElevenLabsOptions(TtsSynthesisOptions options)
        {
            var validation = ElevenLabsClientDecisionLogic.ValidateOptions(
                _elevenLabsCatalog,
                _elevenLabsApiToken,
                options);

            switch (validation.Error)
            {
                case ElevenLabsOptionsValidationError.CheckInRequired:
                    return Localizer.Localize("ElevenLabsCheckInRequired");
                case ElevenLabsOptionsValidationError.EnterToken:
                    return Localizer.Localize("ElevenLabsEnterToken");
                case ElevenLabsOptionsValidationError.SelectLanguage:
                    return Localizer.Localize("ElevenLabsSelectLanguage");
                case ElevenLabsOptionsValidationError.SelectVoice:
                    return Localizer.Localize("ElevenLabsSelectVoice");
                case ElevenLabsOptionsValidationError.TextTooLong:
                    return string.Format(Localizer.Localize("ElevenLabsTextTooLong"), validation.MaximumTextLength);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Prefers the item Tag, then Content, then the combo's editable Text when the selection is
        /// not a ComboBoxItem. Placeholder items carry an empty-string Tag, which is not null, so
        /// they yield "" rather than their visible text.
        /// </summary>
        private string GetComboValue(ComboBox comboBox)
        {
            if (comboBox == null)
            {
                return string.Empty;
            }

            if (comboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                return selectedItem.Tag?.ToString() ?? selectedItem.Content?.ToString() ?? string.Empty;
            }

            return comboBox.Text ?? string.Empty;
        }

        /// <summary>
        /// Start is enabled only when the text length lies in [1, 5000], no generation is running,
        /// TtsCmd exists and the mode-specific gate passes. For example, 0 or 5001 characters
        /// disables it.
        /// </summary>
        private void UpdateGenerateButtonState()
        {
            if (StartButton == null || InputTextBox == null)
            {
                return;
            }

            var textLength = InputTextBox.Text?.Length ?? 0;
            var lengthInRange = textLength >= MinInputChars && textLength <= MaxInputChars;
            var canGenerateBase = lengthInRange && !_isGeneratingSpeech && _ttsCmd != null;
            var canGenerate = canGenerateBase && EvaluateGenerateGateForMode();

            StartButton.IsEnabled = canGenerate;
        }

        /// <summary>
        /// Online mode needs no check-in in progress, a catalog, a held token and usable language
        /// and voice selections; offline mode adds no condition.
        /// </summary>
        private bool EvaluateGenerateGateForMode()
        {
            if (GetSelectedTtsMode() == global::TTS.TtsEngineType.ElevenLabsOnline)
            {
                return !_isCheckingInElevenLabs
                    && _elevenLabsCatalog != null
                    && !string.IsNullOrWhiteSpace(_elevenLabsApiToken)
                    && HasUsableSelectedComboValue(ElevenLabsLanguageComboBox)
                    && HasUsableSelectedComboValue(ElevenLabsVoiceComboBox);
            }
            return true;
        }

        /// <summary>
        /// Treats "", whitespace and the "no_voices" tag as unusable, which rejects every
        /// placeholder item created in this control.
        /// </summary>
        private bool HasUsableSelectedComboValue(ComboBox comboBox)
        {
            var value = GetComboValue(comboBox);
            return !string.IsNullOrWhiteSpace(value)
                && !string.Equals(value, "no_voices", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads whichever box the reveal toggle makes visible, trimmed, so leading or trailing
        /// spaces from a paste are dropped.
        /// </summary>
        private string GetElevenLabsTokenInput()
        {
            if (ElevenLabsRevealTokenButton?.IsChecked == true)
                return ElevenLabsApiTokenRevealBox?.Text?.Trim() ?? string.Empty;
            return ElevenLabsApiTokenPasswordBox?.Password?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// The input grid is hidden after a valid check-in, when ApplyCheckInCatalog asks for that,
        /// and shown again by ClearElevenLabsState.
        /// </summary>
        private void SetElevenLabsTokenInputVisible(bool visible)
        {
            if (ElevenLabsTokenInputGrid != null)
                ElevenLabsTokenInputGrid.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Empties both token boxes and returns to the masked password box. Unchecking the toggle
        /// runs the Unchecked handler, which copies the already-emptied reveal text into the
        /// password box.
        /// </summary>
        private void ClearElevenLabsTokenInput()
        {
            _isSynchronizingElevenLabsToken = true;
            try
            {
                if (ElevenLabsApiTokenPasswordBox != null) ElevenLabsApiTokenPasswordBox.Password = string.Empty;
                if (ElevenLabsApiTokenRevealBox != null) ElevenLabsApiTokenRevealBox.Text = string.Empty;
                if (ElevenLabsRevealTokenButton != null)
                {
                    ElevenLabsRevealTokenButton.IsChecked = false;
                    ElevenLabsRevealTokenButton.Content = Localizer.Localize("ElevenLabsTokenShow");
                }
                if (ElevenLabsApiTokenPasswordBox != null) ElevenLabsApiTokenPasswordBox.Visibility = Visibility.Visible;
                if (ElevenLabsApiTokenRevealBox != null) ElevenLabsApiTokenRevealBox.Visibility = Visibility.Collapsed;
            }
            finally
            {
                _isSynchronizingElevenLabsToken = false;
            }
            // Updated once after all the field changes, since the change handlers skipped it while
            // the flag was set.
            UpdateElevenLabsTokenPlaceholder();
        }

        private void UpdateElevenLabsTokenPlaceholder()
        {
            if (ElevenLabsApiTokenPlaceholderLabel != null)
                ElevenLabsApiTokenPlaceholderLabel.Visibility = string.IsNullOrEmpty(GetElevenLabsTokenInput())
                    ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps the placeholder label in step with user typing, but not with programmatic copies.
        /// </summary>
        private void ElevenLabsApiTokenPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_isSynchronizingElevenLabsToken) return;
            UpdateElevenLabsTokenPlaceholder();
        }

        private void ElevenLabsApiTokenRevealBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isSynchronizingElevenLabsToken) return;
            UpdateElevenLabsTokenPlaceholder();
        }

        /// <summary>
        /// Copies the masked value into the plain text box and swaps which box is visible, so
        /// GetElevenLabsTokenInput reads the box that now holds the token.
        /// </summary>
        private void ElevenLabsRevealTokenButton_Checked(object sender, RoutedEventArgs e)
        {
            _isSynchronizingElevenLabsToken = true;
            try
            {
                ElevenLabsApiTokenRevealBox.Text = ElevenLabsApiTokenPasswordBox.Password;
                ElevenLabsApiTokenPasswordBox.Visibility = Visibility.Collapsed;
                ElevenLabsApiTokenRevealBox.Visibility = Visibility.Visible;
                ElevenLabsRevealTokenButton.Content = Localizer.Localize("ElevenLabsTokenHide");
            }
            finally
            {
                _isSynchronizingElevenLabsToken = false;
            }
            UpdateElevenLabsTokenPlaceholder();
        }

        /// <summary>
        /// The reverse of the Checked handler: the plain text becomes the password and the masked
        /// box is shown again.
        /// </summary>
        private void ElevenLabsRevealTokenButton_Unchecked(object sender, RoutedEventArgs e)
        {
            _isSynchronizingElevenLabsToken = true;
            try
            {
                ElevenLabsApiTokenPasswordBox.Password = ElevenLabsApiTokenRevealBox.Text;
                ElevenLabsApiTokenRevealBox.Visibility = Visibility.Collapsed;
                ElevenLabsApiTokenPasswordBox.Visibility = Visibility.Visible;
                ElevenLabsRevealTokenButton.Content = Localizer.Localize("ElevenLabsTokenShow");
            }
            finally
            {
                _isSynchronizingElevenLabsToken = false;
            }
            UpdateElevenLabsTokenPlaceholder();
        }

        /// <summary>
        /// Ignores changes raised before the control is initialized, since UpdateTtsModeUi touches
        /// many named elements.
        /// </summary>
        private void TtsModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsInitialized) return;
            HideError();
            UpdateTtsModeUi();
        }

        /// <summary>
        /// Switches which controls are visible: country, voice and advanced sliders for offline;
        /// the settings panel and ElevenLabs combos for online. The ElevenLabs combos are enabled
        /// only with a catalog and no generation running. It ends by re-evaluating the Start gate.
        /// </summary>
        private void UpdateTtsModeUi()
        {
            var isElevenLabs = GetSelectedTtsMode() == global::TTS.TtsEngineType.ElevenLabsOnline;
            if (ElevenLabsSettingsPanel != null)
            {
                ElevenLabsSettingsPanel.Visibility = isElevenLabs ? Visibility.Visible : Visibility.Collapsed;
            }

            if (AdvancedSettingsExpander != null)
            {
                AdvancedSettingsExpander.Visibility = isElevenLabs ? Visibility.Collapsed : Visibility.Visible;
            }

            if (CountrySelectionComboBox != null)
            {
                CountrySelectionComboBox.Visibility = isElevenLabs ? Visibility.Collapsed : Visibility.Visible;
            }

            if (VoiceSelectionComboBox != null)
            {
                VoiceSelectionComboBox.Visibility = isElevenLabs ? Visibility.Collapsed : Visibility.Visible;
            }

            if (ElevenLabsLanguageComboBox != null)
            {
                ElevenLabsLanguageComboBox.Visibility = isElevenLabs ? Visibility.Visible : Visibility.Collapsed;
                ElevenLabsLanguageComboBox.IsEnabled = isElevenLabs && _elevenLabsCatalog != null && !_isGeneratingSpeech;
            }

            if (ElevenLabsVoiceComboBox != null)
            {
                ElevenLabsVoiceComboBox.Visibility = isElevenLabs ? Visibility.Visible : Visibility.Collapsed;
                ElevenLabsVoiceComboBox.IsEnabled = isElevenLabs && _elevenLabsCatalog != null && !_isGeneratingSpeech;
            }

            // The status panel is hidden only for offline mode; in online mode it keeps whatever
            // the last run showed.
            if (TtsStatusPanel != null && !isElevenLabs)
            {
                TtsStatusPanel.Visibility = Visibility.Collapsed;
            }

            if (isElevenLabs)
            {
                // Only reset displayed state when nothing has been checked in yet.
                // If a token is already on file, preserve the last-known account info.
                if (ElevenLabsStatusLabel != null && string.IsNullOrWhiteSpace(_elevenLabsApiToken))
                {
                    ElevenLabsStatusLabel.Content = Localizer.Localize("ElevenLabsNotConnected");
                    ElevenLabsCreditsLabel.Content = Localizer.Localize("CreditsNone");
                }
            }

            UpdateGenerateButtonState();
        }

        /// <summary>
        /// Async void handler; CheckInElevenLabsAsync catches its own exceptions, so none reach the
        /// dispatcher from here.
        /// </summary>
        private async void ElevenLabsCheckInButton_Click(object sender, RoutedEventArgs e)
        {
            await CheckInElevenLabsAsync();
        }

        private void ElevenLabsClearTokenButton_Click(object sender, RoutedEventArgs e)
        {
            ClearElevenLabsState();
        }

        /// <summary>
        /// Sends a token to get the ElevenLabs catalog and account info. A valid result replaces
        /// the held token and catalog and fills the language and voice combos. Failures show in the
        /// status label or the error panel. Every exit runs the finally block, which clears the
        /// busy flag and refreshes the mode UI.
        /// </summary>
        private async System.Threading.Tasks.Task CheckInElevenLabsAsync()
        {
            if (_ttsCmd == null)
            {
                ShowError(Localizer.Localize("Message.Note.Title"), Localizer.Localize("ErrT2SUnavailable"));
                return;
            }

            // The typed token comes first, so a user can replace a held token by typing a new one.
            var apiToken = GetElevenLabsTokenInput();
            // Fall back to the already-validated stored token so a page-restore check-in
            // uses the persisted token even when the token input is hidden/empty.
            if (string.IsNullOrWhiteSpace(apiToken) && !string.IsNullOrWhiteSpace(_elevenLabsApiToken))
                apiToken = _elevenLabsApiToken;

            // Without any token no request is sent; only the status label asks for one.
            if (string.IsNullOrWhiteSpace(apiToken))
            {
                ElevenLabsStatusLabel.Content = Localizer.Localize("ElevenLabsEnterToken");
                return;
            }

            HideError();
            // Disables Start for the whole request, because the catalog and token may change when
            // it returns.
            _isCheckingInElevenLabs = true;
            UpdateGenerateButtonState();
            ElevenLabsCheckInButton.IsEnabled = false;
            ElevenLabsStatusLabel.Content = Localizer.Localize("ElevenLabsCheckingToken");
            ElevenLabsCreditsLabel.Content = Localizer.Localize("CreditsNone");

            try
            {
                // Cancels any earlier request still waiting; the generation check below also drops
                // its result if that request finishes anyway.
                _elevenLabsCheckInCancellationTokenSource?.Cancel();
                _elevenLabsCheckInCancellationTokenSource?.Dispose();
                _elevenLabsCheckInCancellationTokenSource = new System.Threading.CancellationTokenSource(
                    TimeSpan.FromSeconds(ElevenLabsCheckInTimeoutSeconds));
                var myGeneration = System.Threading.Interlocked.Increment(ref _checkInGeneration);
                var catalog = await _ttsCmd.GetElevenLabsCatalogAsync(apiToken, _elevenLabsCheckInCancellationTokenSource.Token);

                // A newer check-in started while this one was awaiting; abandon this result.
                if (myGeneration != _checkInGeneration)
                    return;

                // The decision logic chooses the resulting token, catalog and button visibility,
                // and whether to persist or delete the stored token; the callbacks go through the
                // Try wrappers so storage errors are only logged.
                var appResult = ElevenLabsClientDecisionLogic.ApplyCheckInCatalog(
                    catalog,
                    apiToken,
                    tokenToStore => TryPersistToken(tokenToStore),
                    () => TryDeletePersistedToken());

                _elevenLabsCatalog = appResult.Catalog;
                _elevenLabsApiToken = appResult.ApiToken;
                SetElevenLabsTokenInputVisible(appResult.ShowTokenInput);
                ElevenLabsClearTokenButton.Visibility = appResult.ShowClearTokenButton ? Visibility.Visible : Visibility.Collapsed;

                if (!appResult.IsValid)
                {
                    // A server-supplied failure reason is shown as is; the generic invalid-token
                    // text is used only when it is blank.
                    var reason = catalog?.FailureReason;
                    ElevenLabsStatusLabel.Content = string.IsNullOrWhiteSpace(reason)
                        ? Localizer.Localize("ElevenLabsInvalidToken")
                        : reason;
                    return;
                }

                // After success the typed text is cleared, and the working token now lives only in
                // _elevenLabsApiToken.
                ClearElevenLabsTokenInput();
                ElevenLabsStatusLabel.Content = BuildElevenLabsStatusText(catalog);
                ElevenLabsCreditsLabel.Content = BuildElevenLabsCreditsText(catalog);
                HideError();
                // Filling languages also fills voices for the first language and re-runs the gate.
                PopulateElevenLabsLanguages(catalog);
                return;
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                ShowError(Localizer.Localize("Message.Note.Title"), Localizer.Localize("ElevenLabsServiceUnavailable"));
            }
            catch (OperationCanceledException)
            {
                ElevenLabsStatusLabel.Content = Localizer.Localize("ElevenLabsCheckInTimeout");
            }
            catch (Grpc.Core.RpcException ex) when (
                ex.StatusCode == Grpc.Core.StatusCode.DeadlineExceeded ||
                ex.StatusCode == Grpc.Core.StatusCode.Unavailable)
            {
                Vegas?.LogEvent($"TTS ElevenLabs catalog unavailable: {ex.Message}");
                ElevenLabsStatusLabel.Content = Localizer.Localize("ElevenLabsCannotReachService");
                ShowError(Localizer.Localize("Message.Note.Title"), Localizer.Localize("ElevenLabsCannotConnect"));
            }
            catch (Exception ex)
            {
                Vegas?.LogEvent($"TTS ElevenLabs catalog error: {ex.Message}");
                ShowError(Localizer.Localize("Message.Note.Title"), string.Format(Localizer.Localize("ElevenLabsCatalogError"), ex.Message));
            }
            finally
            {
                // UpdateTtsModeUi re-enables the ElevenLabs combos from the new catalog state and
                // re-runs the gate now that the busy flag is off.
                _isCheckingInElevenLabs = false;
                ElevenLabsCheckInButton.IsEnabled = true;
                _elevenLabsCheckInCancellationTokenSource?.Dispose();
                _elevenLabsCheckInCancellationTokenSource = null;
                UpdateTtsModeUi();
            }
        }

        /// <summary>
        /// Drops all ElevenLabs state. It cancels a pending check-in, clears the catalog and token,
        /// deletes the stored token, shows the input again and restores the placeholder combos. The
        /// field is nulled before Cancel so no other code reaches the source while it is being
        /// disposed.
        /// </summary>
        private void ClearElevenLabsState()
        {
            HideError();
            var cts = _elevenLabsCheckInCancellationTokenSource;
            _elevenLabsCheckInCancellationTokenSource = null;
            cts?.Cancel();
            cts?.Dispose();
            _elevenLabsCatalog = null;
            _elevenLabsApiToken = string.Empty;
            TryDeletePersistedToken();
            ClearElevenLabsTokenInput();
            SetElevenLabsTokenInputVisible(true);
            if (ElevenLabsClearTokenButton != null) ElevenLabsClearTokenButton.Visibility = Visibility.Collapsed;
            if (ElevenLabsStatusLabel != null) ElevenLabsStatusLabel.Content = Localizer.Localize("ElevenLabsNotConnected");
            if (ElevenLabsCreditsLabel != null) ElevenLabsCreditsLabel.Content = Localizer.Localize("CreditsNone");
            InitializeElevenLabsSelectionPlaceholders();
            UpdateTtsModeUi();
        }

        /// <summary>
        /// Puts one disabled placeholder item with an empty tag into each ElevenLabs combo, selects
        /// it and disables both combos; the gate then rejects online generation until a catalog
        /// arrives.
        /// </summary>
        private void InitializeElevenLabsSelectionPlaceholders()
        {
            if (ElevenLabsLanguageComboBox == null || ElevenLabsVoiceComboBox == null)
            {
                return;
            }

            _isUpdatingElevenLabsSelection = true;
            try
            {
                ElevenLabsLanguageComboBox.Items.Clear();
                ElevenLabsVoiceComboBox.Items.Clear();

                AddComboBoxItem(ElevenLabsLanguageComboBox, Localizer.Localize("ElevenLabsCheckInToLoadLanguages"), string.Empty, false);
                AddVoiceComboBoxItem(ElevenLabsVoiceComboBox, Localizer.Localize("ElevenLabsCheckInToLoadVoices"), string.Empty, null, false);

                ElevenLabsLanguageComboBox.SelectedIndex = 0;
                ElevenLabsVoiceComboBox.SelectedIndex = 0;
                ElevenLabsLanguageComboBox.IsEnabled = false;
                ElevenLabsVoiceComboBox.IsEnabled = false;
            }
            finally
            {
                _isUpdatingElevenLabsSelection = false;
            }

            UpdateGenerateButtonState();
        }

        /// <summary>
        /// Lists languages sorted by display name in the current culture, ignoring case, each
        /// labelled like "English (en)" with the id in Tag. An empty list gives a disabled
        /// placeholder, and the combo is enabled only when the selected value is non-blank.
        /// </summary>
        private void PopulateElevenLabsLanguages(ElevenLabsCatalogResponse catalog)
        {
            _isUpdatingElevenLabsSelection = true;
            try
            {
                ElevenLabsLanguageComboBox.Items.Clear();

                foreach (var language in catalog.Languages.OrderBy(language => language.DisplayName, StringComparer.CurrentCultureIgnoreCase))
                {
                    AddComboBoxItem(
                        ElevenLabsLanguageComboBox,
                        language.DisplayName + " (" + language.LanguageId + ")",
                        language.LanguageId);
                }

                if (ElevenLabsLanguageComboBox.Items.Count == 0)
                {
                    AddComboBoxItem(ElevenLabsLanguageComboBox, Localizer.Localize("ElevenLabsNoLanguages"), string.Empty, false);
                }

                ElevenLabsLanguageComboBox.SelectedIndex = 0;
                ElevenLabsLanguageComboBox.IsEnabled = ElevenLabsLanguageComboBox.Items.Count > 0 && !string.IsNullOrWhiteSpace(GetComboValue(ElevenLabsLanguageComboBox));
            }
            finally
            {
                _isUpdatingElevenLabsSelection = false;
            }

            PopulateElevenLabsVoicesForSelectedLanguage();
        }

        /// <summary>
        /// Rebuilds the voice combo for the selected language using the catalog filter in
        /// ElevenLabsClientDecisionLogic. Voices are sorted by name and labelled with their gender,
        /// and an empty result gives a disabled placeholder. It returns early when no catalog is
        /// held.
        /// </summary>
        private void PopulateElevenLabsVoicesForSelectedLanguage()
        {
            if (_elevenLabsCatalog == null)
            {
                return;
            }

            var languageId = GetComboValue(ElevenLabsLanguageComboBox);

            _isUpdatingElevenLabsSelection = true;
            try
            {
                ElevenLabsVoiceComboBox.Items.Clear();

                var voices = GetElevenLabsVoicesForLanguage(languageId);

                foreach (var voice in voices.OrderBy(voice => voice.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    AddVoiceComboBoxItem(
                        ElevenLabsVoiceComboBox,
                        voice.Name + " (" + voice.Gender + ")",
                        voice.VoiceId,
                            new SolidColorBrush(Color.FromArgb(0xFF, 0x8C, 0xC8, 0xFF)));
                }

                if (ElevenLabsVoiceComboBox.Items.Count == 0)
                {
                    // Passing a null foreground gives the placeholder the default brush from
                    // AddVoiceComboBoxItem.
                    AddVoiceComboBoxItem(ElevenLabsVoiceComboBox, Localizer.Localize("ElevenLabsNoVoices"), string.Empty, null, false);
                }

                ElevenLabsVoiceComboBox.SelectedIndex = 0;
                ElevenLabsVoiceComboBox.IsEnabled = ElevenLabsVoiceComboBox.Items.Count > 0 && !string.IsNullOrWhiteSpace(GetComboValue(ElevenLabsVoiceComboBox));
            }
            finally
            {
                _isUpdatingElevenLabsSelection = false;
            }

            UpdateGenerateButtonState();
        }

        private IEnumerable<ElevenLabsVoice> GetElevenLabsVoicesForLanguage(string languageId)
        {
            return ElevenLabsClientDecisionLogic.GetVoicesForLanguage(_elevenLabsCatalog, languageId);
        }

        /// <summary>
        /// Ignores programmatic refills and offline mode; otherwise it clears the error and re-runs
        /// the gate for the new voice.
        /// </summary>
        private void ElevenLabsVoiceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsInitialized) return;
            if (_isUpdatingElevenLabsSelection || GetSelectedTtsMode() != global::TTS.TtsEngineType.ElevenLabsOnline)
            {
                return;
            }

            HideError();
            UpdateGenerateButtonState();
        }

        /// <summary>
        /// A new language needs a new voice list, so voices are rebuilt before the gate runs.
        /// </summary>
        private void ElevenLabsLanguageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsInitialized) return;
            if (_isUpdatingElevenLabsSelection || GetSelectedTtsMode() != global::TTS.TtsEngineType.ElevenLabsOnline)
            {
                return;
            }

            HideError();
            PopulateElevenLabsVoicesForSelectedLanguage();
            UpdateGenerateButtonState();
        }

        /// <summary>
        /// The offline voice choice only affects the gate, so nothing else is refreshed.
        /// </summary>
        private void VoiceSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsInitialized) return;
            UpdateGenerateButtonState();
        }

        /// <summary>
        /// Model choice depends on the catalog plus the voice and language pair, and is decided
        /// entirely by ElevenLabsClientDecisionLogic.
        /// </summary>
        private string ResolveElevenLabsModelId(string voiceId, string languageId)
        {
            return ElevenLabsClientDecisionLogic.ResolveModelId(_elevenLabsCatalog, voiceId, languageId);
        }

        /// <summary>
        /// Items are enabled unless the caller passes false, which is done only for placeholders.
        /// </summary>
        private void AddComboBoxItem(ComboBox comboBox, string content, string tag, bool isEnabled = true)
        {
            var item = new ComboBoxItem { Content = content, Tag = tag, IsEnabled = isEnabled };
            if (TryFindResource("ComboBoxItemStyle") is Style style)
            {
                item.Style = style;
            }
            comboBox.Items.Add(item);
        }

        /// <summary>
        /// A null foreground falls back to the same brush used for the offline "no_voices" item.
        /// </summary>
        private void AddVoiceComboBoxItem(ComboBox comboBox, string content, string tag, Brush foreground, bool isEnabled = true)
        {
            var item = new ComboBoxItem
            {
                Content = content,
                Tag = tag,
                IsEnabled = isEnabled,
                Foreground = foreground ?? new SolidColorBrush(Color.FromArgb(0x33, 0xFF, 0xA5, 0x00))
            };
            if (TryFindResource("VoiceComboBoxItemStyle") is Style style)
            {
                item.Style = style;
            }
            comboBox.Items.Add(item);
        }

        /// <summary>
        /// Gives "account - subscription", with localized fallbacks for blank parts of the catalog.
        /// </summary>
        private string BuildElevenLabsStatusText(ElevenLabsCatalogResponse catalog)
        {
            return FirstNonEmpty(catalog.AccountName, Localizer.Localize("ElevenLabsAccountFallback"))
                + " - " + FirstNonEmpty(catalog.SubscriptionName, Localizer.Localize("ElevenLabsSubscriptionFallback"));
        }

        /// <summary>
        /// A limit of zero or below uses the no-limit format with only the used count. Otherwise
        /// both numbers are formatted, for example used 1200 and limit 10000.
        /// </summary>
        private string BuildElevenLabsCreditsText(ElevenLabsCatalogResponse catalog)
        {
            if (catalog.CreditsLimit <= 0)
            {
                return string.Format(Localizer.Localize("CreditsFormatNoLimit"), catalog.CreditsUsed);
            }

            return string.Format(Localizer.Localize("CreditsFormat"), catalog.CreditsUsed, catalog.CreditsLimit);
        }

        /// <summary>
        /// Returns the first value that is not null or whitespace; a null array, or no such value,
        /// yields "".
        /// </summary>
        private string FirstNonEmpty(params string[] values)
        {
            foreach (var value in values ?? new string[0])
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Starts preview only when audio exists. If playback throws, the error is shown and the
        /// toggle is unchecked, which raises Unchecked and calls StopPlayback.
        /// </summary>
        private void PlayButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_ttsCmd != null && _ttsCmd.HasAudioData)
                {
                    _ttsCmd.StartPlayback();
                }
            }
            catch (Exception ex)
            {
                Vegas?.LogEvent($"TTS Playback Error: {ex.Message}");
                ShowError(Localizer.Localize("Message.Note.Title"), Localizer.Localize("ErrPlaybackFailed"));
                PlayButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Stop errors are only logged, since unchecking must not leave the toggle stuck.
        /// </summary>
        private void PlayButton_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_ttsCmd != null)
                {
                    _ttsCmd.StopPlayback();
                }
            }
            catch (Exception ex)
            {
                Vegas?.LogEvent($"TTS Stop Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Takes a local copy because the generation finally block can null the field. A source
        /// that is already cancelled is skipped, so repeated clicks log and stop playback only
        /// once.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var cts = _cancellationTokenSource;
            if (cts != null && !cts.IsCancellationRequested)
            {
                Vegas?.LogEvent("Text to Speech: Cancelling operation...");
                cts.Cancel();
                
                // Stop any ongoing playback
                try
                {
                    _ttsCmd?.StopPlayback();
                }
                catch (Exception ex)
                {
                    Vegas?.LogEvent($"TTS: Error stopping playback during cancellation: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Refreshes the "length / 5000" counter and the Start gate on each text change.
        /// </summary>
        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (InputTextBox == null || CharacterCountLabel == null || StartButton == null)
            {
                return;
            }

            var length = InputTextBox.Text.Length;
            
            // Update character count usage each keystroke
            CharacterCountLabel.Content = $"{length} / {MaxInputChars}";
            UpdateGenerateButtonState();
        }

        /// <summary>
        /// Rebuilds offline voices for the chosen country code, and ignores changes in online mode,
        /// where the country combo is hidden.
        /// </summary>
        private void CountrySelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsInitialized) return;
            if (CountrySelectionComboBox == null || CountrySelectionComboBox.SelectedItem == null)
            {
                return;
            }

            if (GetSelectedTtsMode() == global::TTS.TtsEngineType.ElevenLabsOnline)
            {
                return;
            }
            
            var selectedItem = CountrySelectionComboBox.SelectedItem as ComboBoxItem;
            if (selectedItem != null && selectedItem.Tag != null)
            {
                HideError();
                var countryCode = selectedItem.Tag.ToString();
                InitializeVoiceSelectionForCountry(countryCode);
            }
        }

        /// <summary>
        /// Posts to the Dispatcher before touching controls; ProgressPercent goes straight into
        /// PositionSlider.
        /// </summary>
        private void OnPlaybackProgress(object sender, PlaybackProgressEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TimeLabel.Content = FormatTime(e.CurrentSeconds);
                PositionSlider.Value = e.ProgressPercent;
            }));
        }

        /// <summary>
        /// Resetting the toggle raises PlayButton_Unchecked, which calls StopPlayback after the
        /// audio has ended.
        /// </summary>
        private void OnPlaybackCompleted(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PlayButton.IsChecked = false;
                PositionSlider.Value = 0;
                TimeLabel.Content = FormatTime(0);
            }));
        }

        /// <summary>
        /// The error text is stored before dispatching, in the volatile field, so that
        /// GenerateSpeechButton_Click's catch can read the latest transport error. The label shows
        /// Message, or Stage when Message is blank.
        /// </summary>
        private void OnTtsStatusChanged(object sender, TtsStatusEventArgs e)
        {
            if (e.HasError && !string.IsNullOrWhiteSpace(e.Message))
            {
                _lastTtsStatusError = e.Message;
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                TtsStatusPanel.Visibility = Visibility.Visible;
                TtsStatusLabel.Content = string.IsNullOrWhiteSpace(e.Message) ? e.Stage : e.Message;
                // Progress is clamped to 0..100; for example, 130 shows as 100 and -5 as 0.
                TtsStatusProgressBar.Value = Math.Max(0, Math.Min(100, e.Progress));
                if (e.HasError)
                {
                    ShowError(Localizer.Localize("Message.Note.Title"), _lastTtsStatusError.Length > 0 ? _lastTtsStatusError : Localizer.Localize("TtsGenerationFailed"));
                }
            }));
        }

        /// <summary>
        /// Minutes are total minutes, so values past an hour do not wrap: 75.4 gives 01:15 and 3725
        /// gives 62:05. Seconds are truncated, not rounded.
        /// </summary>
        private string FormatTime(double seconds)
        {
            var ts = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:D2}:{1:D2}", (int)ts.TotalMinutes, ts.Seconds);
        }

        /// <summary>
        /// Does nothing when the error elements are missing, so it can be called at any point
        /// during construction.
        /// </summary>
        private void ShowError(string title, string details)
        {
            if (ErrorTitleText == null || ErrorDetailsText == null || ErrorViewPanel == null)
            {
                return;
            }
            ErrorTitleText.Text = title;
            ErrorDetailsText.Text = details;
            ErrorViewPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Retries only when there is text within the limit and no run is active, then calls the
        /// click handler directly, which repeats all of its own checks.
        /// </summary>
        private void ErrorRetryButton_Click(object sender, RoutedEventArgs e)
        {
            HideError();
            // Retry using the last input if available
            if (!string.IsNullOrEmpty(InputTextBox.Text) && !_isGeneratingSpeech && InputTextBox.Text.Length <= MaxInputChars)
            {
                GenerateSpeechButton_Click(sender, e);
            }
        }

        private void ErrorDismissButton_Click(object sender, RoutedEventArgs e)
        {
            HideError();
        }

        private void HideError()
        {
            if (ErrorViewPanel == null)
            {
                return;
            }
            ErrorViewPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Cancels and releases both cancellation sources, unsubscribes from TtsCmd so it can no
        /// longer call this control's handlers, then disposes TtsCmd. A second call finds every
        /// field null and does nothing.
        /// </summary>
        public void Dispose()
        {
            var cts = _cancellationTokenSource;
            _cancellationTokenSource = null;
            cts?.Cancel();
            cts?.Dispose();

            var elevenLabsCts = _elevenLabsCheckInCancellationTokenSource;
            _elevenLabsCheckInCancellationTokenSource = null;
            elevenLabsCts?.Cancel();
            elevenLabsCts?.Dispose();

            if (_ttsCmd != null)
            {
                _ttsCmd.PlaybackProgress -= OnPlaybackProgress;
                _ttsCmd.PlaybackCompleted -= OnPlaybackCompleted;
                _ttsCmd.StatusChanged -= OnTtsStatusChanged;
                _ttsCmd.Dispose();
                _ttsCmd = null;
            }
        }

        /// <summary>
        /// Hands the last generated audio to TtsCmd for adding to project media; does nothing
        /// without an engine.
        /// </summary>
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            _ttsCmd?.AddVoiceToProject();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Inserts the last generated audio into the timeline through TtsCmd; does nothing
            // without an engine.
            _ttsCmd?.InsertVoiceToTimeline();
        }
    }
}
