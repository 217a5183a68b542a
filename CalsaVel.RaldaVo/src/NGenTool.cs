/*
 * Drives the .NET ngen.exe tool to install or uninstall native images for assemblies named on the
 * command line or listed in an XML configuration file. Main turns switches into public mode fields
 * and collects other arguments as targets, then Run finds ngen.exe beside the core runtime library
 * and sends each target either through ProcessConfiguration or straight to ProcessAssembly. Every
 * assembly ends in Perform, which builds the ngen argument line from the current mode fields and
 * prints or runs it. Messages go to the console and, when logging is on, also to an appended log
 * file, which Dispose closes.
 */
#region Using Directives

using Microsoft.Win32;

using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Xml;

#endregion

namespace CalsaVel.RaldaVo
{
  public class NGenTool : IDisposable
  {
    public bool DeleteMode = false;
    public bool ForceMode = false;
    public bool DebugMode = false;
    public bool DebugOptMode = false;
    public bool ProfilerMode = false;
    public bool SupressErrorMode = true;
    public bool PrintMode = false;  
    public bool VerboseMode = false;
    public bool HelpMode = false;
    
    /// <summary>
    /// Paths taken from non-switch command-line arguments; when it stays empty, Run adds ngen.xml
    /// from the tool's directory.
    /// </summary>
    public StringCollection Targets = new StringCollection();
    /// <summary>
    /// Set by Run, so Perform and the ProcessAssembly overloads need Run (or an explicit
    /// assignment) to have happened first.
    /// </summary>
    private string myNgenPath;
    private StreamWriter myLogWriter;

    [STAThread]
    static void Main(string[] args)
    {
      NGenTool theTool = new NGenTool();
      try
      {
        foreach (string arg in args)
        {
          // Switches may start with either '-' or '/' and are matched case-insensitively, so
          // "/Uninstall" and "-uninstall" are the same.
          if (arg.StartsWith("-") || arg.StartsWith("/"))
          {
            switch (arg.Substring(1).ToLower())
            {
              case "install"   : theTool.DeleteMode         = false; break;
              case "uninstall" : theTool.DeleteMode         = true ; break;
              case "reinstall" : theTool.ForceMode          = true ; break;
              case "debug"     : theTool.DebugMode          = true ; break;
              case "verbose"   : theTool.VerboseMode        = true ; break;
              case "print"     : theTool.PrintMode          = true ; break;
              case "showerrors": theTool.SupressErrorMode   = false; break;
              // Setting LogMode opens the log file at once, during parsing, so messages from later
              // options and from Run are logged too.
              case "log"       : theTool.LogMode            = true ; break;
              case "help"      :
              case "?"         : theTool.HelpMode           = true ; break;
              // BugOut throws, so an unknown switch aborts parsing and lands in the catch below,
              // which prints the exception and the usage text.
              default          : theTool.BugOut ("Invalid command line option: '{0}'", arg); break;
            }
          }
          else
          {
            theTool.Targets.Add(arg);
          }
        }

        theTool.Run();
      }
      catch (Exception e)
      {
        theTool.Inform("{0}", e.ToString());
        theTool.Inform("");
        theTool.PrintUsage();
      }
      finally
      {
        theTool.Dispose();
      }
    }

    /// <summary>
    /// Reports a fatal problem by throwing an ApplicationException with the formatted message, so
    /// callers need no return check.
    /// </summary>
    public void BugOut(string fmt, params object[] objz)
    {
      throw new ApplicationException(string.Format(fmt, objz));
    }

    /// <summary>
    /// fmt is passed as a composite format string to both writers, so the console and the log get
    /// the same text.
    /// </summary>
    public void Inform(string fmt, params object[] objz)
    {
      Console.WriteLine(fmt, objz);
      if (myLogWriter != null)
      {
        myLogWriter.WriteLine(fmt, objz);
      }
    }

    /// <summary>
    /// Same as Inform but without the trailing newline, for text such as captured tool output that
    /// already ends in one.
    /// </summary>
    public void InformNL(string fmt, params object[] objz)
    {
      Console.Write(fmt, objz);
      if (myLogWriter != null)
      {
        myLogWriter.Write(fmt, objz);
      }
    }

    /// <summary>
    /// Reads strings from the "NGenTool" resource set embedded in this assembly; PrintUsage takes
    /// its text from here.
    /// </summary>
    protected static ResourceManager theResourceManager = new ResourceManager(
      "NGenTool", Assembly.GetExecutingAssembly());

    /// <summary>
    /// <para>LRZ: Looks up a localized resource of type System.String.</para>
    /// </summary>
    protected static string LRZ(string rezName)
    {
      return theResourceManager.GetString(
        rezName, Thread.CurrentThread.CurrentCulture);
    }

    public void PrintUsage()
    {
      Inform(LRZ("usage"));
    }

    public bool LogMode
    {
      get
      {
        return myLogWriter != null;
      }
      // Only a true value does anything: it opens the log if none is open, and false never closes
      // an open log.
      set
      {
        if (value && myLogWriter == null)
        {
          CreateLogFile();
        }
      }
    }

