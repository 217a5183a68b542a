// Stands in for: the host application's text-to-speech window. The host starts its speech service on the port of
// its preference TextToSpeechServicePort (Host.exe.config) and hands 024's TextToSpeechControl that port and
// whether the service answers there; here the service (stubs/TtsServer) is started by hand. The control is shown
// in a dock view.
using System;
using System.Configuration;
using System.Net.Sockets;
using CalsaVel.Vegas;
using CalsaVel.Vegas.Ai;

namespace Host
{
    public static class TextToSpeechWindow
    {
        public const string Title = "Text to Speech";

        public static void Open(Vegas vegas)
        {
            if (vegas.ActivateDockView(Title))
                return;
            int port = int.Parse(ConfigurationManager.AppSettings["TextToSpeechServicePort"]);
            DockableControlWPF view = new DockableControlWPF(Title);
            view.SetWPFChild(new TextToSpeechControl(vegas, Answers(port), port));
            vegas.LoadDockView(view);
        }

        /// <summary>Whether the speech service takes a connection on the port of this machine.</summary>
        private static bool Answers(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                    return client.ConnectAsync("localhost", port).Wait(2000) && client.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
