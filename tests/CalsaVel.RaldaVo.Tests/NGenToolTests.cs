/*
 * Tests NGenTool in two ways: through its entry point with console output captured, and through an
 * instance whose private ngen path is set by reflection to the NGen.Program assembly. The install
 * fact reads NativeImages.txt beside that assembly to see what was installed and removed.
 */
using System;
using System.IO;
using System.Reflection;
using CalsaVel.RaldaVo;
using Xunit;

namespace CalsaVel.RaldaVo.Tests
{
	public class NGenToolTests
	{
		/// <summary>
		/// Runs the assembly's Main with the given arguments and returns what it printed.
		/// Console.Out is restored in finally even if Main throws.
		/// </summary>
		private static string RunMain(params string[] args)
		{
			TextWriter old = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				typeof(NGenTool).Assembly.EntryPoint.Invoke(null, new object[] { args });
			}
			finally
			{
				Console.SetOut(old);
			}
			return output.ToString();
		}

		private static string NGenStandIn
		{
			get { return typeof(NGen.Program).Assembly.Location; }
		}

		private static void UseNGen(NGenTool tool, string path)
		{
			// Sets the private field myNgenPath so that the tool uses the given executable path.
			typeof(NGenTool).GetField("myNgenPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tool, path);
		}

		[Fact]
		public void HelpPrintsTheUsageText()
		{
			string output = RunMain("-help");
			Assert.Contains("Usage: NGenTool", output);
			Assert.Contains("-uninstall", output);
		}

		[Fact]
		public void InvalidOptionPrintsTheMessageAndTheUsage()
		{
			string output = RunMain("-{x}");
			Assert.Contains("Invalid command line option: '-{x}'", output);
			Assert.Contains("Usage: NGenTool", output);
		}

		[Fact]
		public void MissingNGenIsReported()
		{
			string runtimeDir = Path.GetDirectoryName(typeof(int).Assembly.Location);
			// This fact relies on ngen.exe being absent from the runtime folder.
			Assert.False(File.Exists(Path.Combine(runtimeDir, "ngen.exe")));
			string output = RunMain("-install");
			Assert.Contains("Failed to locate ngen.exe", output);
			Assert.Contains("Usage: NGenTool", output);
		}

		[Fact]
		public void InstallsAndUninstallsTheAssembliesOfTheList()
		{
			string dir = Path.Combine(Path.GetTempPath(), "ngentool-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string asm = Path.Combine(dir, "Target.dll");
			File.Copy(typeof(NGenTool).Assembly.Location, asm);
			string list = Path.Combine(dir, "ngen.xml");
			// Target.dll is listed twice, once by full name, and Missing.dll does not exist. Even
			// so, the store must hold a single full name after the install.
			File.WriteAllText(list, "<NGenTool><Assembly>Target.dll</Assembly><Assembly useFullName=\"true\">Target.dll</Assembly><Assembly>Missing.dll</Assembly></NGenTool>");
			string store = Path.Combine(Path.GetDirectoryName(NGenStandIn), "NativeImages.txt");
			// The store is deleted first so that its lines come only from this run.
			File.Delete(store);
			string fullName = AssemblyName.GetAssemblyName(asm).FullName;

			using (NGenTool tool = new NGenTool())
			{
				UseNGen(tool, NGenStandIn);
				tool.ProcessConfiguration(list);
			}
			Assert.Equal(new[] { fullName }, File.ReadAllLines(store));

			using (NGenTool tool = new NGenTool())
			{
				UseNGen(tool, NGenStandIn);
				// Delete mode on the same list must leave the store empty.
				tool.DeleteMode = true;
				tool.ProcessConfiguration(list);
			}
			Assert.Empty(File.ReadAllLines(store));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void PrintShowsTheCommandWithoutRunningIt()
		{
			string asm = typeof(NGenTool).Assembly.Location;
			TextWriter old = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				using (NGenTool tool = new NGenTool())
				{
					UseNGen(tool, "/nowhere/ngen.exe");
					tool.PrintMode = true;
					tool.DeleteMode = true;
					tool.DebugMode = true;
					tool.ProcessAssembly(Path.GetDirectoryName(asm), asm);
				}
			}
			finally
			{
				Console.SetOut(old);
			}
			// Print mode writes the quoted ngen path, then -nologo, the -delete and -debug
			// switches, and the quoted assembly path.
			Assert.Equal("\"/nowhere/ngen.exe\" -nologo -delete -debug \"" + asm + "\"", output.ToString().Trim());
		}
	}
}
