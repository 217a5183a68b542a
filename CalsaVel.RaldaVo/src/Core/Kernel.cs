using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.Kernel
{
	/// <summary>
	/// The shared localized strings of the device modules, in the UI language set by LCID.
	/// A missing key gives the key itself.
	/// </summary>
	public class ResourceFactory
	{
		private static ResourceFactory theInstance;
		private readonly ResourceManager myResources = new ResourceManager("CalsaVel.RaldaVo.Kernel.Strings", typeof(ResourceFactory).Assembly);
		private CultureInfo myCulture = CultureInfo.CurrentUICulture;

		public static ResourceFactory GetInstance()
		{
			if (theInstance == null)
				theInstance = new ResourceFactory();
			return theInstance;
		}

		/// <summary>
		/// Marks text that is deliberately not translated (diagnostics).
		/// </summary>
		public static string UT(string text)
		{
			return text;
		}

		public int LCID
		{
			get { return myCulture.LCID; }
			set { myCulture = CultureInfo.GetCultureInfo(value); }
		}

		public void LocalizeThread()
		{
			Thread.CurrentThread.CurrentUICulture = myCulture;
		}

		public string GetString(string key)
		{
			string text = null;
			try
			{
				text = myResources.GetString(key, myCulture);
			}
			catch (MissingManifestResourceException)
			{
			}
			return text ?? key;
		}

		public string GetString(string key, object arg)
		{
			return String.Format(GetString(key), arg);
		}
	}

	public enum ConfigAffinity
	{
		PerUser,
		Common,
	}

	public interface IConfigMgr
	{
		string GetConfigDir(ConfigAffinity affinity);
		void PushToPermanentStorage();
	}

	/// <summary>
	/// Configuration repositories by ID, each a per-user and a common folder.
	/// </summary>
	public static class ConfigMgrFactory
	{
		private class ConfigMgr : IConfigMgr
		{
			public string CommonDir;
			public string LocalDir;

			public string GetConfigDir(ConfigAffinity affinity)
			{
				return affinity == ConfigAffinity.PerUser ? LocalDir : CommonDir;
			}

			// Every Save writes its file at once, so nothing is pending here.
			public void PushToPermanentStorage()
			{
			}
		}

		private static readonly Dictionary<string, ConfigMgr> theRepositories = new Dictionary<string, ConfigMgr>();

		public static void InitializeRepository(string id, string commonDataPath, string localDataPath, bool reset)
		{
			ConfigMgr mgr = new ConfigMgr { CommonDir = Path.Combine(commonDataPath, id), LocalDir = Path.Combine(localDataPath, id) };
			if (reset && Directory.Exists(mgr.LocalDir))
				Directory.Delete(mgr.LocalDir, true);
			Directory.CreateDirectory(mgr.LocalDir);
			theRepositories[id] = mgr;
		}

		public static IConfigMgr GetInstance(string id)
		{
			ConfigMgr mgr;
			if (!theRepositories.TryGetValue(id, out mgr))
				throw new InvalidOperationException(String.Format("Configuration repository '{0}' is not initialized.", id));
			return mgr;
		}
	}

	/// <summary>
	/// State kept between sessions: a class's public properties as XML under its ConfigDataKey.
	/// </summary>
	public abstract class PersistentState
	{
		private ConfigAffinity myAffinity = ConfigAffinity.PerUser;

		protected abstract string ConfigDataKey { get; }

		private static string FilePath(IConfigMgr configMgr, ConfigAffinity affinity, string key)
		{
			return Path.Combine(configMgr.GetConfigDir(affinity), key + ".xml");
		}

		/// <summary>
		/// The saved state, or a new default one when none was saved or it cannot be read.
		/// </summary>
		public static PersistentState Load(IConfigMgr configMgr, ConfigAffinity affinity, Type type, string key)
		{
			PersistentState state = null;
			string path = FilePath(configMgr, affinity, key);
			if (File.Exists(path))
			{
				try
				{
					using (FileStream stream = File.OpenRead(path))
						state = (PersistentState)new XmlSerializer(type).Deserialize(stream);
				}
				catch (InvalidOperationException)
				{
				}
			}
			if (state == null)
				state = (PersistentState)Activator.CreateInstance(type);
			state.myAffinity = affinity;
			return state;
		}

		public void Save(IConfigMgr configMgr)
		{
			string path = FilePath(configMgr, myAffinity, ConfigDataKey);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = File.Create(path))
				new XmlSerializer(GetType()).Serialize(stream, this);
		}
	}

	/// <summary>
	/// A working folder (capture or image folder) of the user.
	/// </summary>
	[Serializable]
	public class WorkingDir
	{
		private readonly string myPath;

		public WorkingDir(string path)
		{
			myPath = path;
		}

		public override string ToString()
		{
			return myPath;
		}

		public override bool Equals(object obj)
		{
			WorkingDir other = obj as WorkingDir;
			return other != null && String.Equals(myPath, other.myPath, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return (myPath ?? String.Empty).ToLowerInvariant().GetHashCode();
		}
	}

	/// <summary>
	/// A dictionary that remembers the order in which keys were last set or read.
	/// </summary>
	public class LRUDictionary
	{
		private readonly IDictionary myTable;
		private readonly LinkedList<object> myOrder = new LinkedList<object>();

		public LRUDictionary(IDictionary table)
		{
			myTable = table;
			foreach (object key in table.Keys)
				myOrder.AddLast(key);
		}

		public object this[object key]
		{
			get
			{
				object value = myTable[key];
				if (value != null)
					Touch(key);
				return value;
			}
			set
			{
				myTable[key] = value;
				Touch(key);
			}
		}

		private void Touch(object key)
		{
			myOrder.Remove(key);
			myOrder.AddLast(key);
		}

		public int Count
		{
			get { return myTable.Count; }
		}

		public ICollection Values
		{
			get { return myTable.Values; }
		}

		public void Remove(object key)
		{
			myTable.Remove(key);
			myOrder.Remove(key);
		}

		public object GetOldestKey()
		{
			return myOrder.Count > 0 ? myOrder.First.Value : null;
		}

		public void Clear()
		{
			myTable.Clear();
			myOrder.Clear();
		}
	}

	/// <summary>
	/// The host's progress manager, which runs module workers with its status display.
	/// </summary>
	public interface IProgManHost
	{
		void StartWorker(Threading.ProgManWorkerBase worker);
	}
}

