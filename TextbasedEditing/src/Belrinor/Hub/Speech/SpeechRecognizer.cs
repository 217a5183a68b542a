using System;
using System.Threading.Tasks;
using System.Threading;
using STTClient.Model;
using Microsoft.AspNetCore.SignalR.Client;


namespace Belrinor.Hub.Speech
{
    /// <summary>
    /// SignalR client for the speech hub. It sends audio and raises events for the results the hub
    /// pushes back. Use it in this order: construct, Connect, StartContinuousRecognitionAsync, then
    /// SendAudio.
    /// </summary>
    public class SpeechRecognizer : IDisposable
    {
        #region Members
        private bool disposed;

        /// <summary>
        /// The signal r connection to the Hub.
        /// </summary>
        private HubConnection connection;
        private ProductConfig productConfig;

        #endregion
        #region Public Events
        public event Action<SpeechRecognitionCanceledResult> Canceled;
        public event Action SessionStarted;
        public event Action SessionStopped;
        public event Action<SpeechRecognitionResult> Recognizing;
        public event Action<SpeechRecognitionResult> Recognized;
        #endregion
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="SpeechRecognizer"/> class.
        /// </summary>
        /// <param name="recognizerConfig">Configuration data that is required to use the SpeechRecognizer client.</param>
        /// <param name="productConfig">Configuration data that anonymously tracks the product and version using this SpeechRecognizer client.</param>
        /// <param name="token">The access token required to access the Vegas Hub services.</param>
        public SpeechRecognizer(SpeechRecognizerConfig recognizerConfig, ProductConfig productConfig, string token)
        {
            // If any check below fails, construction throws and the caller gets no instance.
            try
            {
             
                if (recognizerConfig is null)
                {
                    throw new ArgumentNullException(nameof(recognizerConfig));
                }
                if (string.IsNullOrEmpty(recognizerConfig.HubUrl))
                {
                    throw new ArgumentException(nameof(recognizerConfig.HubUrl));
                }
                if (string.IsNullOrEmpty(recognizerConfig.ProductKey))
                {
                    throw new ArgumentException(nameof(recognizerConfig.ProductKey));
                }
                if (productConfig is null)
                {
                    throw new ArgumentNullException(nameof(productConfig));
                }
                if (string.IsNullOrEmpty(productConfig.MajorVersion))
                {
                    throw new ArgumentException(nameof(productConfig.MajorVersion));
                }
                if (string.IsNullOrEmpty(productConfig.MinorVersion))
                {
                    throw new ArgumentException(nameof(productConfig.MinorVersion));
                }
                if (string.IsNullOrEmpty(productConfig.PatchVersion))
                {
                    throw new ArgumentException(nameof(productConfig.PatchVersion));
                }
                if (string.IsNullOrEmpty(token))
                {
                    throw new ArgumentException(nameof(token));
                }

                this.productConfig = productConfig;

                connection = new HubConnectionBuilder()
               .WithUrl(url: recognizerConfig.HubUrl, configureHttpConnection: options =>
               {
                   // The token is captured once here, so every connect attempt presents this same
                   // value.
                   options.AccessTokenProvider = () => Task.FromResult(token);
                   // Only WebSockets is allowed, with no fallback to other transports.
                   options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets;
                   options.Headers.Add("ProductKey", recognizerConfig.ProductKey);
               })
               .Build();

                // Handlers are registered before Connect so that messages arriving right after
                // start reach the events. Subscribers that update UI must marshal to the UI thread
                // themselves.
                connection.On(methodName: "Canceled", (Action<SpeechRecognitionCanceledResult>)((speechRecognitionCanceledResult) =>
               {
                   Canceled?.Invoke(speechRecognitionCanceledResult);
               }));

                connection.On(methodName: "SessionStarted", () =>
                {
                    SessionStarted?.Invoke();
                });

                connection.On(methodName: "SessionStopped", () =>
                {
                    SessionStopped?.Invoke();
                });

                connection.On(methodName: "Recognizing", (Action<SpeechRecognitionResult>)((speechRecognitionResult) =>
                {
                    Recognizing?.Invoke(speechRecognitionResult);
                }));

                connection.On(methodName: "Recognized", (Action<SpeechRecognitionResult>)((speechRecognitionResult) =>
                {
                    Recognized?.Invoke(speechRecognitionResult);
                }));
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region Public Members

        /// <summary>
        /// Checks the state of the SignalR connection.
        /// </summary> 
        /// <returns>The <see cref="ConnectionState"/> of the SignalR connection.</returns>
        /// <exception cref="NotImplementedException">This State is not implemented on this connection</exception>
        public ConnectionState GetConnectionState()
        {
            // Without a connection this reports Disconnected instead of throwing.
            if (connection is null)
            {
                return ConnectionState.Disconnected;
            }
            switch (connection.State)
            {
                case Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected:
                    return ConnectionState.Connected;
                case Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connecting:
                    return ConnectionState.Connecting;
                case Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Disconnected:
                    return ConnectionState.Disconnected;
                case Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Reconnecting:
                    return ConnectionState.Reconnecting;
                // Any state outside the four above throws rather than being mapped.
                default:
                    throw new NotImplementedException("Unrecognized connection.State value.");
            }
        }

        /// <summary>
        /// Connects to signalR hub. This is an asynchronous method.
        /// </summary>
        /// <param name="token">A cancellation token for the jobs.</param>
        /// <returns>
        /// <see cref="Task"/>
        /// </returns>
        /// <exception cref="Exception">Connecting the hub failed.</exception>
        public async Task<ConnectionState> Connect(CancellationToken token)
        {
            try
            {
                // Every failure, including cancellation through token, is rethrown wrapped as
                // "Error Connecting".
                await connection.StartAsync(token);
                return GetConnectionState();
            }
            catch (Exception e)
            {
                throw new Exception("Error Connecting", e);
            }
        }


        /// <summary>
        /// Subscribes the signalR hub listeners to outputs. This is an asynchronous method.
        /// </summary>
        /// <param name="audioConfig">The audio configuration.</param>
        /// <returns>
        /// <see cref="Task"/>
        /// </returns>
        public async Task StartContinuousRecognitionAsync(STTAudioConfig audioConfig)
        {
            try
            {
                if (audioConfig is null)
                {
                    throw new ArgumentNullException(nameof(audioConfig));
                }
                if (audioConfig.Format is null)
                {
                    throw new ArgumentNullException(nameof(audioConfig.Format));
                }
                // Hub method names and argument order must match the server. A null audioConfig or
                // Format sends nothing, and the error reaches the caller.
                await connection.SendAsync(methodName: "StartSpeechRecognition", audioConfig, productConfig);
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Unsubscribes from signalR hub listeners. This is an asynchronous method.
        /// </summary>
        /// <returns>
        /// <see cref="Task"/>
        /// </returns>
        public async Task StopContinuousRecognitionAsync()
        {
            try
            {
                await connection.SendAsync(methodName: "StopSpeechRecognition");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends the audio. This is an asynchronous method.
        /// </summary>
        /// <param name="audioBuffer">The audio buffer.</param>
        /// <returns>
        /// <see cref="Task"/> 
        /// </returns>
        public async Task SendAudio(byte[] audioBuffer)
        {
            try
            {
                if (audioBuffer is null)
                {
                    throw new ArgumentNullException(nameof(audioBuffer));
                }
                // A null buffer sends nothing, and send failures reach the caller.
                await connection.SendAsync(methodName: "SendAudio", audioBuffer);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    try
                    {
                        // Stop is sent while the connection is still open, and the connection is
                        // disposed after that. Both calls block the calling thread.
                        StopContinuousRecognitionAsync().GetAwaiter().GetResult();
                        connection?.DisposeAsync().GetAwaiter().GetResult();
                    }
                    catch (Exception)
                    {
                    }
                }
                // The flag is set even when disposing is false, so any later call does nothing.
                disposed = true;
            }
        }

        ~SpeechRecognizer()
        {
            // The finalizer path leaves the connection untouched. Only Dispose() stops and closes
            // it.
            Dispose(disposing: false);
        }

    }
}
