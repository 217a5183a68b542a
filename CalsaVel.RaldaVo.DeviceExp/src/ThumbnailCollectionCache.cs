/*
 * Maps each clip to its thumbnail collection in an LRU dictionary, with every access done under a
 * lock on this object. Set trims the oldest entries after each insert; the parameterless Purge
 * disposes every cached image before clearing.
 */
using System.Collections;


using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.DeviceExp
{
	public class ThumbnailCollectionCache
	{
		private IDictionary m_hashTable;
		private LRUDictionary m_cache;
		private int m_targetCapacity;

		public ThumbnailCollectionCache()
		{
			m_hashTable = new System.Collections.Hashtable();
			m_cache = new LRUDictionary(m_hashTable);
			m_targetCapacity = 350;
		}

		public ThumbnailCollection Get(DeviceClip clip)
		{
			ThumbnailCollection tc;
			lock(this)
			{
				tc = (ThumbnailCollection) m_cache[clip];
			}
			return tc;
		}

		public void Set(DeviceClip clip, ThumbnailCollection tc)
		{
			lock(this)
			{
				m_cache[clip] = tc;
				// Drops least recently used clips until at most 350 remain, so one insert can
				// remove several entries.
				while(m_cache.Count > m_targetCapacity)
				{
					m_cache.Remove(m_cache.GetOldestKey());
				}
			}
		}

		public void Purge(DeviceClip clip)
		{
			lock(this)
			{
				// Get takes the same lock again; this works because the lock is re-entrant on the
				// same thread.
				if(Get(clip) != null)
				{
					m_cache.Remove(clip);
				}
			}
		}

		public void Purge()
		{
			lock(this)
			{
				foreach(ThumbnailCollection tc in m_cache.Values)
				{
					tc.Dispose();
				}

				m_cache.Clear();
			}
		}
	}
}
