// Stand-in for the speech-to-text hub service that the text-based editing panel (044) talks to
// through its SignalR client (Belrinor.Hub.Speech.SpeechRecognizer). It takes the same hub calls
// (StartSpeechRecognition, SendAudio, StopSpeechRecognition) and answers with the same messages
// (SessionStarted, Recognized, SessionStopped, Canceled). Instead of a speech model it finds the
// words as sounds between silences and names each by its pitch from a vocabulary it is given.
//
// Start: dotnet SpeechHub.dll --urls http://127.0.0.1:5190 [--words 220=hello,330=world]
//        [--product-key KEY]   (hub path /speech; without --product-key any non-empty key passes)
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSignalR(options => options.MaximumReceiveMessageSize = 4 * 1024 * 1024);
builder.Services.AddSingleton(new SpeechHub.Settings(builder.Configuration["words"], builder.Configuration["product-key"]));
var app = builder.Build();
app.UseWebSockets();
app.MapHub<SpeechHub.RecognitionHub>("/speech");
app.Run();

namespace SpeechHub
{
    public class Settings
    {
        public readonly List<(double Hz, string Word)> Vocabulary = new();
        public readonly string ProductKey;

        public Settings(string words, string productKey)
        {
            ProductKey = productKey;
            foreach (string pair in (words ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                Vocabulary.Add((double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), parts[1]));
            }
        }
    }

    public class AudioStreamFormat
    {
        public uint SamplesPerSecond { get; set; }
        public byte BitsPerSample { get; set; }
        public byte Channels { get; set; }
    }

    public class STTAudioConfig
    {
        public AudioStreamFormat Format { get; set; }
        public string TranscriptionLanguage { get; set; }
    }

    public class ProductConfig
    {
        public string MajorVersion { get; set; }
        public string MinorVersion { get; set; }
        public string PatchVersion { get; set; }
    }

    public class WordLevelTimingResult
    {
        public int Duration { get; set; }
        public long Offset { get; set; }
        public string Word { get; set; }
    }

    public class SpeechRecognitionResult
    {
        public string Text { get; set; }
        public long Ticks { get; set; }
        public List<WordLevelTimingResult> Words { get; set; }
    }

    public class SpeechRecognitionCanceledResult
    {
        public string ErrorCode { get; set; }
        public string ErrorDetails { get; set; }
        public string Reason { get; set; }
    }

    class Session
    {
        public AudioStreamFormat Format;
        public MemoryStream Audio = new();
    }

    public class RecognitionHub : Hub
    {
        private static readonly ConcurrentDictionary<string, Session> Sessions = new();
        private const long UnitsPerSecond = 10000000; // offsets and durations in 100 ns units
        private readonly Settings mySettings;

        public RecognitionHub(Settings settings)
        {
            mySettings = settings;
        }

        public async Task StartSpeechRecognition(STTAudioConfig audioConfig, ProductConfig productConfig)
        {
            var http = Context.GetHttpContext();
            string auth = http?.Request.Headers.Authorization.ToString() ?? "";
            string token = auth.StartsWith("Bearer ") ? auth.Substring(7) : http?.Request.Query["access_token"].ToString();
            string key = http?.Request.Headers["ProductKey"].ToString();
            string reason = string.IsNullOrEmpty(token) ? "No access token"
                : string.IsNullOrEmpty(key) || (mySettings.ProductKey != null && key != mySettings.ProductKey) ? "Invalid product key"
                : audioConfig?.Format == null || (audioConfig.Format.BitsPerSample != 8 && audioConfig.Format.BitsPerSample != 16) || audioConfig.Format.Channels == 0
                    ? "Unsupported audio format" : null;
            if (reason != null)
            {
                await Clients.Caller.SendAsync("Canceled", new SpeechRecognitionCanceledResult { ErrorCode = "Error", Reason = reason, ErrorDetails = reason });
                return;
            }
            Sessions[Context.ConnectionId] = new Session { Format = audioConfig.Format };
            await Clients.Caller.SendAsync("SessionStarted");
        }

        public void SendAudio(byte[] audio)
        {
            if (Sessions.TryGetValue(Context.ConnectionId, out Session session))
                session.Audio.Write(audio, 0, audio.Length);
        }

