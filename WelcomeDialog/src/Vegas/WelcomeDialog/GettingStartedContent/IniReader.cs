/*
 * Reads string values from an INI-format file through the Windows GetPrivateProfileString
 * function, using the file path fixed at construction.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace CalsaVel.Vegas.WelcomeDialog.GettingStartedContent
{
    public class IniReader
    {
        public IniReader(string filename) { m_filename = filename; }
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder result, int maxSize, string filename);
        /// <summary>
        /// Reads into a 1024-character buffer, so longer entries come back cut short; the returned
        /// character count is ignored.
        /// </summary>
        public string GetValueOrDefault(string section, string key, string defaultValue) { var s = new StringBuilder(1024); GetPrivateProfileString(section, key, defaultValue, s, 1024, m_filename); return s.ToString(); }
        public string GetValue(string section, string key) { return GetValueOrDefault(section, key, null); }
        private string m_filename;
    }
}
