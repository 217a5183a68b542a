/*
 * Provides markers, regions and command markers that belong to a media item, plus typed list
 * classes for each marker kind. Each media class records the owning media ID in Initialize and
 * answers IsOwner by comparing against it. Each one blocks changes: AddSelf and the position and
 * label setters throw NotSupportedException with a localized message, while RemoveSelf returns
 * false. Equality in each class checks the exact type with is and then defers to MembersEqual.
 */
using System;

namespace CalsaVel.Vegas
{
	public class MediaMarker : Marker, IMediaMarker
	{
		/// <summary>
		/// Identifier of the owning media; IsValid treats 0 as not set.
		/// </summary>
		protected uint myMediaID;
		public MediaMarker()
			: base()
		{
		}
		/// <summary>
		/// Binds project, COM object and ID through base.Initialize, then records the owning media
		/// ID.
		/// </summary>
		public void Initialize(Project project, IMarkerCOM com, uint id, uint mediaID)
		{
			base.Initialize(project, com, id);
			myMediaID = mediaID;
		}

		/// <summary>
		/// Uses Project.ActiveProject, so the result depends on which project is active at the
		/// call.
		/// </summary>
		public void Initialize(IMarkerCOM com, uint id, uint mediaID)
		{
			Initialize(Project.ActiveProject, com, id, mediaID);
		}

		/// <summary>
		/// Compares against the stored ID; before Initialize it is 0, so IsOwner(0) is then true.
		/// </summary>
		public bool IsOwner(uint mediaID)
		{
			return (myMediaID == mediaID);
		}

		internal override bool IsType(MarkerType type)
		{
			return (MarkerType.MediaMarker == type);
		}

		public override bool IsValid()
		{
			// Example: with mediaID 0 the result is false and base.IsValid is not even called,
			// since && stops at the first false operand.
			return (0 != myMediaID && base.IsValid());
		}

		public override bool Equals(object obj)
		{
			if ((object)this == obj) // identical refs
			{
				return true;
			}
			if (null == obj)
			{
				return false;
			}
			if (!(obj is MediaMarker))
			{
				return false;
			}

			return base.MembersEqual((MediaMarker)obj);
		}

		public static bool operator ==(MediaMarker a, MediaMarker b)
		{
			// The reference check through object casts avoids calling this operator again; two
			// nulls are equal.
			if ((object)a == (object)b)
			{
				return true;
			}
			if (null == (object)a || null == (object)b)
			{
				return false;
			}
			return a.MembersEqual(b);
		}

		public static bool operator !=(MediaMarker a, MediaMarker b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		// MediaMarkers can't be added, removed, or modified.
		// Media markers are strictly read-only, so adding or
		// modifying one throws an exception here.
		internal override int AddSelf(Project project, IMarkerCOM com)
		{
			// This is the add path, so any attempt to add a media marker to a project throws with
			// the localized errAddMediaMarker text.
			throw new NotSupportedException(Vegas.LRZ("errAddMediaMarker", null));
		}

		internal override bool RemoveSelf()
		{
			// Reports failure by returning false rather than throwing, unlike the add and modify
			// paths.
			return false;
		}

		protected override void SetPosition(Timecode value)
		{
			throw new NotSupportedException(Vegas.LRZ("errModMediaMarker", null));
		}

		protected override void SetLabel(string label)
		{
			throw new NotSupportedException(Vegas.LRZ("errModMediaMarker", null));
		}
	}

	/// <summary>
	/// Region counterpart of MediaMarker with the same read-only rules. IsValid is not overridden
	/// here, so a zero media ID is not checked.
	/// </summary>
	public class MediaRegion : Region, IMediaMarker
	{
		protected uint myMediaID;
		public MediaRegion()
			: base()
		{
		}
		public void Initialize(Project project, IMarkerCOM com, uint id, uint mediaID)
		{
			base.Initialize(project, com, id);
			myMediaID = mediaID;
		}
		public void Initialize(IMarkerCOM com, uint id, uint mediaID)
		{
			Initialize(Project.ActiveProject, com, id, mediaID);
		}
		public bool IsOwner(uint mediaID)
		{
			return (myMediaID == mediaID);
		}

		internal override bool IsType(MarkerType type)
		{
			return (MarkerType.MediaRegion == type);
		}
		
		public override bool Equals(object obj)
		{
			if ((object)this == obj) // identical refs
			{
				return true;
			}
			if (null == obj)
			{
				return false;
			}
			if (!(obj is MediaRegion))
			{
				return false;
			}

			return base.MembersEqual((MediaRegion)obj);
		}

