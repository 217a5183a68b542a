using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;
using CalsaVel.Vegas.BelrinorHubIntegration;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    class VegasHubService
    {
        private static readonly string name = "Belrinor.Hub.ClientEnvironment.Service";
        private static readonly string subKey = "SOFTWARE\\BELRINOR\\Hub.ClientEnvironment.Service";

        private static readonly string valProgramPath = "ProgramPath";
        private static readonly string valProgramExe = "ServiceEXE";

        private static readonly string serviceName = "Belrinor.Hub.ClientEnvironment.WindowsService";
        public static string Path()
        {
            return ProgramPath() + ProgramEXE();
        }
        public static string ServicesName()
        {
            return serviceName;
        }
        public static bool IsRunning()
        {
            try
            {
                var processes = Process.GetProcessesByName(name);
                int processCount = processes.Count();
                return (processCount > 0 );
            }
            catch (Exception)
            {
            }
            return false;
        }

        private static string ProgramPath()
        {
            try
            {
                using (RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(subKey))
                {
                    if( baseKey != null)
                    {
                        object value = baseKey.GetValue(valProgramPath);
                        if ( value != null)
                        {
                            return value.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private static string ProgramEXE()
        {
            try
            {
                using (RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(subKey))
                {
                    if (baseKey != null)
                    {
                        object value = baseKey.GetValue(valProgramExe);
                        if (value != null)
                        {
                            return value.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static void Run()
        {
            try
            {
                if(IsRunning())
                {
                    return;
                }
                var programExe = ProgramEXE();
                var programPath = ProgramPath();
                if (!String.IsNullOrEmpty(programExe) && !String.IsNullOrEmpty(programPath))
                {
                    Process process = new Process();
                    process.StartInfo.FileName = programExe;
                    process.StartInfo.WorkingDirectory = programPath;
#if !DEBUG
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
#endif
                    process.Start();                 
                }
            }
            catch (Exception)
            {
            }
        }
        public static bool IsLoggedIn()
        {
 
            try
            {
                return HubIntegration.Authentication != null ? HubIntegration.Authentication.LoggedIn().Result : false;
            }
            catch (Exception)
            { 
            }
            return false;
        }

        public static void ShowServices()
        {
            System.Diagnostics.Process.Start("services.msc");
        }
    }
}
