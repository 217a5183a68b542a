/*
 * Reads the PCM data of an event's wave media and streams it in fixed-size chunks to a
 * SpeechRecognizer. Recognized callbacks collect the words, and the method waits for the session
 * to stop. It then rebuilds the script item's word list, adds pauses, marks the item analyzed and
 * saves it to the media as custom data. Completion is signalled through a TaskCompletionSource:
 * SessionStopped completes it, Canceled faults it, and Timeout bounds the wait after recognition
 * is stopped. ReadWave walks the RIFF chunks to find fmt and then data, and cuts the requested
 * time window using the sample rate and block alignment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Speech;
using STTClient.Model;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    /// <summary>
    /// The analysis behind ScriptEventControl.PerformAnalyzeAsync: the event's audio goes through
    /// the speech hub, the recognised words become the item's word list (with pauses) and are
    /// stored as custom data. Holds no WPF type.
    /// </summary>
    internal static class SpeechToText
    {
        /// <summary>
        /// Size of each send: a 100,000-byte buffer goes out as three 32,000-byte chunks and one of
        /// 4,000 bytes.
        /// </summary>
        private const int ChunkBytes = 32000;
        /// <summary>
        /// Mutable static: how long to wait for SessionStopped or Canceled after recognition is
        /// stopped.
        /// </summary>
        internal static TimeSpan Timeout = TimeSpan.FromMinutes(5);

        public static async Task AnalyzeAsync(Vegas vegas, ScriptEvent.ScriptEventItem scriptEvent, string token, CancellationToken cancellationToken)
        {
            // Throws if the event, its active take or the take's media cannot be found.
            TrackEvent trackEvent = ScriptEvent.GetAudioEventFromID(scriptEvent.EventID);
            if (trackEvent?.ActiveTake?.Media == null)
                throw new InvalidOperationException("The event has no media to analyze.");

            // Media-level words cover the whole media; event-level words the part the event plays.
            long from = scriptEvent.CurrentEventType == ScriptEvent.EventType.TrackEvent ? trackEvent.ActiveTake.Offset.Nanos : 0;
            // With the TrackEvent type, reading starts at the take offset and covers the event
            // length. Otherwise it starts at zero, and long.MaxValue tells ReadWave to read to the
            // end of the data chunk.
            long length = scriptEvent.CurrentEventType == ScriptEvent.EventType.TrackEvent ? trackEvent.Length.Nanos : long.MaxValue;
            AudioStreamFormat format;
            byte[] audio = ReadWave(trackEvent.ActiveTake.Media.FilePath, from, length, out format);

            var words = new List<WordLevelTimingResult>();
            // Continuations run asynchronously, so code awaiting the result does not run inline on
            // the thread that raises the recognizer's callback.
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var recognizerConfig = new SpeechRecognizerConfig(vegas);
            using (var recognizer = new SpeechRecognizer(recognizerConfig, new ProductConfig(vegas), token))
            {
                // Callbacks may add words while other code touches the list, hence the lock; a
                // null word list adds nothing.
                recognizer.Recognized += result =>
                {
                    lock (words)
                        words.AddRange(result.Words ?? new List<WordLevelTimingResult>());
                };
                // Both handlers use TrySet, so whichever of Canceled or SessionStopped arrives
                // first decides the outcome and later signals are ignored.
                recognizer.Canceled += canceled => done.TrySetException(new InvalidOperationException(canceled.Reason + ": " + canceled.ErrorDetails));
                recognizer.SessionStopped += () => done.TrySetResult(true);

                // Any state other than Connected throws, and the using block disposes the
                // recognizer.
                if (await recognizer.Connect(cancellationToken) != ConnectionState.Connected)
                    throw new InvalidOperationException("The speech service is not connected.");
                // The audio format comes from the wave header and the language from the recognizer
                // config.
                await recognizer.StartContinuousRecognitionAsync(new STTAudioConfig { Format = format, TranscriptionLanguage = recognizerConfig.PreferedLanguage });
                // Cancellation is checked before each chunk. The last chunk may be shorter, and
                // empty audio sends nothing.
                for (int offset = 0; offset < audio.Length; offset += ChunkBytes)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    byte[] chunk = new byte[Math.Min(ChunkBytes, audio.Length - offset)];
                    Buffer.BlockCopy(audio, offset, chunk, 0, chunk.Length);
                    await recognizer.SendAudio(chunk);
                }
                await recognizer.StopContinuousRecognitionAsync();
                // If the delay task finishes first, a TimeoutException is thrown even though the
                // session may still end later.
                if (await Task.WhenAny(done.Task, Task.Delay(Timeout, cancellationToken)) != done.Task)
                    throw new TimeoutException("The speech service did not finish.");
                // Rethrows the exception set by the Canceled handler, if any.
                await done.Task;
            }

            // Word times are in 100 ns units from the start of the audio sent, like Timecode nanos.
            scriptEvent.WordList = new ObservableCollection<ScriptEvent.WordItem>(words.OrderBy(word => word.Offset).Select(word =>
                new ScriptEvent.WordItem(word.Word, false, TimeCode.FromTimecode(Timecode.FromNanos(word.Duration)), TimeCode.FromTimecode(Timecode.FromNanos(from + word.Offset)))));
            // Words were sorted by offset and shifted by from, so in an event-level read starting
            // 4 s into the media, a word at 1.5 s lands at 5.5 s. Pauses are added, the state is
            // set and the item is saved only after the word list is in place.
            ScriptEvent.AddPause(scriptEvent);
            scriptEvent.AnalyzationState = ScriptEvent.Analyzation.IsAnalyzed;
            ScriptEvent.SaveToMediaAsCustomData(trackEvent, scriptEvent);
        }

        /// <summary>
        /// The PCM samples of a wave file from start for length (100 ns units), with their format.
        /// </summary>
        internal static byte[] ReadWave(string path, long start, long length, out AudioStreamFormat format)
        {
            // format stays null until a fmt chunk is read, so a data chunk met before fmt is
            // skipped.
            format = null;
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                // RIFF header: the tag, the ignored file size, then the WAVE form type.
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    throw new NotSupportedException("Only wave audio can be analyzed: " + path);
                reader.ReadInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                    throw new NotSupportedException("Only wave audio can be analyzed: " + path);
                int blockAlign = 0;
                // Continues while a full 8-byte chunk header (id and size) remains.
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    // Chunks are padded to even sizes, so a chunk of size 17 is followed by the
                    // next header after 18 bytes.
                    long next = reader.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        // Format tag 1 is uncompressed PCM; the byte rate read below is skipped.
                        if (reader.ReadInt16() != 1)
                            throw new NotSupportedException("Only PCM wave audio can be analyzed: " + path);
                        byte channels = (byte)reader.ReadInt16();
                        uint rate = reader.ReadUInt32();
                        reader.ReadInt32();
                        // Bytes per sample frame across all channels, used to turn frame counts
                        // into byte offsets.
                        blockAlign = reader.ReadInt16();
                        format = new AudioStreamFormat { Channels = channels, SamplesPerSecond = rate, BitsPerSample = (byte)reader.ReadInt16() };
                    }
                    else if (id == "data" && format != null)
                    {
                        // Converts 100 ns units to whole sample frames, then to bytes, clamped to
                        // the chunk size. Start 20,000,000 at 48,000 Hz with blockAlign 4 gives
                        // 96,000 frames, or 384,000 bytes; truncating before the multiply keeps
                        // offsets on frame boundaries.
                        long first = Math.Min(size, start * format.SamplesPerSecond / 10000000 * blockAlign);
                        // Reads the rest of the chunk for long.MaxValue; otherwise converts the
                        // length the same way, clamped to the bytes left after first.
                        long count = length == long.MaxValue ? size - first : Math.Min(size - first, length * format.SamplesPerSecond / 10000000 * blockAlign);
                        // Seeks relative to the start of the chunk's data, where the reader stands
                        // after the header.
                        reader.BaseStream.Seek(first, SeekOrigin.Current);
                        return reader.ReadBytes((int)count);
                    }
                    // Any other chunk is skipped by jumping past its padded end.
                    reader.BaseStream.Seek(next, SeekOrigin.Begin);
                }
            }
            // Reached when the file ends without a data chunk that follows fmt.
            throw new NotSupportedException("No PCM audio found in " + path);
        }
    }
}
