// Stands in for: the host application's start. It builds the engine, the scripting API's Vegas object over
// it and the main window, loads the modules (module assemblies in its own folder and its Modules folder, and
// those named with --module), opens the files named on its command line (projects, or media into the media
// pool) and, given a command name, invokes that command once the window is shown.
//   Host.exe [--module <assembly.dll>]... [<file>]... [<CommandName>]
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.Vegas;
using Host.Engine;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // the host's colour scheme preference (Host.exe.config) picks the scheme of the skinned screens
            bool customColors;
            Skins.UsingCustomColors = bool.TryParse(ConfigurationManager.AppSettings["UseCustomColors"], out customColors) && customColors;

            HostEngine engine = new HostEngine();
            Vegas vegas = new Vegas(engine.COM);
            engine.Vegas = vegas;
            MainForm window = new MainForm(engine);
            engine.Window = window;

            ModuleLoader loader = new ModuleLoader(vegas);
            string commandName = null;
            List<string> files = new List<string>();
            List<string> modules = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--module" && i + 1 < args.Length)
                    modules.Add(args[++i]);
                else if (File.Exists(args[i]))
                    files.Add(args[i]);
                else
                    commandName = args[i];
            }

            string home = AppDomain.CurrentDomain.BaseDirectory;
            loader.LoadFolder(home);
            loader.LoadFolder(Path.Combine(home, "Modules"));
            foreach (string module in modules)
                loader.LoadAssembly(Path.GetFullPath(module));
            foreach (string error in loader.Errors)
                engine.LogEvent("Module: " + error);

            foreach (string file in files)
                if (engine.OpenFile(Path.GetFullPath(file)) != 0)
                    engine.LogEvent("Cannot open " + file);

            window.SetCommands(loader.Commands);
            window.ProjectChanged();
            vegas.FireEvent(VegasEventID.AppInitialized, null);

            if (commandName != null)
            {
                window.Shown += delegate
                {
                    CustomCommand command = loader.Find(commandName);
                    if (command == null)
                        window.ShowError("No command named " + commandName, null);
                    else
                        window.BeginInvoke(new Action(() => window.RunCommand(command)));
                };
            }
            Application.Run(window);
            return 0;
        }
    }
}
