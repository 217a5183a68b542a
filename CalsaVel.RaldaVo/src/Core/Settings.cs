/*
 * Keeps named preferences, each one registered by an Init call with a type, a mode bitmask and a
 * default. A dictionary gives lookup by name, and a parallel name list keeps registration order
 * for SetDefaults and for saving. Every value is read and written through FindPref, which requires
 * both a matching name and a matching type. SetPref converts the incoming value, stores it, and
 * notifies recipients only when the value actually changes. Loading from XML routes through
 * SetPref, so a load raises the same change messages. Each preference must therefore be registered
 * before it is read, set or loaded; otherwise access throws and loading skips it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace CalsaVel.RaldaVo
{
	/// <summary>
	/// Reads and writes an object value of a Settings entry as XML.
	/// </summary>
	public interface IObjectSerializer
	{
		/// <summary>
		/// Receives the Pref element written by ToXml. Exceptions thrown here other than
		/// FormatException and OverflowException pass out of LoadFromXmlDocument.
		/// </summary>
		object FromXml(XmlElement elt);
		void ToXml(XmlDocument doc, XmlElement elt, object value);
	}

	/// <summary>
	/// Named, typed preferences, each registered (Init...) with a mode mask and a default before
	/// use. Saved as XML: a root element (RootName) holding one element per preference. Recipients
	/// registered with BeginNotifications get a message when a value changes.
	/// </summary>
	public class Settings : ISettingsEx
	{
		public const uint ChangedMessage = 0x53434847;	// 'SCHG'

		/// <summary>
		/// Default is kept apart from Value so that SetDefaults can restore it. Serializer is used
		/// only for ObjectData entries.
		/// </summary>
		protected class Pref
		{
			public string Name;
			public MessageDataType Type;
			public uint Mode;
			public object Default;
			public object Value;
			public IObjectSerializer Serializer;
		}

		/// <summary>
		/// Names the root element when saving. Loading reads the children of whatever the document
		/// element is, so this name is not checked.
		/// </summary>
		public string RootName = "Settings";

		private readonly Dictionary<string, Pref> myPrefs = new Dictionary<string, Pref>();
		private readonly List<string> myOrder = new List<string>();
		private readonly List<IMessageRecipient> myRecipients = new List<IMessageRecipient>();

		public Settings()
		{
		}

		#region Registration

		protected void Init(string name, MessageDataType type, uint mode, object defaultValue, IObjectSerializer serializer)
		{
			// Registering a name again replaces its entry and resets the value to the new default,
			// while keeping its original place in myOrder.
			if (!myPrefs.ContainsKey(name))
				myOrder.Add(name);
			myPrefs[name] = new Pref { Name = name, Type = type, Mode = mode, Default = defaultValue, Value = defaultValue, Serializer = serializer };
		}

		public void InitInt32(string name, uint mode, int value) { Init(name, MessageDataType.Int32Data, mode, value, null); }
		public void InitUInt32(string name, uint mode, uint value) { Init(name, MessageDataType.UInt32Data, mode, value, null); }
		public void InitInt64(string name, uint mode, long value) { Init(name, MessageDataType.Int64Data, mode, value, null); }
		public void InitUInt64(string name, uint mode, ulong value) { Init(name, MessageDataType.UInt64Data, mode, value, null); }
		public void InitBool(string name, uint mode, bool value) { Init(name, MessageDataType.BoolData, mode, value, null); }
		public void InitDouble(string name, uint mode, double value) { Init(name, MessageDataType.DoubleData, mode, value, null); }
		public void InitString(string name, uint mode, string value) { Init(name, MessageDataType.StringData, mode, value ?? String.Empty, null); }
		public void InitGuid(string name, uint mode, Guid value) { Init(name, MessageDataType.GuidData, mode, value, null); }
		public void InitObject(string name, uint mode, object value, IObjectSerializer serializer) { Init(name, MessageDataType.ObjectData, mode, value, serializer); }

		#endregion

		#region Access

		protected Pref FindPref(string name, MessageDataType type)
		{
			Pref pref;
			// A type mismatch throws the same exception as an unknown name. For example,
			// InitBool("x") followed by GetString("x") throws ArgumentException.
			if (!myPrefs.TryGetValue(name, out pref) || pref.Type != type)
				throw new ArgumentException(String.Format("Unknown setting '{0}'", name));
			return pref;
		}

		public object GetPref(string name, MessageDataType type, uint mode)
		{
			return FindPref(name, type).Value;
		}

		public void SetPref(string name, MessageDataType type, uint mode, object value)
		{
			Pref pref = FindPref(name, type);
			// Conversion uses the invariant culture. An int 5 stored as UInt32Data becomes 5u, -1
			// throws OverflowException, and "12" becomes 12. A Guid passes unchanged because its
			// type already matches.
			if (type != MessageDataType.ObjectData && value != null)
				value = Convert.ChangeType(value, ClrType(type), CultureInfo.InvariantCulture);
			// Boxed values compare by type and value, so setting the same value twice notifies
			// only once.
			if (Equals(pref.Value, value))
				return;
			pref.Value = value;
			// Notification follows the store, so a recipient that reads the preference sees the
			// new value.
			Notify(name);
		}

		public static int Constrain(int value, int min, int max)
		{
			// Example: Constrain(150, 0, 100) gives 100. If min is greater than max, the result is
			// min.
			return Math.Max(min, Math.Min(max, value));
		}

		public void GetObject(string name, uint mode, out object value) { value = GetPref(name, MessageDataType.ObjectData, mode); }
		public void SetObject(string name, uint mode, object value) { SetPref(name, MessageDataType.ObjectData, mode, value); }

		/// <summary>
		/// These casts unbox, so they rely on SetPref having converted every stored value to the
		/// registered type.
		/// </summary>
		public string GetString(string name, uint flags) { return (string)GetPref(name, MessageDataType.StringData, flags); }
		public bool GetBool(string name, uint flags) { return (bool)GetPref(name, MessageDataType.BoolData, flags); }
		public uint GetUInt32(string name, uint flags) { return (uint)GetPref(name, MessageDataType.UInt32Data, flags); }

		public void GetString(string name, uint flags, out string value) { value = GetString(name, flags); }
		public void GetBool(string name, uint flags, out bool value) { value = GetBool(name, flags); }
		public void GetUInt32(string name, uint flags, out uint value) { value = GetUInt32(name, flags); }

		/// <summary>
		/// Null becomes an empty string, matching InitString, so GetString does not return null for
		/// values set here.
		/// </summary>
		public void SetString(string name, uint flags, string value) { SetPref(name, MessageDataType.StringData, flags, value ?? String.Empty); }
		public void SetBool(string name, uint flags, bool value) { SetPref(name, MessageDataType.BoolData, flags, value); }
		public void SetUInt32(string name, uint flags, uint value) { SetPref(name, MessageDataType.UInt32Data, flags, value); }

		/// <summary>
		/// Puts every preference whose mode shares a bit with modeMask back to its default.
		/// </summary>
		public void SetDefaults(uint modeMask)
		{
			foreach (string name in myOrder)
			{
				Pref pref = myPrefs[name];
				// A preference resets when its mode shares a bit with the mask. Mode 0x3 with mask
				// 0x2 resets; mode 0x4 with mask 0x2 does not. A preference with mode 0 never
				// resets.
				if ((pref.Mode & modeMask) != 0 && !Equals(pref.Value, pref.Default))
				{
					pref.Value = pref.Default;
					Notify(name);
				}
			}
		}

		#endregion

		#region Notifications

		public void BeginNotifications(IMessageRecipient recipient)
		{
			// Null and duplicate recipients are ignored, so each recipient receives at most one
			// message per change.
			if (recipient != null && !myRecipients.Contains(recipient))
				myRecipients.Add(recipient);
		}

		public void EndNotifications(IMessageRecipient recipient)
		{
			myRecipients.Remove(recipient);
		}

		protected void Notify(string name)
		{
			// A snapshot is taken so that recipients can call Begin or EndNotifications during the
			// callback without breaking the loop. Each recipient gets its own message.
			foreach (IMessageRecipient recipient in myRecipients.ToArray())
			{
				Message msg = new Message(ChangedMessage);
				msg.AddString("Name", name);
				recipient.ReceiveMessage(msg);
			}
		}

		#endregion

		#region XML

		public XmlDocument SaveAsXmlDocument()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(RootName);
			doc.AppendChild(root);
			foreach (string name in myOrder)
			{
				Pref pref = myPrefs[name];
				XmlElement elt = doc.CreateElement("Pref");
				elt.SetAttribute("name", name);
				elt.SetAttribute("type", pref.Type.ToString());
				if (pref.Type == MessageDataType.ObjectData)
				{
					// The element is omitted entirely, so on load this preference keeps its
					// current value.
					if (pref.Value == null || pref.Serializer == null)
						continue;
					pref.Serializer.ToXml(doc, elt, pref.Value);
				}
				else
				{
					// Invariant culture makes 1.5 save as "1.5" in any locale; a bool saves as
					// "True" or "False".
					elt.InnerText = Convert.ToString(pref.Value, CultureInfo.InvariantCulture);
				}
				root.AppendChild(elt);
			}
			return doc;
		}

		/// <summary>
		/// Reads the preferences found in the document; unknown names and unreadable values are
		/// skipped and keep their current values.
		/// </summary>
		public void LoadFromXmlDocument(XmlDocument doc)
		{
			XmlElement root = doc.DocumentElement;
			if (root == null)
				return;
			foreach (XmlNode node in root.ChildNodes)
			{
				XmlElement elt = node as XmlElement;
				Pref pref;
				// Text and comment nodes and unregistered names are skipped. The saved type
				// attribute is never read; the registered type decides how the value is parsed.
				if (elt == null || !myPrefs.TryGetValue(elt.GetAttribute("name"), out pref))
					continue;
				try
				{
					object value;
					if (pref.Type == MessageDataType.ObjectData)
					{
						if (pref.Serializer == null)
							continue;
						value = pref.Serializer.FromXml(elt);
					}
					else if (pref.Type == MessageDataType.GuidData)
						value = new Guid(elt.InnerText);
					else
						value = Convert.ChangeType(elt.InnerText, ClrType(pref.Type), CultureInfo.InvariantCulture);
					// Routing through SetPref notifies recipients for every value that changed.
					SetPref(pref.Name, pref.Type, pref.Mode, value);
				}
				catch (FormatException)
				{
				}
				catch (OverflowException)
				{
				}
			}
		}

		public void LoadFromXmlFile(string path)
		{
			XmlDocument doc = new XmlDocument();
			// A missing or malformed file throws here, before any preference is changed.
			doc.Load(path);
			LoadFromXmlDocument(doc);
		}

		public void SaveToXmlFile(string path)
		{
			// GetFullPath gives a bare file name a real directory, instead of the empty string
			// that Path.GetDirectoryName would return.
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			SaveAsXmlDocument().Save(path);
		}

		#endregion

		private static Type ClrType(MessageDataType type)
		{
			switch (type)
			{
				case MessageDataType.Int32Data: return typeof(int);
				case MessageDataType.UInt32Data: return typeof(uint);
				case MessageDataType.Int64Data: return typeof(long);
				case MessageDataType.UInt64Data: return typeof(ulong);
				case MessageDataType.BoolData: return typeof(bool);
				case MessageDataType.FloatData: return typeof(float);
				case MessageDataType.DoubleData: return typeof(double);
				case MessageDataType.StringData: return typeof(string);
				case MessageDataType.GuidData: return typeof(Guid);
				// ObjectData maps to object. SetPref never converts object values in any case.
				default: return typeof(object);
			}
		}
	}
}