namespace CalsaVel.RaldaVo.Tools
{
	using System.Drawing;
	using System.Windows.Forms;

	public static class FileSystemUtils
	{
		public static void CreateDirectoryIfNeeded(string path)
		{
			if (!String.IsNullOrEmpty(path) && !Directory.Exists(path))
				Directory.CreateDirectory(path);
		}

		/// <summary>
		/// True when the file may be written: it does not exist, or the user agrees to replace it
		/// and it is not read-only.
		/// </summary>
		public static bool ValidateFileIsOverwritableWithUI(IWin32Window owner, string title, string path)
		{
			if (!File.Exists(path))
				return true;
			if ((File.GetAttributes(path) & FileAttributes.ReadOnly) != 0)
			{
				Dialogs.MessageBoxCustom.Show(owner, String.Format("'{0}' is read-only.", path), title, Dialogs.MessageBoxCustomButtons.OK, Dialogs.MessageBoxCustomIcon.Error);
				return false;
			}
			return Dialogs.MessageBoxCustom.Show(owner, String.Format("'{0}' already exists. Replace it?", path), title, Dialogs.MessageBoxCustomButtons.YesNo, Dialogs.MessageBoxCustomIcon.Question) == Dialogs.MessageBoxCustomResult.Yes;
		}
	}

	public static class StringHelpers
	{
		/// <summary>
		/// Text cut to fit the control's width, ending in "...".
		/// </summary>
		public static string TruncateString(string text, Control control)
		{
			if (String.IsNullOrEmpty(text))
				return text;
			int width = control.ClientSize.Width;
			if (TextRenderer.MeasureText(text, control.Font).Width <= width)
				return text;
			for (int len = text.Length - 1; len > 0; --len)
			{
				string cut = text.Substring(0, len) + "...";
				if (TextRenderer.MeasureText(cut, control.Font).Width <= width)
					return cut;
			}
			return "...";
		}

		/// <summary>
		/// A full path for comparing file names, case-folded where the file system ignores case
		/// (Windows), so the result still names the file elsewhere.
		/// </summary>
		public static string NormalizeFilePath(string path)
		{
			if (String.IsNullOrEmpty(path))
				return path;
			string full = Path.GetFullPath(path);
			return (Environment.OSVersion.Platform == PlatformID.Win32NT) ? full.ToLowerInvariant() : full;
		}

		/// <summary>
		/// The largest of minWidth and the widths of the strings drawn in the font.
		/// </summary>
		public static int MaxStringWidth(string[] strings, Graphics g, Font font, int minWidth)
		{
			int width = minWidth;
			foreach (string s in strings)
				width = Math.Max(width, (int)Math.Ceiling(g.MeasureString(s ?? String.Empty, font).Width));
			return width;
		}

		public static string NullTerminatedCharArrayToString(char[] chars)
		{
			if (chars == null)
				return String.Empty;
			int len = Array.IndexOf(chars, '\0');
			return new string(chars, 0, len < 0 ? chars.Length : len);
		}
	}

	public class Win32WindowWrapper : IWin32Window
	{
		private readonly IntPtr myHandle;

		public Win32WindowWrapper(IntPtr handle)
		{
			myHandle = handle;
		}

		public IntPtr Handle
		{
			get { return myHandle; }
		}
	}
}
