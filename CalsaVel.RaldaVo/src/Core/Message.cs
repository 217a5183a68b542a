/*
 * Holds a numeric code plus an ordered list of named values, each stored boxed. The Add methods
 * only ever append. The Find methods scan the list in insertion order, counting the entries whose
 * name and runtime type both match until the requested index is reached. Values added as objects
 * are wrapped, so only FindObject can see them. CopyTo replays every entry into another IMessage
 * by dispatching on its runtime type.
 */
using System;
using System.Collections.Generic;

namespace CalsaVel.RaldaVo
{
	/// <summary>
	/// The type of a value held in a Message or a Settings entry.
	/// </summary>
	public enum MessageDataType
	{
		Int32Data,
		UInt32Data,
		Int64Data,
		UInt64Data,
		BoolData,
		FloatData,
		DoubleData,
		StringData,
		GuidData,
		ObjectData,
	}

	/// <summary>
	/// A message: a code (What) and named, typed values. A name may repeat; Find reads the
	/// index-th value of that name and type and returns S_OK, or S_FALSE when there is none.
	/// </summary>
	public class Message : IMessage
	{
		private readonly uint myWhat;
		/// <summary>
		/// A list rather than a dictionary, so duplicate names and insertion order are both kept.
		/// </summary>
		private readonly List<KeyValuePair<string, object>> myItems = new List<KeyValuePair<string, object>>();

		public Message(uint what)
		{
			myWhat = what;
		}

		public uint What()
		{
			return myWhat;
		}

		public int Count
		{
			get { return myItems.Count; }
		}

		protected void Add(string name, object value)
		{
			// Adding a name that already exists creates a second entry; nothing is ever replaced.
			myItems.Add(new KeyValuePair<string, object>(name, value));
		}

		protected int Find<T>(string name, int index, out T value)
		{
			foreach (KeyValuePair<string, object> item in myItems)
			{
				// String == compares the name ordinally and case-sensitively. Only entries that
				// match both name and type consume the index. Example: with AddInt32("a",1),
				// AddString("a","x") and AddInt32("a",2), FindInt32("a",1,...) skips the string
				// and returns 2. A null stored through Add counts as a match for any reference
				// type T.
				if (item.Key == name && (item.Value is T || (item.Value == null && !typeof(T).IsValueType)) && index-- == 0)
				{
					value = (T)item.Value;
					return WinError.S_OK;
				}
			}
			// When nothing matches, the out value is the type's default: 0, false, null or
			// Guid.Empty.
			value = default(T);
			return WinError.S_FALSE;
		}

		public void AddInt32(string name, int value) { Add(name, value); }
		public void AddUInt32(string name, uint value) { Add(name, value); }
		public void AddInt64(string name, long value) { Add(name, value); }
		public void AddUInt64(string name, ulong value) { Add(name, value); }
		public void AddBool(string name, bool value) { Add(name, value); }
		public void AddFloat(string name, float value) { Add(name, value); }
		public void AddDouble(string name, double value) { Add(name, value); }
		/// <summary>
		/// Null is stored as an empty string, so FindString never yields null for values added this
		/// way.
		/// </summary>
		public void AddString(string name, string value) { Add(name, value ?? String.Empty); }
		public void AddGuid(string name, Guid value) { Add(name, value); }
		/// <summary>
		/// The wrapper keeps, for example, a string added as an object from being returned by
		/// FindString.
		/// </summary>
		public void AddObject(string name, object value) { Add(name, new MessageObject(value)); }

		public int FindInt32(string name, int index, out int value) { return Find(name, index, out value); }
		public int FindUInt32(string name, int index, out uint value) { return Find(name, index, out value); }
		public int FindInt64(string name, int index, out long value) { return Find(name, index, out value); }
		public int FindUInt64(string name, int index, out ulong value) { return Find(name, index, out value); }
		public int FindBool(string name, int index, out bool value) { return Find(name, index, out value); }
		public int FindFloat(string name, int index, out float value) { return Find(name, index, out value); }
		public int FindDouble(string name, int index, out double value) { return Find(name, index, out value); }
		public int FindString(string name, int index, out string value) { return Find(name, index, out value); }
		public int FindGuid(string name, int index, out Guid value) { return Find(name, index, out value); }

		public int FindObject(string name, int index, out object value)
		{
			MessageObject obj;
			int hr = Find(name, index, out obj);
			// A miss and a stored null object both give null; only the return code tells them
			// apart.
			value = (obj != null) ? obj.Value : null;
			return hr;
		}

		/// <summary>
		/// Copies every value of this message into another one.
		/// </summary>
		public void CopyTo(IMessage target)
		{
			foreach (KeyValuePair<string, object> item in myItems)
			{
				object v = item.Value;
				// Each entry is re-added through the target's matching typed method. Wrapped
				// objects are unwrapped here, and the target's AddObject wraps them again. Entries
				// of any other type, which only Add called from a subclass can store, are skipped.
				if (v is int) target.AddInt32(item.Key, (int)v);
				else if (v is uint) target.AddUInt32(item.Key, (uint)v);
				else if (v is long) target.AddInt64(item.Key, (long)v);
				else if (v is ulong) target.AddUInt64(item.Key, (ulong)v);
				else if (v is bool) target.AddBool(item.Key, (bool)v);
				else if (v is float) target.AddFloat(item.Key, (float)v);
				else if (v is double) target.AddDouble(item.Key, (double)v);
				else if (v is string) target.AddString(item.Key, (string)v);
				else if (v is Guid) target.AddGuid(item.Key, (Guid)v);
				else if (v is MessageObject) target.AddObject(item.Key, ((MessageObject)v).Value);
			}
		}

		// Keeps objects apart from the typed values (a string added as an object is not a string).
		private class MessageObject
		{
			public readonly object Value;
			public MessageObject(object value) { Value = value; }
		}
	}
}
