// Stand-in for the .NET Framework's ngen.exe: keeps a list of "installed native images"
// (NativeImages.txt beside this program) instead of compiling them. Takes the arguments
// NGenTool passes: [-nologo] [-delete] [-debug] "assembly path or display name".
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace NGen
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool delete = false, debug = false, logo = true;
			string target = null;
			foreach (string arg in args)
			{
				switch (arg.ToLowerInvariant())
				{
					case "-nologo": logo = false; break;
					case "-delete": delete = true; break;
					case "-debug": debug = true; break;
					default: target = arg; break;
				}
			}
			if (logo)
				Console.WriteLine("Native image generator (stand-in)");
			if (target == null)
			{
				Console.WriteLine("Error: no assembly given.");
				return 1;
			}

			// A path must name an existing file; anything else is taken as a display name.
			string name = target;
			if (target.IndexOfAny(new[] { '/', '\\' }) >= 0)
			{
				if (!File.Exists(target))
				{
					Console.WriteLine("Error: the file '{0}' was not found.", target);
					return 1;
				}
				name = AssemblyName.GetAssemblyName(target).FullName;
			}

			string store = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "NativeImages.txt");
			List<string> images = new List<string>(File.Exists(store) ? File.ReadAllLines(store) : new string[0]);
			string entry = debug ? name + " (debug)" : name;
			if (delete)
			{
				images.RemoveAll(i => i == name || i == name + " (debug)");
				Console.WriteLine("Uninstalling assembly {0}", name);
			}
			else
			{
				if (!images.Contains(entry))
					images.Add(entry);
				Console.WriteLine("Installing assembly {0}", entry);
			}
			File.WriteAllLines(store, images.ToArray());
			return 0;
		}
	}
}
