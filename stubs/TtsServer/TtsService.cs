// Stand-in for the local text-to-speech service the speech panel (part 024) talks to over gRPC:
// the TTS.TextToSpeech service on 127.0.0.1. It "speaks" a text as tones (one per word, pitch
// from voice and settings, a pause at commas and periods) in 24 kHz 16-bit mono WAV, and checks
// an online account token against the accounts it was given, answering with their catalogue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using TTS;

namespace TtsServer
{
    public class TtsService : TextToSpeech.TextToSpeechBase
    {
        public const int SampleRate = 24000;

        /// <summary>
        /// Online accounts: API token to the catalogue the account sees.
        /// </summary>
        public readonly Dictionary<string, ElevenLabsCatalogResponse> Accounts = new Dictionary<string, ElevenLabsCatalogResponse>();

        public override Task<ElevenLabsCatalogResponse> GetElevenLabsCatalog(ElevenLabsCatalogRequest request, ServerCallContext context)
        {
            ElevenLabsCatalogResponse catalog;
            if (!Accounts.TryGetValue(request.ApiToken, out catalog))
                return Task.FromResult(new ElevenLabsCatalogResponse { IsValid = false, FailureReason = "invalid_api_key" });
            return Task.FromResult(catalog);
        }

        public override async Task Synthesize(TextRequest request, IServerStreamWriter<AudioChunk> responseStream, ServerCallContext context)
        {
            byte[] wav = Speak(request);
            int size = request.ChunkSize > 0 ? request.ChunkSize : 4096;
            for (int i = 0; i < wav.Length; i += size)
                await responseStream.WriteAsync(new AudioChunk { Data = ByteString.CopyFrom(wav, i, Math.Min(size, wav.Length - i)) });
        }

        public override async Task SynthesizeWithStatus(TextRequest request, IServerStreamWriter<TtsStreamResponse> responseStream, ServerCallContext context)
        {
            await responseStream.WriteAsync(Status("start", "Synthesizing", 0, false));
            if (request.TtsMode == TtsEngineType.ElevenLabsOnline)
            {
                ElevenLabsCatalogResponse catalog;
                if (!Accounts.TryGetValue(request.ApiToken, out catalog))
                {
                    await responseStream.WriteAsync(Status("error", "The API token was rejected.", 0, true));
                    return;
                }
                if (!catalog.Voices.Any(v => v.VoiceId == request.ElevenLabsVoiceId))
                {
                    await responseStream.WriteAsync(Status("error", "Unknown voice " + request.ElevenLabsVoiceId, 0, true));
                    return;
                }
            }
            byte[] wav = Speak(request);
            int size = request.ChunkSize > 0 ? request.ChunkSize : 4096;
            for (int i = 0; i < wav.Length; i += size)
            {
                await responseStream.WriteAsync(new TtsStreamResponse { AudioChunk = new AudioChunk { Data = ByteString.CopyFrom(wav, i, Math.Min(size, wav.Length - i)) } });
                await responseStream.WriteAsync(Status("audio", "Streaming audio", 100.0 * Math.Min(wav.Length, i + size) / wav.Length, false));
            }
            await responseStream.WriteAsync(Status("done", "Done", 100, false));
        }

        private static TtsStreamResponse Status(string stage, string message, double progress, bool hasError)
        {
            return new TtsStreamResponse { Status = new StatusResponse { Stage = stage, Message = message, Progress = progress, HasError = hasError } };
        }

        /// <summary>
        /// One tone a word (0.08 s a letter, divided by the speed), pitch from the voice id and the
        /// pitch setting, loudness from the energy; pauses after commas and periods.
        /// </summary>
        public static byte[] Speak(TextRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.Text))
                throw new RpcException(new Status(StatusCode.InvalidArgument, "empty text"));
            string voice = request.TtsMode == TtsEngineType.ElevenLabsOnline ? request.ElevenLabsVoiceId : request.VoiceId;
            double speed = request.Speed > 0 ? request.Speed : 1.0;
            double baseHz = 120 + (voice ?? "").Sum(c => c) % 120 + request.Pitch * 20;
            double amplitude = 8000 * Math.Max(0.1, Math.Min(2.0, request.Energy > 0 ? request.Energy : 1.0));
            double commaPause = request.CommaPauseSeconds > 0 ? request.CommaPauseSeconds : 0.2;
            double periodPause = request.PeriodPauseSeconds > 0 ? request.PeriodPauseSeconds : 0.4;

            var pcm = new MemoryStream();
            var writer = new BinaryWriter(pcm);
            int word = 0;
            foreach (string token in request.Text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int samples = (int)(SampleRate * 0.08 * token.Count(char.IsLetterOrDigit) / speed);
                double hz = baseHz * (1 + 0.1 * (word++ % 3));
                for (int i = 0; i < samples; i++)
                    writer.Write((short)(amplitude * Math.Sin(2 * Math.PI * hz * i / SampleRate)));
                double pause = token.EndsWith(".") || token.EndsWith("!") || token.EndsWith("?") ? periodPause : token.EndsWith(",") ? commaPause : 0.05;
                for (int i = 0; i < (int)(SampleRate * pause / speed); i++)
                    writer.Write((short)0);
            }
            writer.Flush();
            return Wav(pcm.ToArray());
        }

        private static byte[] Wav(byte[] pcm)
        {
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + pcm.Length); w.Write(Encoding.ASCII.GetBytes("WAVE"));
            w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(SampleRate); w.Write(SampleRate * 2); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(pcm.Length); w.Write(pcm);
            w.Flush();
            return wav.ToArray();
        }
    }
}
