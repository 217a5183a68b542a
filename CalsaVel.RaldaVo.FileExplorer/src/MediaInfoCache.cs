/*
 * Keeps media info text and region lists in memory, keyed by file path, and treats an entry as
 * stale once the file's last write time differs from the one recorded. AddEntry replaces any entry
 * for the same path and stamps it with the current time and the file's write time. Once more than
 * 300 entries exist, AddEntry first evicts the 30 least recently requested. GetEntry refreshes the
 * request time on a hit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.FileExplorer
{
	public class MediaInfoCache
	{
		public class Entry
		{
			public string FileName { get; set; }
			public System.DateTime LastRequested { get; set; }
			public System.DateTime LastModified { get; set; }
			public string FileInfo { get; set; }
			public IList<MediaRegionInfo> RegionList { get; set; }
		}

		private Dictionary<string, Entry> m_Entries = new Dictionary<string, Entry>();

		public Entry GetEntry(string filename)
		{
			if (!m_Entries.ContainsKey(filename))
			{
				return null;
			}

			Entry entry = m_Entries[filename];

			FileInfo fi = new FileInfo(filename);
			// A stale entry returns null but stays in the dictionary until the next AddEntry for
			// that path replaces it.
			if (entry.LastModified == fi.LastWriteTime)
			{
				entry.LastRequested = System.DateTime.Now;
				return entry;
			}

			return null;
		}

		public void AddEntry(string filename, string fileinfo, IList<MediaRegionInfo> regionlist)
		{
			if (m_Entries.ContainsKey(filename))
			{
				m_Entries.Remove(filename);
			}

			// Checked before adding. At 301 entries, 30 are removed and the new one makes 272, so
			// the count peaks at 301.
			if (m_Entries.Count > 300)
			{
				ClearOlderItems();
			}

			Entry entry = new Entry();
			entry.FileName = filename;
			entry.FileInfo = fileinfo;
			entry.RegionList = regionlist;
	
			entry.LastRequested = System.DateTime.Now;
			FileInfo fi = new FileInfo(filename);
			entry.LastModified = fi.LastWriteTime;

			m_Entries.Add(filename, entry);
		}

		public void Clear()
		{
			m_Entries.Clear();
		}
	
		/// <summary>
		/// Sorts a snapshot by LastRequested, oldest first, and removes up to 30 entries. With
		/// fewer than 30 entries, all are removed.
		/// </summary>
		public void ClearOlderItems()
		{
			List<Entry> list = new List<Entry>(m_Entries.Values);
			list.Sort((x, y) => x.LastRequested.CompareTo(y.LastRequested));

			for (int i = 0; i < 30 && i < list.Count; i++)
			{
				m_Entries.Remove(list[i].FileName);
			}
		}
	}
}
