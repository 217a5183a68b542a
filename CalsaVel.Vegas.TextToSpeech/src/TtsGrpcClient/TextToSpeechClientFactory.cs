/*
 * Keeps one process-wide gRPC channel and TextToSpeech client and reuses them while callers ask
 * for the same target. A request for a different target detaches the old channel under a lock and
 * shuts it down outside the lock. It then rechecks the state before creating a new channel.
 * Shutdown clears the cached state, so the next Create starts fresh.
 */
using System;

using Grpc.Core;

using CalsaVel.Vegas;

using TTS;

namespace TtsGrpcClient
{
    public static class TextToSpeechClientFactory
    {
        private static Channel _channel;
        private static TextToSpeech.TextToSpeechClient _clientInstance;
        private static string _target;
        private static readonly object _lock = new object();

        public static TextToSpeech.TextToSpeechClient Create(string host, int port)
        {
            // For example, host "localhost" and port 50051 give the target "localhost:50051".
            string target = string.Format("{0}:{1}", host, port);
            return Create(target);
        }

        public static TextToSpeech.TextToSpeechClient Create(string target)
        {
            Channel oldChannel = null;

            lock (_lock)
            {
                // Targets are compared without regard to case, so "LocalHost:50051" reuses a
                // client made for "localhost:50051".
                if (_channel != null && _clientInstance != null &&
                    string.Equals(_target, target, StringComparison.OrdinalIgnoreCase))
                {
                    return _clientInstance;
                }

                if (_channel != null &&
                    !string.Equals(_target, target, StringComparison.OrdinalIgnoreCase))
                {
                    oldChannel = _channel;
                    _channel = null;
                    _clientInstance = null;
                    _target = null;
                }
            }

            // The shutdown runs outside the lock, so other callers are not blocked while it waits
            // up to two seconds. A timeout or an error here is ignored.
            if (oldChannel != null)
            {
                try
                {
                    oldChannel.ShutdownAsync().Wait(TimeSpan.FromSeconds(2));
                }
                catch
                {
                }
            }

            lock (_lock)
            {
                // Another thread may have created a channel for this target during the shutdown
                // wait. In that case its client is returned instead of building a second one.
                if (_channel != null &&
                    string.Equals(_target, target, StringComparison.OrdinalIgnoreCase))
                {
                    return _clientInstance;
                }

                _channel = new Channel(target, ChannelCredentials.Insecure);
                _target = target;
                _clientInstance = new TextToSpeech.TextToSpeechClient(_channel);
                return _clientInstance;
            }
        }

        /// <summary>
        /// Afterwards, Create builds a new channel.
        /// </summary>
        public static void Shutdown()
        {
            Channel channel;

            lock (_lock)
            {
                channel = _channel;
                _channel = null;
                _clientInstance = null;
                _target = null;
            }

            if (channel != null)
            {
                try
                {
                    channel.ShutdownAsync().Wait(TimeSpan.FromSeconds(5));
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
