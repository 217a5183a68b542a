/*
 * Gives the API's host-backed collections one base: subclasses supply GetCount and GetItem, and
 * the indexer, IndexOf, Contains, Remove, Clear and enumeration all run on those two calls, so
 * each read goes back to the host. Adding and removing go through BaseAdd and BaseRemove, which
 * throw NotSupportedException unless a subclass overrides them. The two marker bases read one
 * marker type through an IMarkerCOM and need Initialize before any other member, because every
 * query uses myCOM. Each item read builds a new marker wrapper around the id the host reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// Base of the API's live collections: the count and items come from the host on each call,
	/// adding and removing go through BaseAdd and BaseRemove.
	/// </summary>
	public abstract class BaseList<T> : IEnumerable<T>
	{
		protected abstract int GetCount();

		protected abstract T GetItem(int index);

		/// <summary>Index of item, -1 when it is not in the list.</summary>
		protected virtual int BaseIndex(T item)
		{
			// A linear scan that calls GetItem once per index, so it costs one host round trip per
			// item; the marker list overrides it.
			int count = GetCount();
			for (int i = 0; i < count; ++i)
				if (Equals(GetItem(i), item))
					return i;
			return -1;
		}

		protected virtual int BaseAdd(T item)
		{
			throw new NotSupportedException();
		}

		protected virtual bool BaseRemove(T item)
		{
			throw new NotSupportedException();
		}

		protected virtual void CheckItemRange(int index)
		{
			if (0 > index || GetCount() <= index)
				throw new ArgumentOutOfRangeException("index");
		}

		public virtual bool IsFixedSize { get { return false; } }

		public virtual bool IsReadOnly { get { return false; } }

		public int Count { get { return GetCount(); } }

		public T this[int index]
		{
			get
			{
				CheckItemRange(index);
				return GetItem(index);
			}
		}

		public int Add(T item)
		{
			// Add throws on null, while Remove and IndexOf give false and -1 for null.
			if (null == (object)item)
				throw new ArgumentNullException("item");
			if (IsReadOnly || IsFixedSize)
				throw new NotSupportedException();
			return BaseAdd(item);
		}

		public bool Remove(T item)
		{
			if (null == (object)item)
				return false;
			if (IsReadOnly || IsFixedSize)
				throw new NotSupportedException();
			return BaseRemove(item);
		}

		public void RemoveAt(int index)
		{
			// Reads the item first, so a bad index throws ArgumentOutOfRangeException before
			// anything is removed.
			Remove(this[index]);
		}

		public int IndexOf(T item)
		{
			if (null == (object)item)
				return -1;
			return BaseIndex(item);
		}

		public bool Contains(T item)
		{
			return 0 <= IndexOf(item);
		}

		/// <summary>Removes every item, last first.</summary>
		public virtual void Clear()
		{
			// Goes from last to first so a removal never shifts an index still to visit: a count
			// of 3 removes 2, then 1, then 0.
			for (int index = GetCount() - 1; 0 <= index; --index)
				Remove(GetItem(index));
		}

		public IEnumerator<T> GetEnumerator()
		{
			// The count is read once; each item is fetched only when the enumerator advances.
			int count = GetCount();
			for (int i = 0; i < count; ++i)
				yield return GetItem(i);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>Markers of one type in a project.</summary>
	public abstract class BaseMarkerList<T> : BaseList<T> where T : Marker, new()
	{
		protected Project myProject;
		protected IMarkerCOM myCOM;

		protected BaseMarkerList()
		{
		}

		internal void Initialize(Project project, IMarkerCOM com)
		{
			myProject = project;
			myCOM = com;
		}

		protected override int GetCount()
		{
			int count;
			myCOM.GetCount(out count);
			return count;
		}

		protected override T GetItem(int index)
		{
			MarkerType type;
			uint id;
			// The host maps this type's index to a marker id; the reported type is not used, and
			// each call builds a fresh T.
			myCOM.GetMarkerIDForTypeIndex(index, out type, out id);
			T marker = new T();
			marker.Initialize(myProject, myCOM, id);
			return marker;
		}

		protected override int BaseIndex(T item)
		{
			// Takes the index from the marker itself, but only when it was made from this same
			// delegate.
			return item.IsValid() && ReferenceEquals(item.myCOM, myCOM) ? item.Index : -1;
		}

		protected override int BaseAdd(T item)
		{
			return item.AddSelf(myProject, myCOM);
		}

		protected override bool BaseRemove(T item)
		{
			// A marker from another list's delegate is left alone and gives false.
			if (!ReferenceEquals(item.myCOM, myCOM))
				return false;
			return item.RemoveSelf();
		}
	}

	/// <summary>Markers of one type in a media file (read-only).</summary>
	public abstract class BaseMediaMarkerList<T> : BaseList<T> where T : Marker, IMediaMarker, new()
	{
		protected Project myProject;
		protected IMarkerCOM myCOM;
		protected uint myMediaID;

		protected BaseMediaMarkerList()
		{
		}

		internal void Initialize(Project project, IMarkerCOM com, uint mediaID)
		{
			myProject = project;
			myCOM = com;
			myMediaID = mediaID;
		}

		protected override int GetCount()
		{
			int count;
			myCOM.GetCount(out count);
			return count;
		}

		protected override T GetItem(int index)
		{
			MarkerType type;
			uint id;
			myCOM.GetMarkerIDForTypeIndex(index, out type, out id);
			T marker = new T();
			marker.Initialize(myProject, myCOM, id, myMediaID);
			return marker;
		}

		/// <summary>
		/// Makes Add and Remove throw NotSupportedException before BaseAdd or BaseRemove are
		/// reached.
		/// </summary>
		public override bool IsReadOnly { get { return true; } }
	}
}
