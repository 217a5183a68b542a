/*
 * Holds static state for a running script: Host stores the application and SetArgs stores the raw
 * and parsed arguments, the file path and the XML settings. Read-only properties expose these
 * values, and Name and Directory are derived from the stored path.
 */
using System.IO;
using System.Xml;

namespace CalsaVel.Vegas
{
    public class Script
    {
        internal static void Host(Vegas app)
        {
            Script.m_App = app;
        }

        static Vegas m_App;
        public static Vegas Application { get { return Script.m_App; } }

        /// <summary>
        /// Replaces all four values together, so a later call overwrites everything set earlier.
        /// </summary>
        internal static void SetArgs(string szRaw, ScriptArgs args, string szFile, XmlDocument xmlSettings)
        {
            Script.m_szScriptArgs = szRaw; Script.m_ScriptArgs = args; Script.m_szFile = szFile; Script.m_xmlSettings = xmlSettings;
        }

        static ScriptArgs m_ScriptArgs;
        static string m_szScriptArgs;
        static string m_szFile;
        static XmlDocument m_xmlSettings;

        public static string File { get { return Script.m_szFile; } }
        public static string RawArgs { get { return Script.m_szScriptArgs; } }
        public static ScriptArgs Args { get { return Script.m_ScriptArgs; } }
        public static XmlDocument Settings { get { return Script.m_xmlSettings; } }

        public static string Name
        {
            get
            {
                if (Script.m_szFile == null) { return null; }
                // For a stored path "C:\Scripts\Render.cs", this yields "Render.cs", while
                // Directory yields "C:\Scripts".
                return Path.GetFileName(Script.m_szFile);
            }
        }
        
        public static string Directory
        {
            get
            {
                if (Script.m_szFile == null) { return null; }
                return Path.GetDirectoryName(Script.m_szFile);
            }
        }
    }
}
