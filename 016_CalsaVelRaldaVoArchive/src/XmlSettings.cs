using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CalsaVel.RaldaVo.Archive
{
	/// <summary>
	/// Named string settings kept in a small XML file (&lt;Settings&gt;&lt;Setting Name="..." Value="..."/&gt;...).
	/// </summary>
	public class XmlSettings
	{
		private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

		public XmlSettings(string settingsFile)
		{
			SettingsFile = settingsFile;
		}

		public string SettingsFile { get; private set; }

		public void Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(SettingsFile);
			m_values.Clear();
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("Setting"))
				m_values[e.GetAttribute("Name")] = e.GetAttribute("Value");
		}

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Settings");
			doc.AppendChild(root);
			foreach (KeyValuePair<string, string> pair in m_values)
			{
				XmlElement e = doc.CreateElement("Setting");
				e.SetAttribute("Name", pair.Key);
				e.SetAttribute("Value", pair.Value);
				root.AppendChild(e);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(SettingsFile)));
			doc.Save(SettingsFile);
		}

		public bool GetString(string name, ref string value)
		{
			string stored;
			if (!m_values.TryGetValue(name, out stored))
				return false;
			value = stored;
			return true;
		}

		public void SetString(string name, string value)
		{
			m_values[name] = value;
		}
	}
}