    public void Run()
    {
      if (HelpMode)
      {
        PrintUsage();
        return;
      }

      string toolDir    = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    
      // ngen.exe is expected in the directory of the assembly that defines Int32, which is the
      // running runtime's install directory.
      Assembly runtime  = typeof(System.Int32).Assembly;
      string runtimeDir = Path.GetDirectoryName(runtime.Location);
      myNgenPath = Path.Combine(runtimeDir, "ngen.exe");

      if (!File.Exists(myNgenPath))
      {
        BugOut("Failed to locate ngen.exe");
      }

      if (Targets.Count == 0)
      {
        string configFile = Path.Combine(toolDir, "ngen.xml");
        Targets.Add(configFile);
      }

      foreach (string target in Targets)
      {
        // The extension is lowercased first, so "Setup.XML" is also read as a configuration file
        // rather than an assembly.
        if (ExtensionXML == Path.GetExtension(target).ToLower())
        {
            ProcessConfiguration(target);
        }
        else
        {
            ProcessAssembly(toolDir, target);
        }
      }
    }

    public void Dispose()
    {
      if (myLogWriter != null)
      {
        myLogWriter.Close();
        myLogWriter = null;
      }
    }

    public void CreateLogFile()
    {
        string toolDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      string logFile = Path.Combine(toolDir, "NGenTool.log");
      // The true argument appends, so each run adds a blank line and a timestamped header below
      // earlier runs' output.
      myLogWriter = new StreamWriter(logFile, true);
      myLogWriter.WriteLine("");
      myLogWriter.WriteLine("NGenTool Log: {0}", DateTime.Now);
      myLogWriter.WriteLine("");
    }

    public void ProcessConfiguration(string configFile)
    {
      configFile = Path.GetFullPath(configFile);
      // A missing file is only reported; execution goes on to the load attempt, whose failure is
      // reported again.
      if (!File.Exists(configFile))
      {
        Inform("Configuration file not found: {0}", configFile);
      }

      string configDir = Path.GetDirectoryName(configFile);

      XmlDocument doc = new XmlDocument();
      try
      {
        doc.Load(configFile);
      }
      catch (Exception e)
      {
        Inform("Error loading configuration file:\n{0}", e.Message);
      }

      foreach (XmlElement assemblyElement in doc.SelectNodes("/NGenTool/Assembly"))
      {
        bool useFullName = false;
        try
        {
          // A missing attribute gives an empty string and a bad value fails to parse; both throw
          // and are caught, leaving useFullName false.
          useFullName = bool.Parse(assemblyElement.GetAttribute("useFullName"));
        }
        catch
        {
        };

        string asmPath = assemblyElement.InnerText;
        if (!Path.IsPathRooted(asmPath))
        {
          // Relative entries resolve against the configuration file's directory, which is also
          // ngen's working directory.
          asmPath = Path.Combine(configDir, asmPath);
        }
        ProcessAssembly(configDir, asmPath, useFullName);
      }
    }

    public void ProcessAssembly(string workingDir, string asm)
    {
        ProcessAssembly(workingDir, asm, false);
    }

    public void ProcessAssembly(string workingDir, string asm, bool useFullName)
    {
      asm = Path.GetFullPath(asm);
      if (!File.Exists(asm))
      {
        Inform("Assembly does not exist: '{0}'", asm);
        return;
      }
      if (useFullName)
      {
        try
        {
          asm = AssemblyName.GetAssemblyName(asm).FullName;
        }
        catch
        {
          Inform("Failed to get the full name of assembly: '{0}'", asm);
          return;
        }
      }

      // Reinstall runs an uninstall followed by an install. DeleteMode is left false afterwards,
      // so /reinstall with /uninstall still ends by installing each target.
      if (ForceMode)
      {
        DeleteMode = true;
        Perform(workingDir, asm);
        DeleteMode = false;
        Perform(workingDir, asm);
      }
      else
      {
        Perform(workingDir, asm);
      }
    }
 
    private void Perform(
      string       workingDir, 
      string       asmName)
    {
      // With DeleteMode and DebugMode both set and asm "C:\a.dll", the arguments are: -nologo
      // -delete -debug "C:\a.dll".
      StringBuilder args = new StringBuilder();

      args.Append("-nologo");

      if (DeleteMode)
      {
        args.Append(" -delete");
      }

      if (DebugMode)
      {
        args.Append(" -debug");
      }

      args.Append(' ');
      args.Append('"');
      args.Append(asmName);
      args.Append('"');

      // Print mode only shows the command and never runs it; verbose mode shows it and then runs
      // it.
      if (PrintMode || VerboseMode)
      {
        StringBuilder line = new StringBuilder();
        line.Append('"');
        line.Append(myNgenPath);
        line.Append('"');
        line.Append(' ');
        line.Append(args);

        Inform(line.ToString());
      }

      if (!PrintMode)
      {
        ProcessStartInfo psi   = new ProcessStartInfo();
        psi.FileName               = myNgenPath;
        psi.Arguments              = args.ToString();
        psi.UseShellExecute        = false;
        psi.WorkingDirectory       = workingDir;
        psi.RedirectStandardOutput = true;

        Process p = Process.Start(psi);
        // Reading all redirected output before WaitForExit keeps ngen from blocking on a full
        // output pipe.
        string  s = p.StandardOutput.ReadToEnd();

        // Under the default suppression, any output that begins with "Error:" is dropped entirely;
        // /showerrors prints it.
        if (!SupressErrorMode || !s.StartsWith("Error:"))
        {
          InformNL(s);
        }
        p.WaitForExit();
      }

      if (VerboseMode)
      {
        Inform("");
      }
    }

    #region CONSTANTS
    private const string ExtensionXML   = ".xml";
    #endregion
  }
}
