/*
 * Drives text-to-speech through a gRPC client on localhost and hands the result to the project.
 * The constructor picks an output folder and creates the client. SynthesizeAsync drops any
 * previous playback and audio, then streams chunks into memory through either the status stream or
 * the audio-only stream. CommitAudioData stores them with a duration computed for 24 kHz mono
 * 16-bit samples. That shared buffer feeds StartPlayback, whose 100 ms timer reports progress and
 * completion from wall-clock time. It also feeds WriteToDisk, whose file AddVoiceToProject and
 * InsertVoiceToTimeline reuse, writing on demand when nothing has been written since the last
 * synthesis.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using TTS;
using TtsGrpcClient;

namespace CalsaVel.Vegas.Ai
{
    /// <summary>
    /// Input for one synthesis call; Synthesize replaces a null or blank VoiceId with "am_adam" and
    /// turns null strings into empty ones before building the request, so callers may leave most
    /// fields unset.
    /// </summary>
    internal sealed class TtsSynthesisOptions
    {
        public string Text { get; set; } = string.Empty;
        public string VoiceId { get; set; } = "am_adam";
        public double Speed { get; set; } = 1.0;
        public double Pitch { get; set; }
        public double Energy { get; set; } = 1.0;
        public TtsEngineType TtsMode { get; set; }
        public string ElevenLabsVoiceId { get; set; } = string.Empty;
        public string ElevenLabsLanguageId { get; set; } = string.Empty;
        public string ElevenLabsModelId { get; set; } = string.Empty;
        public string ApiToken { get; set; } = string.Empty;
        public string OutputFormat { get; set; } = string.Empty;
        public bool UseStatusStream { get; set; }
    }

    /// <summary>
    /// Owns the gRPC client, the last synthesized audio and the playback objects; one instance
    /// holds at most one audio buffer, which each successful synthesis replaces.
    /// </summary>
    public class TtsCmd : IDisposable
    {
        /// <summary>
        /// Assumed server output format, used only to turn a byte count into seconds in
        /// CommitAudioData: 24000 samples/s × 1 channel × 2 bytes = 48000 bytes per second.
        /// </summary>
        private const int SAMPLE_RATE = 24000;
        private const short BITS_PER_SAMPLE = 16;
        private const short CHANNELS = 1;

        private Vegas _vegas;
        private TextToSpeech.TextToSpeechClient _client;
        /// <summary>
        /// Kept so SynthesizeAsync can recreate the client on the same port after an Unavailable
        /// error.
        /// </summary>
        private int _port;
        /// <summary>
        /// Read-only buffer of the last synthesized audio, including any WAV header; null until a
        /// synthesis succeeds and cleared at the start of the next one.
        /// </summary>
        private MemoryStream _audioStream;
        private System.Media.SoundPlayer _soundPlayer;
        private System.Timers.Timer _playbackTimer;
        /// <summary>
        /// Wall-clock start of playback; progress is measured from here, not read from the player.
        /// </summary>
        private DateTime _playbackStartTime;
        private double _audioDurationSeconds;
        /// <summary>
        /// A 0 or 1 flag swapped with Interlocked so PlaybackCompleted fires once per playback even
        /// when timer ticks overlap on pool threads.
        /// </summary>
        private int _playbackCompletedRaised;

        public event EventHandler<PlaybackProgressEventArgs> PlaybackProgress;
        public event EventHandler PlaybackCompleted;
        public event EventHandler<TtsStatusEventArgs> StatusChanged;
            
        /// <summary>
        /// Voice id used in the file name by WriteToDisk; set on each synthesis to the online voice
        /// in ElevenLabs mode when one is given, otherwise to the local one.
        /// </summary>
        private string _currentVoiceId = "";
        /// <summary>
        /// Path of the file WriteToDisk wrote for the current audio; emptied by each synthesis so
        /// AddVoiceToProject knows to write again.
        /// </summary>
        private string _outputPath = "";
        private string _ttsFolderPath = "";

        public TtsCmd(Vegas vegas, int port)
        {
            _vegas = vegas;
            _port = port;
            
            // Get last opened project path and create TTS subfolder
            try
            {
                // With a null host the preference is null and the Documents fallback is used.
                string lastOpenedProject = _vegas?.GetPreference(TPreferenceStringType.LastOpenedProject);
                if (!string.IsNullOrEmpty(lastOpenedProject))
                {
                    string parentDir = Path.GetDirectoryName(lastOpenedProject);
                    if (!string.IsNullOrEmpty(parentDir))
                    {
                        // Example: a last project at C:\Work\a.veg gives the folder C:\Work\Vegas
                        // TTS.
                        _ttsFolderPath = Path.Combine(parentDir, "Vegas TTS");
                    }
                }
                
                // Fallback to MyDocuments if no project open
                if (string.IsNullOrEmpty(_ttsFolderPath))
                {
                    string myDocs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    _ttsFolderPath = Path.Combine(myDocs, "Vegas", "Vegas TTS");
                }
                
                // Create output directory if it doesn't exist
                if (!Directory.Exists(_ttsFolderPath))
                {
                    Directory.CreateDirectory(_ttsFolderPath);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the folder steps, including CreateDirectory, falls back to the
                // temp folder without creating anything.
                _vegas?.LogEvent("TTS: Failed to create output directory: " + ex.Message);
                _ttsFolderPath = Path.GetTempPath();
            }
            
            try
            {
                // If creation throws, _client stays null and SynthesizeAsync and
                // GetElevenLabsCatalogAsync throw InvalidOperationException instead of calling it.
                _client = TextToSpeechClientFactory.Create("localhost", port);
            }
            catch (Exception ex)
            {
                _vegas?.LogEvent("TTS: Failed to initialize client: " + ex.Message);
            }
        }

        /// <summary>
        /// True only for a buffer with at least one byte; playback and writing check this first.
        /// </summary>
        public bool HasAudioData => _audioStream != null && _audioStream.Length > 0;

        public double AudioDurationSeconds => _audioDurationSeconds;

        internal async Task SynthesizeAsync(TtsSynthesisOptions options, CancellationToken cancellationToken = default)
        {
            // Checked before the try, so this error is not caught and logged a second time by the
            // handlers below.
            if (_client == null)
            {
                _vegas?.LogEvent("TTS Error: Client not initialized");
                throw new InvalidOperationException("TTS client is not initialized.");
            }

            try
            {
                // Playback is stopped and the old buffer disposed before the request, so a failing
                // synthesis leaves no audio rather than the previous one.
                StopPlayback();

                if (_audioStream != null)
                {
                    _audioStream.Dispose();
                    _audioStream = null;
                }

                _audioDurationSeconds = 0;
                // Cleared so the next AddVoiceToProject writes a new file instead of reusing the
                // one for the old audio.
                _outputPath = string.Empty;

                await Synthesize(options, cancellationToken);
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled)
            {
                // A gRPC cancel is rethrown as OperationCanceledException carrying the token, so
                // callers can handle both kinds of cancellation with one catch.
                _vegas?.LogEvent("TTS: Operation cancelled");
                throw new OperationCanceledException("TTS operation was cancelled.", ex, cancellationToken);
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Unavailable)
            {
                _vegas?.LogEvent("TTS Error: Server is not available. Reconnecting... Details: " + ex.Status.Detail);
                // The client is replaced so the next call connects anew, then the original error
                // is rethrown; if creating the client fails, _client becomes null and later calls
                // fail at the null check.
                try
                {
                    _client = TextToSpeechClientFactory.Create("localhost", _port);
                }
                catch
                {
                    _client = null;
                }
                throw;
            }
            catch (OperationCanceledException)
            {
                // Reached for cancellations raised through the token itself, for example by
                // MoveNext or ThrowIfCancellationRequested.
                _vegas?.LogEvent("TTS: Operation cancelled");
                throw;
            }
            catch (RpcException ex)
            {
                // Any other gRPC status is logged with its code and rethrown unchanged.
                _vegas?.LogEvent($"TTS RPC Error: {ex.Status.Detail} (Code: {ex.StatusCode})");
                throw;
            }
            catch (Exception ex)
            {
                _vegas?.LogEvent("TTS Error: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Unlike SynthesizeAsync, this neither logs nor reconnects; gRPC errors reach the caller
        /// as RpcException, and a null token is sent as an empty string.
        /// </summary>
        internal async Task<ElevenLabsCatalogResponse> GetElevenLabsCatalogAsync(string apiToken, CancellationToken cancellationToken = default)
        {
            if (_client == null)
            {
                throw new InvalidOperationException("TTS client is not initialized.");
            }

            return await _client.GetElevenLabsCatalogAsync(new ElevenLabsCatalogRequest
            {
                ApiToken = apiToken ?? string.Empty
            }, cancellationToken: cancellationToken);
        }

        private async Task Synthesize(TtsSynthesisOptions options, CancellationToken cancellationToken)
        {
            // Example: VoiceId "" in ElevenLabsOnline mode with ElevenLabsVoiceId "x" sends
            // VoiceId "am_adam" but names the file after "x"; in any other mode the file uses the
            // local id.
            string localVoiceId = string.IsNullOrWhiteSpace(options.VoiceId) ? "am_adam" : options.VoiceId;
            string onlineVoiceId = options.ElevenLabsVoiceId ?? string.Empty;
            _currentVoiceId = options.TtsMode == TtsEngineType.ElevenLabsOnline && !string.IsNullOrWhiteSpace(onlineVoiceId)
                ? onlineVoiceId
                : localVoiceId;

            // Both voice ids are sent whatever the mode; ChunkSize, ChunkDelayMs and Realtime are
            // fixed here and not taken from options.
            TextRequest voiceRequest = new TextRequest
            {
                Text = options.Text ?? string.Empty,
                VoiceId = localVoiceId,
                Speed = options.Speed,
                Pitch = options.Pitch,
                Energy = options.Energy,
                ChunkSize = 4096,
                ChunkDelayMs = 0,
                Realtime = false,
                TtsMode = options.TtsMode,
                ElevenLabsVoiceId = onlineVoiceId,
                ElevenLabsLanguageId = options.ElevenLabsLanguageId ?? string.Empty,
                ElevenLabsModelId = options.ElevenLabsModelId ?? string.Empty,
                ApiToken = options.ApiToken ?? string.Empty,
                OutputFormat = options.OutputFormat ?? string.Empty
            };

            // ElevenLabs mode always asks for the status stream so its progress and error messages
            // reach StatusChanged; a server answering Unimplemented gets the same request on the
            // audio-only call, after a "fallback" status event.
            if (options.UseStatusStream || options.TtsMode == TtsEngineType.ElevenLabsOnline)
            {
                try
                {
                    await SynthesizeWithStatus(voiceRequest, cancellationToken);
                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
                {
                    RaiseStatus("fallback", "TTS status stream is not available; using audio stream.", 0, false);
                    await SynthesizeAudioOnly(voiceRequest, cancellationToken);
                }
            }
            else
            {
                await SynthesizeAudioOnly(voiceRequest, cancellationToken);
            }
        }

        /// <summary>
        /// Reads every AudioChunk of one server-streaming call into memory and commits the whole
        /// buffer only after the stream ends; null chunks and chunks without data are skipped.
        /// </summary>
        private async Task SynthesizeAudioOnly(TextRequest voiceRequest, CancellationToken cancellationToken)
        {
            using (AsyncServerStreamingCall<AudioChunk> call = _client.Synthesize(voiceRequest, cancellationToken: cancellationToken))
            using (MemoryStream rawAudioData = new MemoryStream())
            {
                while (await call.ResponseStream.MoveNext(cancellationToken))
                {
                    AudioChunk chunk = call.ResponseStream.Current;
                    if (chunk != null && chunk.Data != null)
                    {
                        byte[] bytes = chunk.Data.ToByteArray();
                        await rawAudioData.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
                    }
                }

                byte[] audioData = rawAudioData.ToArray();
                // Checked after the loop so audio is not committed once cancellation has been
                // requested, even if the stream finished normally.
                cancellationToken.ThrowIfCancellationRequested();
                // An empty result is an error, so HasAudioData stays false and WriteToDisk refuses
                // to write.
                if (audioData.Length == 0)
                {
                    _vegas?.LogEvent("TTS Error: No audio data received from server");
                    throw new InvalidOperationException("No audio data received from server");
                }

                CommitAudioData(audioData);
            }
        }

        /// <summary>
        /// Buffers audio the same way as SynthesizeAudioOnly, but each response is either a status
        /// raised through StatusChanged or an audio chunk; the last error status with a message is
        /// kept so an empty result can report the server's reason.
        /// </summary>
        private async Task SynthesizeWithStatus(TextRequest voiceRequest, CancellationToken cancellationToken)
        {
            using (AsyncServerStreamingCall<TtsStreamResponse> call = _client.SynthesizeWithStatus(voiceRequest, cancellationToken: cancellationToken))
            using (MemoryStream rawAudioData = new MemoryStream())
            {
                string statusErrorMessage = string.Empty;

                while (await call.ResponseStream.MoveNext(cancellationToken))
                {
                    TtsStreamResponse response = call.ResponseStream.Current;
                    if (response == null)
                    {
                        continue;
                    }

                    if (response.PayloadCase == TtsStreamResponse.PayloadOneofCase.Status && response.Status != null)
                    {
                        RaiseStatus(response.Status.Stage, response.Status.Message, response.Status.Progress, response.Status.HasError);
                        if (response.Status.HasError && !string.IsNullOrWhiteSpace(response.Status.Message))
                        {
                            statusErrorMessage = response.Status.Message;
                        }
                        continue;
                    }

                    // Responses with any other payload case, or without data, are ignored.
                    if (response.PayloadCase == TtsStreamResponse.PayloadOneofCase.AudioChunk && response.AudioChunk != null && response.AudioChunk.Data != null)
                    {
                        byte[] bytes = response.AudioChunk.Data.ToByteArray();
                        await rawAudioData.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
                    }
                }

                byte[] audioData = rawAudioData.ToArray();
                cancellationToken.ThrowIfCancellationRequested();
                if (audioData.Length == 0)
                {
                    // Example: an error status with message "quota" followed by no audio throws
                    // InvalidOperationException("quota"); with no such status the generic text is
                    // used.
                    string message = string.IsNullOrWhiteSpace(statusErrorMessage)
                        ? "No audio data received from server"
                        : statusErrorMessage;
                    _vegas?.LogEvent("TTS Error: " + message);
                    throw new InvalidOperationException(message);
                }

                CommitAudioData(audioData);
            }
        }

        /// <summary>
        /// Derives the duration from the byte count, treating data of at least 44 bytes that starts
        /// with "RIFF" as having a 44-byte WAV header. Example: 44 + 96000 bytes with that header
        /// gives 96000 / 48000 = 2.0 seconds, and 96000 bytes without it also gives 2.0.
        /// </summary>
        private void CommitAudioData(byte[] audioData)
        {
            bool hasWavHeader = audioData.Length >= 44 && audioData[0] == 'R' && audioData[1] == 'I' && audioData[2] == 'F' && audioData[3] == 'F';
            int rawBytes = hasWavHeader ? audioData.Length - 44 : audioData.Length;
            // BITS_PER_SAMPLE / 8 is integer division, 16 / 8 = 2; the cast to double keeps the
            // final division fractional.
            _audioDurationSeconds = rawBytes / (double)(SAMPLE_RATE * CHANNELS * (BITS_PER_SAMPLE / 8));
            // Wraps the array without copying and marks the stream non-writable; SynthesizeAsync
            // has already disposed the previous stream.
            _audioStream = new MemoryStream(audioData, false);
        }

        /// <summary>
        /// Raises StatusChanged synchronously on the calling thread, with null strings replaced by
        /// empty ones.
        /// </summary>
        private void RaiseStatus(string stage, string message, double progress, bool hasError)
        {
            StatusChanged?.Invoke(this, new TtsStatusEventArgs
            {
                Stage = stage ?? string.Empty,
                Message = message ?? string.Empty,
                Progress = progress,
                HasError = hasError
            });
        }

        /// <summary>
        /// Plays the current buffer from the start and starts a 100 ms timer whose ticks drive
        /// progress and completion; with no audio it only logs and returns.
        /// </summary>
        internal void StartPlayback()
        {
            if (!HasAudioData)
            {
                _vegas?.LogEvent("TTS Error: No audio data to play");
                return;
            }

            try
            {
                // Ends any earlier player and timer first, so the old timer stops reporting for
                // the old playback.
                StopPlayback();

                // Rewound because WriteToDisk and earlier playback can leave the position at the
                // end.
                _audioStream.Position = 0;
                _soundPlayer = new System.Media.SoundPlayer(_audioStream);
                _playbackStartTime = DateTime.Now;
                // Reset before Play so this playback can raise PlaybackCompleted again.
                System.Threading.Interlocked.Exchange(ref _playbackCompletedRaised, 0);

                // SoundPlayer.Play returns without waiting for the sound to end, so completion is
                // inferred by the timer rather than reported by the player.
                _soundPlayer.Play();

                _playbackTimer = new System.Timers.Timer(100);
                _playbackTimer.Elapsed += OnPlaybackTimerTick;
                _playbackTimer.Start();
            }
            catch (Exception ex)
            {
                _vegas?.LogEvent("TTS Playback Error: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Runs on each Elapsed event. Example: 0.5 s elapsed of 2.0 s gives 25 percent; once
        /// elapsed reaches 2.0 s, the player and timer are stopped and PlaybackCompleted is raised.
        /// A duration of 0 completes on the first tick.
        /// </summary>
        private void OnPlaybackTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            var elapsed = (DateTime.Now - _playbackStartTime).TotalSeconds;

            if (_audioDurationSeconds <= 0 || elapsed >= _audioDurationSeconds)
            {
                StopPlayback();
                // Only the first tick to swap the flag from 0 to 1 raises PlaybackCompleted.
                if (System.Threading.Interlocked.CompareExchange(ref _playbackCompletedRaised, 1, 0) == 0)
                    PlaybackCompleted?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                double progress = (elapsed / _audioDurationSeconds) * 100.0;
                PlaybackProgress?.Invoke(this, new PlaybackProgressEventArgs
                {
                    CurrentSeconds = elapsed,
                    ProgressPercent = progress
                });
            }
        }

        /// <summary>
        /// Does nothing when neither timer nor player exists. It stops the timer before the player,
        /// nulls both, and logs rather than throws any error, so SynthesizeAsync, StartPlayback and
        /// Dispose call it unconditionally.
        /// </summary>
        internal void StopPlayback()
        {
            try
            {
                if (_playbackTimer != null)
                {
                    _playbackTimer.Stop();
                    _playbackTimer.Dispose();
                    _playbackTimer = null;
                }

                if (_soundPlayer != null)
                {
                    _soundPlayer.Stop();
                    _soundPlayer.Dispose();
                    _soundPlayer = null;
                }
            }
            catch (Exception ex)
            {
                _vegas?.LogEvent("TTS Stop Playback Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the buffer byte for byte, header included, to a new file in the TTS folder and
        /// records its path; after logging, returns false when there is no audio or the write
        /// fails.
        /// </summary>
        internal bool WriteToDisk()
        {
            if (!HasAudioData)
            {
                _vegas?.LogEvent("TTS Error: No audio data to write");
                return false;
            }

            // Create unique filename with timestamp and voice ID
            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // Example: voice "am_adam" gives vegas_tts_<yyyyMMdd_HHmmss>_am_adam.wav; two writes
            // in the same second with the same voice get the same name, and File.Create overwrites
            // the earlier file.
            string voiceId = SanitizeFileName(_currentVoiceId);
            string fileName = $"vegas_tts_{timestamp}_{voiceId}.wav";
            
            // Always use the TTS output folder
            string outputPath = Path.Combine(_ttsFolderPath, fileName);

            try
            {
                using (var fileStream = File.Create(outputPath))
                {
                    // Rewound so the whole buffer is copied wherever an earlier read left the
                    // position.
                    _audioStream.Position = 0;
                    _audioStream.CopyTo(fileStream);
                    fileStream.Flush();
                }

                // Set only after a complete write, so a failed write leaves _outputPath unchanged.
                _outputPath = outputPath;
                return true;
            }
            catch (Exception ex)
            {
                _vegas?.LogEvent("TTS Write Error: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Replaces each character listed by Path.GetInvalidFileNameChars with '_', and maps null
        /// or empty to "voice". Example: "a/b" becomes "a_b".
        /// </summary>
        private static string SanitizeFileName(string name)
        {
            if (string.IsNullOrEmpty(name)) return "voice";
            
            var invalid = Path.GetInvalidFileNameChars();
            foreach (char c in invalid)
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        /// <summary>
        /// Stops playback, releases the audio buffer and calls TextToSpeechClientFactory.Shutdown.
        /// </summary>
        public void Dispose()
        {
            StopPlayback();

            if (_audioStream != null)
            {
                _audioStream.Dispose();
                _audioStream = null;
            }

            TextToSpeechClientFactory.Shutdown();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns a new list on each call, so callers may change it; codes are matched exactly and
        /// case-sensitively, and an unknown or null code gives an empty list.
        /// </summary>
        internal static List<VoiceInfo> GetVoicesForCountry(string countryCode)
        {
            switch (countryCode)
            {
                case "US":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "af_heart", Name = "Heart", Gender = "Female" },
                        new VoiceInfo { Id = "af_alloy", Name = "Alloy", Gender = "Female" },
                        new VoiceInfo { Id = "af_aoede", Name = "Aoede", Gender = "Female" },
                        new VoiceInfo { Id = "af_bella", Name = "Bella", Gender = "Female" },
                        new VoiceInfo { Id = "af_jessica", Name = "Jessica", Gender = "Female" },
                        new VoiceInfo { Id = "af_kore", Name = "Kore", Gender = "Female" },
                        new VoiceInfo { Id = "af_nicole", Name = "Nicole", Gender = "Female" },
                        new VoiceInfo { Id = "af_nova", Name = "Nova", Gender = "Female" },
                        new VoiceInfo { Id = "af_river", Name = "River", Gender = "Female" },
                        new VoiceInfo { Id = "af_sarah", Name = "Sarah", Gender = "Female" },
                        new VoiceInfo { Id = "af_sky", Name = "Sky", Gender = "Female" },
                        new VoiceInfo { Id = "am_adam", Name = "Adam", Gender = "Male" },
                        new VoiceInfo { Id = "am_echo", Name = "Echo", Gender = "Male" },
                        new VoiceInfo { Id = "am_eric", Name = "Eric", Gender = "Male" },
                        new VoiceInfo { Id = "am_fenrir", Name = "Fenrir", Gender = "Male" },
                        new VoiceInfo { Id = "am_liam", Name = "Liam", Gender = "Male" },
                        new VoiceInfo { Id = "am_michael", Name = "Michael", Gender = "Male" },
                        new VoiceInfo { Id = "am_onyx", Name = "Onyx", Gender = "Male" },
                        new VoiceInfo { Id = "am_puck", Name = "Puck", Gender = "Male" },
                        new VoiceInfo { Id = "am_santa", Name = "Santa", Gender = "Male" },
                    };
                case "UK":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "bf_alice", Name = "Alice", Gender = "Female" },
                        new VoiceInfo { Id = "bf_emma", Name = "Emma", Gender = "Female" },
                        new VoiceInfo { Id = "bf_isabella", Name = "Isabella", Gender = "Female" },
                        new VoiceInfo { Id = "bf_lily", Name = "Lily", Gender = "Female" },
                        new VoiceInfo { Id = "bm_daniel", Name = "Daniel", Gender = "Male" },
                        new VoiceInfo { Id = "bm_fable", Name = "Fable", Gender = "Male" },
                        new VoiceInfo { Id = "bm_george", Name = "George", Gender = "Male" },
                        new VoiceInfo { Id = "bm_lewis", Name = "Lewis", Gender = "Male" },
                    };
                case "JP":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "jf_alpha", Name = "Alpha", Gender = "Female" },
                        new VoiceInfo { Id = "jf_gongitsune", Name = "Gongitsune", Gender = "Female" },
                        new VoiceInfo { Id = "jf_nezumi", Name = "Nezumi", Gender = "Female" },
                        new VoiceInfo { Id = "jf_tebukuro", Name = "Tebukuro", Gender = "Female" },
                        new VoiceInfo { Id = "jm_kumo", Name = "Kumo", Gender = "Male" },
                    };
                case "CN":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "zf_xiaobei", Name = "Xiaobei", Gender = "Female" },
                        new VoiceInfo { Id = "zf_xiaoni", Name = "Xiaoni", Gender = "Female" },
                        new VoiceInfo { Id = "zf_xiaoxiao", Name = "Xiaoxiao", Gender = "Female" },
                        new VoiceInfo { Id = "zf_xiaoyi", Name = "Xiaoyi", Gender = "Female" },
                        new VoiceInfo { Id = "zm_yunjian", Name = "Yunjian", Gender = "Male" },
                        new VoiceInfo { Id = "zm_yunxi", Name = "Yunxi", Gender = "Male" },
                        new VoiceInfo { Id = "zm_yunxia", Name = "Yunxia", Gender = "Male" },
                        new VoiceInfo { Id = "zm_yunyang", Name = "Yunyang", Gender = "Male" },
                    };
                case "ES":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "ef_dora", Name = "Dora", Gender = "Female" },
                        new VoiceInfo { Id = "em_alex", Name = "Alex", Gender = "Male" },
                        new VoiceInfo { Id = "em_santa", Name = "Santa", Gender = "Male" },
                    };
                case "FR":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "ff_siwis", Name = "Siwis", Gender = "Female" },
                    };
                case "HI":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "hf_alpha", Name = "Alpha", Gender = "Female" },
                        new VoiceInfo { Id = "hf_beta", Name = "Beta", Gender = "Female" },
                        new VoiceInfo { Id = "hm_omega", Name = "Omega", Gender = "Male" },
                        new VoiceInfo { Id = "hm_psi", Name = "Psi", Gender = "Male" },
                    };
                case "IT":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "if_sara", Name = "Sara", Gender = "Female" },
                        new VoiceInfo { Id = "im_nicola", Name = "Nicola", Gender = "Male" },
                    };
                case "BR":
                    return new List<VoiceInfo>
                    {
                        new VoiceInfo { Id = "pf_dora", Name = "Dora", Gender = "Female" },
                        new VoiceInfo { Id = "pm_alex", Name = "Alex", Gender = "Male" },
                        new VoiceInfo { Id = "pm_santa", Name = "Santa", Gender = "Male" },
                    };
                default:
                    return new List<VoiceInfo>();
            }
        }

        /// <summary>
        /// Writes and adds the audio through AddVoiceToProject, then places one event of the
        /// media's length at the cursor; with no media it does nothing, since AddVoiceToProject has
        /// already logged why.
        /// </summary>
        internal void InsertVoiceToTimeline()
        {
            Media media = AddVoiceToProject();
            if (media != null)
            {
                try
                {
                    Timecode cursorPosition = _vegas.Transport.CursorPosition;
                    AudioTrack targetTrack = null;
                    AudioTrack firstAudioTrack = null;

                    // Find selected track or first audio track in one pass
                    foreach (Track track in _vegas.Project.Tracks)
                    {
                        if (track.IsAudio())
                        {
                            AudioTrack audioTrack = (AudioTrack)track;
                            if (firstAudioTrack == null)
                            {
                                firstAudioTrack = audioTrack;
                            }
                            if (track.Selected)
                            {
                                targetTrack = audioTrack;
                                break;
                            }
                        }
                    }

                    if (targetTrack == null)
                    {
                        targetTrack = firstAudioTrack;
                    }

                    // Creating the track inside the undo block groups it with the new event in the
                    // same undo step.
                    using (new UndoBlock(_vegas.Project, "AddToTimeLine"))
                    {
                        if (targetTrack == null)
                        {
                            // With no audio track in the project, a new one named "TTS Audio" is
                            // added at index 0.
                            targetTrack = new AudioTrack(_vegas.Project, 0, "TTS Audio");
                            _vegas.Project.Tracks.Add(targetTrack);
                        }

                        AudioEvent newAudioEvent = targetTrack.AddAudioEvent(cursorPosition, media.Length);

                        // The take uses the first stream only; media with no streams leaves the
                        // event without a take.
                        if (media.Streams.Count > 0)
                        {
                            Take take = new Take(media.Streams[0]);
                            newAudioEvent.Takes.Add(take);
                            newAudioEvent.ActiveTake = take;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _vegas?.LogEvent("TTS Error: Failed to insert voice to timeline: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the media-pool entry for the written file, writing it first if this audio has no
        /// file yet. It returns null after logging when the write fails, the file is gone, there is
        /// no project, or adding throws.
        /// </summary>
        internal Media AddVoiceToProject()
        {
            // If we don't have an output path yet, write to disk now on demand
            if (string.IsNullOrEmpty(_outputPath) && !WriteToDisk())
            {
                _vegas?.LogEvent("TTS Error: Failed to write audio file to disk before adding to project");
                return null;
            }

            // Check if output file exists before proceeding (always check after write attempt)
            if (!File.Exists(_outputPath))
            {
                _vegas?.LogEvent("TTS Error: Audio file not found on disk: " + _outputPath);
                // Cleared so the next call writes the file again instead of failing on the same
                // missing path.
                _outputPath = string.Empty;
                return null;
            }

            if (_vegas?.Project == null)
            {
                _vegas?.LogEvent("TTS Error: No active Vegas project");
                return null;
            }

            try
            {
                // First check if media already exists in the project's media pool
                foreach (Media m in _vegas.Project.MediaPool)
                {
                    // Compared case-insensitively so a repeated call returns the existing entry
                    // instead of adding the same file twice.
                    if (m.FilePath != null && 
                        string.Equals(m.FilePath, _outputPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return m;
                    }
                }
                
                // Not found, add it
                return _vegas.Project.MediaPool.AddMedia(_outputPath);
            }
            catch (Exception ex)
            {
                _vegas?.LogEvent("TTS Error: Failed to add audio to project: " + ex.Message);
            }

            return null;
        }
    }

    /// <summary>
    /// Sent on each playback tick before completion; CurrentSeconds is wall-clock time since Play,
    /// and ProgressPercent is that time over the computed duration, times 100.
    /// </summary>
    public class PlaybackProgressEventArgs : EventArgs
    {
        public double CurrentSeconds { get; set; }
        public double ProgressPercent { get; set; }
    }

    /// <summary>
    /// Status from the server's status stream, or the local "fallback" notice; RaiseStatus stores
    /// null strings as empty ones.
    /// </summary>
    public class TtsStatusEventArgs : EventArgs
    {
        public string Stage { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public double Progress { get; set; }
        public bool HasError { get; set; }
    }
}