		public static bool operator ==(MediaRegion a, MediaRegion b)
		{
			if ((object)a == (object)b)
			{
				return true;
			}
			if (null == (object)a || null == (object)b)
			{
				return false;
			}
			return a.MembersEqual(b);
		}

		public static bool operator !=(MediaRegion a, MediaRegion b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		// Same explanation as the other media classes,
		// above, applies here.
		internal override int AddSelf(Project project, IMarkerCOM com)
		{
			throw new NotSupportedException(Vegas.LRZ("errAddMediaMarker", null));
		}

		internal override bool RemoveSelf()
		{
			return false;
		}

		protected override void SetPosition(Timecode value)
		{
			throw new NotSupportedException(Vegas.LRZ("errModMediaMarker", null));
		}

		/// <summary>
		/// Region's Length and End setters both route through SetLength, so both throw for a media
		/// region.
		/// </summary>
		protected override void SetLength(Timecode value)
		{
			throw new NotSupportedException(Vegas.LRZ("errModMediaMarker", null));
		}

		protected override void SetLabel(string label)
		{
			throw new NotSupportedException(Vegas.LRZ("errModMediaMarker", null));
		}
	}

	/// <summary>
	/// Because CommandMarker's Label and Comment setters call SetLabel, both throw on this class.
	/// AddSelf replaces CommandMarker's version, so its addParams step never runs.
	/// </summary>
	public class MediaCommandMarker : CommandMarker, IMediaMarker
	{
		protected uint myMediaID;
		public MediaCommandMarker()
			: base()
		{
		}
		public void Initialize(Project project, IMarkerCOM com, uint id, uint mediaID)
		{
			base.Initialize(project, com, id);
			myMediaID = mediaID;
		}
		public void Initialize(IMarkerCOM com, uint id, uint mediaID)
		{
			Initialize(Project.ActiveProject, com, id, mediaID);
		}
		public bool IsOwner(uint mediaID)
		{
			return (myMediaID == mediaID);
		}

		internal override bool IsType(MarkerType type)
		{
			return (MarkerType.MediaCommandMarker == type);
		}
		
		public override bool Equals(object obj)
		{
			if ((object)this == obj) // identical refs
			{
				return true;
			}
			if (null == obj)
			{
				return false;
			}
			if (!(obj is MediaCommandMarker))
			{
				return false;
			}

			return base.MembersEqual((MediaCommandMarker)obj);
		}

		public static bool operator ==(MediaCommandMarker a, MediaCommandMarker b)
		{
			if ((object)a == (object)b)
			{
				return true;
			}
			if (null == (object)a || null == (object)b)
			{
				return false;
			}
			return a.MembersEqual(b);
		}

		public static bool operator !=(MediaCommandMarker a, MediaCommandMarker b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		// Same explanation as the other media classes,
		// above, applies here.
		internal override int AddSelf(Project project, IMarkerCOM com)
		{
			throw new NotSupportedException(Vegas.LRZ("errAddMediaMarker", null));
		}

		internal override bool RemoveSelf()
		{
			return false;
		}

		protected override void SetPosition(Timecode value)
		{
			throw new NotSupportedException(Vegas.LRZ("errModMediaMarker", null));
		}

		protected override void SetLabel(string label)
		{
			throw new NotSupportedException(Vegas.LRZ("errModMediaMarker", null));
		}
	}

		/// <summary>
		/// Typed lists, one per marker kind; each only forwards to the generic base constructor.
		/// </summary>
		public class MarkerList : BaseMarkerList<Marker>
		{
			public MarkerList()
				: base()
			{
			}
		}
		public class RegionList : BaseMarkerList<Region>
		{
			public RegionList()
				: base()
			{
			}
		}
		public class CDMarkerList : BaseMarkerList<CDMarker>
		{
			public CDMarkerList()
				: base()
			{
			}
		}
		public class CDRegionList : BaseMarkerList<CDRegion>
		{
			public CDRegionList()
				: base()
			{
			}
		}
		public class CommandMarkerList : BaseMarkerList<CommandMarker>
		{
			public CommandMarkerList()
				: base()
			{
			}
		}
	// MediaMarkerLists
		public class MediaMarkerList : BaseMediaMarkerList<MediaMarker>
		{
			/// <summary>
			/// The media lists build on BaseMediaMarkerList&lt;T&gt;, and all three element types
			/// implement IMediaMarker.
			/// </summary>
			public MediaMarkerList()
				: base()
			{
			}
		}
		public class MediaRegionList : BaseMediaMarkerList<MediaRegion>
		{
			public MediaRegionList()
				: base()
			{
			}
		}
		public class MediaCommandMarkerList : BaseMediaMarkerList<MediaCommandMarker>
		{
			public MediaCommandMarkerList()
				: base()
			{
			}
		}
}
