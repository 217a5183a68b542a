// Stands in for: the host application's extension loader: it loads module assemblies, creates each
// ICustomCommandModule, hands it the Vegas object and collects the commands it offers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CalsaVel.Vegas;

namespace Host
{
    public class ModuleLoader
    {
        private readonly Vegas myVegas;
        public readonly List<ICustomCommandModule> Modules = new List<ICustomCommandModule>();
        public readonly List<CustomCommand> Commands = new List<CustomCommand>();
        public readonly List<string> Errors = new List<string>();
        // the module folders, where the assemblies the modules use are found too
        private readonly List<string> myFolders = new List<string>();

        public ModuleLoader(Vegas vegas)
        {
            myVegas = vegas;
        }

        /// <summary>Loads every module assembly (*.dll) of a folder.</summary>
        public void LoadFolder(string folder)
        {
            if (!Directory.Exists(folder))
                return;
            if (myFolders.Count == 0)
                AppDomain.CurrentDomain.AssemblyResolve += ResolveFromModuleFolders;
            myFolders.Add(folder);
            foreach (string path in Directory.GetFiles(folder, "*.dll").OrderBy(p => p, StringComparer.Ordinal))
                LoadAssembly(path);
        }

        private Assembly ResolveFromModuleFolders(object sender, ResolveEventArgs args)
        {
            string file = new AssemblyName(args.Name).Name + ".dll";
            foreach (string folder in myFolders)
                if (File.Exists(Path.Combine(folder, file)))
                    return Assembly.LoadFrom(Path.Combine(folder, file));
            return null;
        }

        /// <summary>Loads one assembly and starts the modules it holds.</summary>
        public void LoadAssembly(string path)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(path);
            }
            catch (BadImageFormatException)
            {
                // a native library (such as gRPC's beside the host) is no module
                return;
            }
            catch (Exception ex)
            {
                Errors.Add(path + ": " + ex.Message);
                return;
            }
            LoadModules(assembly);
        }

        public void LoadModules(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types)
            {
                try
                {
                    // a module is known by its interfaces, which load even where its fields cannot (WPF on Mono)
                    if (!type.IsClass || type.IsAbstract || type.GetInterface(typeof(ICustomCommandModule).FullName) == null ||
                        type.GetConstructor(Type.EmptyTypes) == null || Modules.Any(m => m.GetType() == type))
                        continue;
                    ICustomCommandModule module = (ICustomCommandModule)Activator.CreateInstance(type);
                    module.InitializeModule(myVegas);
                    Modules.Add(module);
                    ICollection commands = module.GetCustomCommands();
                    if (commands != null)
                        foreach (object command in commands)
                            if (command is CustomCommand)
                                Commands.Add((CustomCommand)command);
                }
                catch (Exception ex)
                {
                    Errors.Add(type.FullName + ": " + (ex.InnerException ?? ex).Message);
                }
            }
        }

        /// <summary>The command of that name (the name it was created with), or null.</summary>
        public CustomCommand Find(string name)
        {
            return Commands.FirstOrDefault(c => c.Name == name);
        }
    }
}