        public async Task StopSpeechRecognition()
        {
            if (!Sessions.TryRemove(Context.ConnectionId, out Session session))
                return;
            foreach (var phrase in Recognize(session))
                await Clients.Caller.SendAsync("Recognized", phrase);
            await Clients.Caller.SendAsync("SessionStopped");
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            Sessions.TryRemove(Context.ConnectionId, out _);
            return base.OnDisconnectedAsync(exception);
        }

        /// <summary>
        /// Words are runs of 10 ms frames louder than a tenth of the loudest frame; gaps under
        /// 60 ms join, gaps of 500 ms or more start a new phrase.
        /// </summary>
        private List<SpeechRecognitionResult> Recognize(Session session)
        {
            float[] samples = ToMono(session.Audio.ToArray(), session.Format);
            int rate = (int)session.Format.SamplesPerSecond;
            int frame = Math.Max(1, rate / 100);
            int frames = samples.Length / frame;
            var rms = new double[frames];
            for (int f = 0; f < frames; f++)
            {
                double sum = 0;
                for (int i = f * frame; i < (f + 1) * frame; i++)
                    sum += samples[i] * samples[i];
                rms[f] = Math.Sqrt(sum / frame);
            }
            double threshold = Math.Max(0.01, (frames == 0 ? 0 : rms.Max()) / 10);

            var words = new List<(int First, int End)>();
            for (int f = 0; f < frames; f++)
            {
                if (rms[f] < threshold)
                    continue;
                int end = f;
                while (end < frames && rms[end] >= threshold)
                    end++;
                if (words.Count > 0 && f - words[^1].End < 6)
                    words[^1] = (words[^1].First, end);
                else
                    words.Add((f, end));
                f = end;
            }

            var phrases = new List<SpeechRecognitionResult>();
            SpeechRecognitionResult phrase = null;
            int lastEnd = int.MinValue;
            foreach (var (first, end) in words)
            {
                if (phrase == null || first - lastEnd >= 50)
                {
                    phrase = new SpeechRecognitionResult { Words = new List<WordLevelTimingResult>(), Ticks = DateTime.UtcNow.Ticks };
                    phrases.Add(phrase);
                }
                phrase.Words.Add(new WordLevelTimingResult
                {
                    Offset = first * UnitsPerSecond / 100,
                    Duration = (int)((end - first) * UnitsPerSecond / 100),
                    Word = Name(samples, first * frame, (end - first) * frame, rate)
                });
                phrase.Text = string.Join(" ", phrase.Words.Select(w => w.Word));
                lastEnd = end;
            }
            return phrases;
        }

        /// <summary>The vocabulary word nearest the sound's pitch (within 15 %), else the pitch itself.</summary>
        private string Name(float[] samples, int start, int count, int rate)
        {
            int crossings = 0;
            for (int i = start + 1; i < start + count; i++)
                if ((samples[i - 1] < 0) != (samples[i] < 0))
                    crossings++;
            // Unlike a speech recognizer, which decodes spoken words, this stub only estimates a
            // sound's pitch from its zero crossings and looks that up in the --words vocabulary.
            // For example, a 220 Hz tone at 16000 samples per second lasting 8000 samples gives
            // about 220 crossings, so hz = 220 / 2 * 16000 / 8000 = 220.
            double hz = crossings / 2.0 * rate / count;
            var nearest = mySettings.Vocabulary.OrderBy(v => Math.Abs(v.Hz - hz)).FirstOrDefault();
            return nearest.Word != null && Math.Abs(nearest.Hz - hz) <= nearest.Hz * 0.15 ? nearest.Word : Math.Round(hz) + "Hz";
        }

        private static float[] ToMono(byte[] pcm, AudioStreamFormat format)
        {
            int bytes = format.BitsPerSample / 8;
            int block = bytes * format.Channels;
            var mono = new float[pcm.Length / block];
            for (int s = 0; s < mono.Length; s++)
            {
                float sum = 0;
                for (int c = 0; c < format.Channels; c++)
                {
                    int at = s * block + c * bytes;
                    sum += bytes == 2 ? BitConverter.ToInt16(pcm, at) / 32768f : (pcm[at] - 128) / 128f;
                }
                mono[s] = sum / format.Channels;
            }
            return mono;
        }
    }
}
