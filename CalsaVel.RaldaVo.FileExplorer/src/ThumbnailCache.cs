/*
 * Caches one thumbnail bitmap per file path in memory. Once Initialize has set a directory, it
 * also mirrors the cache on disk as one JPEG per entry plus an XML index of all entries, and
 * without a directory it works in memory only. A lookup hits only when the file's write time,
 * frame, width and height all match, and the JPEG is loaded on first use. AddEntry replaces any
 * entry for the path, evicts the 30 least recently requested once the count exceeds 500, writes
 * the JPEG and rewrites the index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing.Imaging;

namespace CalsaVel.RaldaVo.FileExplorer
{
	public class ThumbnailCache
	{
		/// <summary>
		/// Single file entry for our thumbnail cache.
		/// </summary>
		[Serializable]
		public class Entry
		{
			public string FileName { get; set; }
			public System.DateTime LastRequested { get; set; }
			public System.DateTime LastModified { get; set; }
			[XmlAttribute]
			public int Width { get; set; }
			[XmlAttribute]
			public int Height { get; set; }
			[XmlAttribute]
			public long Frame { get; set; }
			/// <summary>
			/// A fresh Guid.NewGuid string is set on each AddEntry and names the JPEG, so a
			/// replacement never reuses its predecessor's file name.
			/// </summary>
			public string Guid { get; set; }

			/// <summary>
			/// Not serialized: entries read back from the index have a null Bitmap until GetEntry
			/// loads the JPEG.
			/// </summary>
			[XmlIgnore]
			public System.Drawing.Bitmap Bitmap { get; set; }
		
			[XmlIgnore]
			public string ThumbnailFile
			{
				get
				{
					return string.Format("{0}.jpg", Guid);
				}
			}
		}

		/// <summary>
		/// The root document for the XML file stored in
		/// the file system that indexes the thumbnail cache.
		/// </summary>
		public class ThumbnailCacheFile
		{
			/// <summary>
			/// Each entry is written directly under the root as an Entry element, with no wrapping
			/// Files element.
			/// </summary>
			[XmlElement("Entry")]
			public List<Entry> Files = new List<Entry>();
		}

		private Dictionary<string, Entry> m_Entries = new Dictionary<string, Entry>();
		private string Directory;
		private const string IndexFile = "ThumbnailIndex.xml";

		/// <summary>
		/// True after Initialize has run with a non-empty directory; a null or empty argument
		/// leaves it false.
		/// </summary>
		public bool HasBeenInitialized 
		{ 
			get { return !String.IsNullOrEmpty(Directory); }
		}

		public void Initialize(string directory)
		{
			// Assigned before the empty check, so passing an empty string clears any earlier
			// directory and turns off disk use.
			Directory = directory;

			if (String.IsNullOrEmpty(Directory))
				return;

			string indexPath = Path.Combine(Directory, IndexFile);

			// Any failure is swallowed, such as a missing index on first run, bad XML, or a
			// duplicate FileName that makes Add throw. Entries added before the failure remain.
			try
			{
				if (!System.IO.Directory.Exists(Directory))
				{
					System.IO.Directory.CreateDirectory(Directory);
				}

				XmlSerializer serializer = new XmlSerializer(typeof(ThumbnailCacheFile));
				using (StreamReader reader = new StreamReader(indexPath))
				{
					ThumbnailCacheFile file = (ThumbnailCacheFile)serializer.Deserialize(reader);
					foreach (Entry e in file.Files)
					{
						m_Entries.Add(e.FileName, e);
					}
				}
			}
			catch
			{
		        // don't actually care that much if this part fails...
			}
		}

		/// <summary>
		/// Rewrites the whole index from the in-memory entries and ignores errors, so the index can
		/// lag behind the JPEG files.
		/// </summary>
		private void SaveIndex()
		{
			if (String.IsNullOrEmpty(Directory))
				return;

			string indexPath = Path.Combine(Directory, IndexFile);

			try
			{
				ThumbnailCacheFile file = new ThumbnailCacheFile();
				foreach (Entry e in m_Entries.Values)
				{
					file.Files.Add(e);
				}

				XmlSerializer serializer = new XmlSerializer(typeof(ThumbnailCacheFile));
				using (StreamWriter writer = new StreamWriter(indexPath))
				{
					serializer.Serialize(writer, file);
				}
			}
			catch
			{
				// don't actually care that much if this part fails...
			}
		}

		/// <summary>
		/// Example: an entry stored at 160x90 for frame 0 misses on a 160x90 request for frame 10.
		/// The old entry stays until AddEntry replaces it.
		/// </summary>
		public System.Drawing.Bitmap GetEntry(string filename, int cx, int cy, long frame)
		{
			if (!m_Entries.ContainsKey(filename))
			{
				return null;
			}

			Entry entry = m_Entries[filename];

			FileInfo fi = new FileInfo(filename);
			if (entry.LastModified == fi.LastWriteTime && entry.Frame == frame && entry.Width == cx && entry.Height == cy)
			{
				entry.LastRequested = System.DateTime.Now;

				// The JPEG is read once and then kept on the entry, so later hits reuse the same
				// Bitmap object.
				if (entry.Bitmap == null && !String.IsNullOrEmpty(Directory))
				{
					// Load the bitmap from disk
					string thumbPath = Path.Combine(Directory, entry.ThumbnailFile);
					entry.Bitmap = Image.FromFile(thumbPath) as Bitmap;
				}

				return entry.Bitmap;
			}

			return null;
		}

		public void AddEntry(string filename, int cx, int cy, long frame, System.Drawing.Bitmap bm)
		{
			// Replacing disposes the previous bitmap and deletes its JPEG, so a bitmap obtained
			// earlier for this path must no longer be used.
			if (m_Entries.ContainsKey(filename))
			{
				RemoveEntry(filename);
			}

			// Checked before adding. At 501 entries, 30 are evicted and the new one makes 472; the
			// eviction also rewrites the index.
			if (m_Entries.Count > 500)
			{
				ClearOlderItems();
			}

			Entry entry = new Entry();
			entry.FileName = filename;

			entry.Width = cx;
			entry.Height = cy;
			entry.Frame = frame;
			// The cache keeps the caller's bitmap object itself and disposes it when the entry is
			// replaced or evicted.
			entry.Bitmap = bm;
	
			entry.LastRequested = System.DateTime.Now;
			FileInfo fi = new FileInfo(filename);
			entry.LastModified = fi.LastWriteTime;

			entry.Guid = System.Guid.NewGuid().ToString();

			// Added before the disk writes, so the entry stays in memory even if saving the JPEG
			// or the index fails.
			m_Entries.Add(filename, entry);

			// Save the bitmap to disk
			try
			{
				if (!String.IsNullOrEmpty(Directory))
				{
					string thumbPath = Path.Combine(Directory, entry.ThumbnailFile);
					// JPEG is lossy, so a bitmap reloaded later by GetEntry may differ slightly
					// from bm.
					bm.Save(thumbPath, ImageFormat.Jpeg);

					// Update the index
					SaveIndex();
				}
			}
			catch
			{
				// Don't actually care if this fails
			}
		}

		/// <summary>
		/// Empties memory only; the JPEG files and the index on disk are untouched.
		/// </summary>
		public void Clear()
		{
			m_Entries.Clear();
		}

		/// <summary>
		/// filename must be present, because the dictionary indexer throws for a missing key.
		/// File.Delete does nothing if the JPEG is already gone.
		/// </summary>
		private void RemoveEntry(string filename)
		{
			Entry entry = m_Entries[filename];

			// Dispose of our resources first: a bitmap loaded from the JPEG keeps the file open.
			if (entry.Bitmap != null)
			{
				entry.Bitmap.Dispose();
				entry.Bitmap = null;
			}

			if (!String.IsNullOrEmpty(Directory))
			{
				// Remove the thumbnail file from disk
				string thumbPath = Path.Combine(Directory, entry.ThumbnailFile);
				File.Delete(thumbPath);
			}

			m_Entries.Remove(filename);
		}
	
		/// <summary>
		/// The snapshot is needed because RemoveEntry changes the dictionary inside the loop. The
		/// oldest LastRequested entries go first, up to 30.
		/// </summary>
		public void ClearOlderItems()
		{
			List<Entry> list = new List<Entry>(m_Entries.Values);
			list.Sort((x, y) => x.LastRequested.CompareTo(y.LastRequested));

			for (int i = 0; i < 30 && i < list.Count; i++)
			{
				RemoveEntry(list[i].FileName);
			}

			// Update the index
			SaveIndex();
		}
	}
}
