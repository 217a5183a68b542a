/*
 * Wraps entries of a project's media pool behind the host's IMediaCOM, naming each entry by a
 * media ID where 0 means no entry. Constructors add a file or create generated media and throw
 * when the host hands back ID 0. The CreateInstance factories read the host's MetaPathType and
 * build the matching subclass. Members guarded by Validate query the host by ID on each call
 * rather than caching, so results follow the host's current state. MediaStreams and MediaStream
 * reach the host through their Media's COM and ID, and MediaPool takes a new COM per operation and
 * builds its results through CreateInstance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// A media file (or subclip, generated media, nested project) in a project's media pool,
	/// wrapped over the host's IMediaCOM by media ID.
	/// </summary>
	public class Media : IEffectOwner
	{
		/// <summary>
		/// The host reports this ID when adding or looking up media fails. An instance holding it
		/// fails IsValid, so every Validate-guarded member throws.
		/// </summary>
		internal const uint INVALID_MEDIA_ID = 0;

		protected readonly Project myProject;
		protected readonly IMediaCOM myCOM;
		/// <summary>
		/// Not readonly because the path and generator constructors receive the ID from the host as
		/// an out argument after the chained constructor has run.
		/// </summary>
		protected uint myMediaID;
		protected readonly MetaPathType myMetaPathType;
		/// <summary>
		/// Created on first use by the Effects getter and then reused.
		/// </summary>
		private Effects myEffects;
		/// <summary>
		/// Filled on first use by EffectCOM. A null result is not kept, so the next access asks the
		/// host again.
		/// </summary>
		private IEffectCOM myEffectCOM;

		internal Media(Project project, IMediaCOM com, uint mediaID, MetaPathType metaPathType)
		{
			myProject = project;
			// A null com makes the constructor ask the project for a new one, which is how all the
			// public constructors get theirs.
			myCOM = com ?? CreateCOM(project);
			myMediaID = mediaID;
			myMetaPathType = metaPathType;
		}

		/// <summary>Adds the file to the active project's media pool.</summary>
		public Media(string path) : this(Project.ActiveProject, path)
		{
		}

		public Media(Project project, string path) : this(project, null, INVALID_MEDIA_ID, MetaPathType.Media)
		{
			MetaPathType type;
			// The type the host reports is discarded, so this object's type stays
			// MetaPathType.Media as passed to the chained constructor.
			myCOM.AddToPool(path, true, out myMediaID, out type);
			if (INVALID_MEDIA_ID == myMediaID)
				throw new ApplicationException(Vegas.LRZ("errCreateMedia"));
		}

		/// <summary>Creates generated media from a generator plug-in.</summary>
		public Media(PlugInNode generator) : this(Project.ActiveProject, generator, null)
		{
		}

		public Media(PlugInNode generator, string presetName) : this(Project.ActiveProject, generator, presetName)
		{
		}

		public Media(Project project, PlugInNode generator, string presetName) : this(project, null, INVALID_MEDIA_ID, MetaPathType.Generator)
		{
			if (null == generator)
				throw new ArgumentNullException("generator");
			// The ID goes straight from the project's COM into myMediaID. An unknown generator or
			// preset shows up as ID 0 and the exception below.
			project.GetCOM().CreateGeneratedMedia(generator.UniqueID, presetName, out myMediaID);
			if (INVALID_MEDIA_ID == myMediaID)
				throw new ApplicationException(Vegas.LRZ("errCreateMedia"));
		}

		internal static IMediaCOM CreateCOM(Project project)
		{
			IMediaCOM com;
			project.GetCOM().CreateMediaCOM(out com);
			return com;
		}

		internal static Media CreateInstance(Project project, uint mediaID)
		{
			IMediaCOM com = CreateCOM(project);
			MetaPathType type;
			// The type is read from the host so the right subclass gets built for an ID that came
			// from elsewhere.
			com.GetMetaPathType(mediaID, out type);
			return CreateInstance(project, com, mediaID, type);
		}

		/// <summary>The media of the file in the project's pool, added to the pool when missing.</summary>
		public static Media CreateInstance(Project project, string path)
		{
			IMediaCOM com = CreateCOM(project);
			uint mediaID;
			MetaPathType type;
			// The lookup comes first and the add only follows when it fails. A path already in the
			// pool yields its existing ID and skips AddToPool. If both steps give 0, the result is
			// null rather than an exception.
			com.GetMediaID(path, out mediaID, out type);
			if (INVALID_MEDIA_ID == mediaID)
				com.AddToPool(path, true, out mediaID, out type);
			if (INVALID_MEDIA_ID == mediaID)
				return null;
			return CreateInstance(project, com, mediaID, type);
		}

		internal static Media CreateInstance(Project project, IMediaCOM com, uint mediaID, MetaPathType type)
		{
			// Four host types get their own subclass. NestedProject also receives the type, and
			// any other type becomes a plain Media that keeps the reported type.
			switch (type)
			{
				case MetaPathType.Subclip: return new Subclip(project, com, mediaID);
				case MetaPathType.Generator: return new GeneratedMedia(project, com, mediaID);
				case MetaPathType.NestedProject: return new NestedProject(project, com, mediaID, type);
				case MetaPathType.ImageSequence: return new ImageSequence(project, com, mediaID);
				default: return new Media(project, com, mediaID, type);
			}
		}

		/// <summary>
		/// Checks only the stored ID and does not ask the host whether the media still exists.
		/// </summary>
		public bool IsValid() { return INVALID_MEDIA_ID != myMediaID; }

		protected void Validate()
		{
			if (!IsValid())
				throw new ApplicationException(Vegas.LRZ("errInvalidMedia"));
		}

		internal uint MediaID { get { return myMediaID; } }
		internal IMediaCOM GetMediaCOM() { return myCOM; }
		public Project Project { get { return myProject; } }

		public string FilePath
		{
			get { Validate(); string path; myCOM.GetFilePath(myMediaID, out path); return path; }
		}

		public string KeyString
		{
			get { Validate(); string key; myCOM.GetKeyString(myMediaID, out key); return key; }
		}

		public Timecode Length
		{
			// The host reports nanoseconds, which are turned into a timecode in this media's
			// project.
			get { Validate(); long nanos; myCOM.GetLength(myMediaID, out nanos); return ProjectTimecode.FromNanos(myProject, nanos); }
		}

		public int UseCount
		{
			get { Validate(); int count; myCOM.GetUseCount(myMediaID, out count); return count; }
		}

		public bool IsOffline()
		{
			Validate();
			bool offline;
			myCOM.IsOffline(myMediaID, out offline);
			return offline;
		}

		/// <summary>
		/// These three compare the type stored at construction, without calling Validate or the
		/// host.
		/// </summary>
		public bool IsGenerated() { return MetaPathType.Generator == myMetaPathType; }
		public bool IsSubclip() { return MetaPathType.Subclip == myMetaPathType; }
		public bool IsImageSequence() { return MetaPathType.ImageSequence == myMetaPathType; }

		/// <summary>
		/// Counts go through StreamCount, so an invalid media throws here instead of answering
		/// false.
		/// </summary>
		public bool HasVideo() { return 0 < StreamCount(MediaType.Video); }
		public bool HasAudio() { return 0 < StreamCount(MediaType.Audio); }

		private int StreamCount(MediaType type)
		{
			Validate();
			int count;
			myCOM.GetStreamCount(myMediaID, type, out count);
			return count;
		}

		/// <summary>
		/// Each access builds a new collection that holds only this media. Counts and streams are
		/// read from the host when used.
		/// </summary>
		public MediaStreams Streams { get { Validate(); return new MediaStreams(this); } }

		public VideoStream GetVideoStreamByIndex(int index)
		{
			// Null when the index is out of range for that type, or when the built stream is not a
			// VideoStream.
			return Streams.GetItemByMediaType(MediaType.Video, index) as VideoStream;
		}

		public AudioStream GetAudioStreamByIndex(int index)
		{
			return Streams.GetItemByMediaType(MediaType.Audio, index) as AudioStream;
		}

		public Effects Effects
		{
			get
			{
				Validate();
				if (null == myEffects)
					myEffects = new Effects(this);
				return myEffects;
			}
		}

		public IEffectCOM EffectCOM
		{
			get
			{
				// Not guarded by Validate, so the host is asked with whatever ID is stored,
				// including 0.
				if (null == myEffectCOM)
					myCOM.GetEffectCOM(myMediaID, out myEffectCOM);
				return myEffectCOM;
			}
		}

		/// <summary>The generator plug-in of generated media, null for other media.</summary>
		public Effect Generator
		{
			get
			{
				Validate();
				IEffectCOM com;
				myCOM.GetGeneratorEffectCOM(myMediaID, out com);
				// Null when the host gives no effect COM or the COM holds no effects. Otherwise
				// the first session becomes the Effect.
				if (null == com)
					return null;
				int count;
				com.GetCount(out count);
				if (0 == count)
					return null;
				uint sessionID;
				com.GetSessionID(0, out sessionID);
				return new Effect(myProject, com, sessionID);
			}
		}

		public CustomDataContainer CustomData
		{
			get
			{
				Validate();
				// The lambdas capture these local copies rather than this object, so the container
				// keeps the ID and COM it was made with.
				uint mediaID = myMediaID;
				IMediaCOM com = myCOM;
				return new CustomDataContainer(
					(dataID, stream) => com.GetGenericMetadata(mediaID, dataID, stream),
					(dataID, cbData, stream) => com.SetGenericMetadata(mediaID, dataID, cbData, stream));
			}
		}

		public UMID GetUMID()
		{
			Validate();
			UMIDType type;
			int size;
			IntPtr bytes;
			myCOM.GetUMID(myMediaID, out type, out size, out bytes);
			// A size of zero or less, or a null pointer, means the host has no UMID, and the
			// result is null. Otherwise the bytes are copied into a managed array.
			if (0 >= size || IntPtr.Zero == bytes)
				return null;
			byte[] data = new byte[size];
			Marshal.Copy(bytes, data, 0, size);
			return new UMID(data);
		}

		public MediaFile[] MediaFiles
		{
			get
			{
				Validate();
				uint count;
				myCOM.GetMediaFileCount(myMediaID, out count);
				// The array is sized by the host's count, so a count of 0 gives an empty array.
				// Each entry's details are read by its position.
				MediaFile[] files = new MediaFile[count];
				for (uint i = 0; i < count; ++i)
				{
					MediaFileType type;
					string path, pattern;
					myCOM.GetMediaFileDetails(myMediaID, i, out type, out path, out pattern);
					files[i] = new MediaFile(type, path, pattern);
				}
				return files;
			}
		}

		/// <summary>Makes every use of this media use other instead.</summary>
		public void ReplaceWith(Media other)
		{
			if (null == other)
				throw new ArgumentNullException("other");
			// Both media are validated before the host swaps the uses of this ID for the other's.
			Validate();
			other.Validate();
			myCOM.Replace(myMediaID, other.myMediaID);
		}

		protected bool MembersEqual(Media o)
		{
			// False whenever this instance is invalid, so two distinct invalid objects with ID 0
			// compare unequal. The same reference still counts as equal through the earlier
			// reference check.
			return IsValid() && myMediaID == o.myMediaID && myProject.Equals(o.myProject);
		}

		public override bool Equals(object obj)
		{
			if ((object)this == obj)
				return true;
			Media other = obj as Media;
			return null != other && MembersEqual(other);
		}

		/// <summary>
		/// Equal media share an ID, so hashing on the ID alone is consistent with Equals.
		/// </summary>
		public override int GetHashCode() { return (int)myMediaID; }

		public static bool operator ==(Media a, Media b)
		{
			// The casts to object keep these comparisons from calling this operator again. Two
			// nulls, or the same object, count as equal.
			if ((object)a == (object)b)
				return true;
			if (null == (object)a || null == (object)b)
				return false;
			return a.MembersEqual(b);
		}

		public static bool operator !=(Media a, Media b) { return !(a == b); }
	}

	/// <summary>A numbered image sequence used as one media.</summary>
	public class ImageSequence : Media
	{
		internal ImageSequence(Project project, IMediaCOM com, uint mediaID)
			: base(project, com, mediaID, MetaPathType.ImageSequence)
		{
		}

		public string[] ImageFilePaths
		{
			get
			{
				Validate();
				uint count;
				// Paths are read one by one by their position, from 0 up to the host's count.
				myCOM.GetImageSequenceCount(myMediaID, out count);
				string[] paths = new string[count];
				for (uint i = 0; i < count; ++i)
					myCOM.GetImageSequencePath(myMediaID, i, out paths[i]);
				return paths;
			}
		}
	}

	/// <summary>One file a media consists of (the media file, its proxy, metadata ...).</summary>
	public class MediaFile
	{
		private readonly MediaFileType myType;
		private readonly string myPath;
		private readonly string myPattern;

		internal MediaFile(MediaFileType type, string path, string pattern)
		{
			myType = type;
			myPath = path;
			myPattern = pattern;
		}

		public MediaFileType Type { get { return myType; } }
		public string FilePath { get { return myPath; } }
		public string PathPattern { get { return myPattern; } }
		public bool IsProxy { get { return MediaFileType.Proxy == myType; } }
		public bool IsRAWCompanion { get { return MediaFileType.RAWCompanion == myType; } }

		/// <summary>Points the metadata file at the (renamed) media file.</summary>
		public static void FixMetadataFile(string metadataPath, string mediaPath)
		{
			// Needs an active project only to get a COM. Without one it throws.
			Project project = Project.ActiveProject;
			if (null == project)
				throw new ApplicationException(Vegas.LRZ("errNoProject"));
			Media.CreateCOM(project).FixMetafileAttachedFilename(metadataPath, mediaPath);
		}
	}

	/// <summary>The unique material identifier of a media file.</summary>
	public class UMID
	{
		private readonly byte[] myBytes;

		public UMID(byte[] bytes)
		{
			if (null == bytes)
				throw new ArgumentNullException("bytes");
			// Copying keeps later changes to the caller's array out of this UMID, and GetBytes
			// hands out copies for the same reason.
			myBytes = (byte[])bytes.Clone();
		}

		public byte[] GetBytes() { return (byte[])myBytes.Clone(); }

		public override bool Equals(object obj)
		{
			UMID other = obj as UMID;
			// Equal only when lengths match and every byte matches in order.
			if (null == other || other.myBytes.Length != myBytes.Length)
				return false;
			for (int i = 0; i < myBytes.Length; ++i)
				if (myBytes[i] != other.myBytes[i])
					return false;
			return true;
		}

		public override int GetHashCode()
		{
			// Seeded with the length, then each byte is folded in. For the bytes {1, 2}: 2, then
			// 2*31+1 = 63, then 63*31+2 = 1955.
			int hash = myBytes.Length;
			foreach (byte b in myBytes)
				hash = hash * 31 + b;
			return hash;
		}

		/// <summary>
		/// Uppercase hex with the dashes of BitConverter removed, so the bytes {0x0A, 0xFF} give
		/// "0AFF".
		/// </summary>
		public override string ToString() { return BitConverter.ToString(myBytes).Replace("-", ""); }
	}

	/// <summary>One stream (video or audio) of a media.</summary>
	public class MediaStream
	{
		protected readonly Media myMedia;
		protected readonly uint myStreamID;
		/// <summary>
		/// The raw index among all streams of the media. GetItemByMediaType stores the host's raw
		/// index here, not the typed one.
		/// </summary>
		protected readonly int myIndex;
		private readonly MediaType myType;

		internal MediaStream(Media media, uint streamID, int index, MediaType type)
		{
			myMedia = media;
			myStreamID = streamID;
			myIndex = index;
			myType = type;
		}

		internal static MediaStream Create(Media media, uint streamID, int index, MediaType type)
		{
			// Video and audio get the typed subclasses. Any other type becomes a plain
			// MediaStream.
			switch (type)
			{
				case MediaType.Video: return new VideoStream(media, streamID, index);
				case MediaType.Audio: return new AudioStream(media, streamID, index);
				default: return new MediaStream(media, streamID, index, type);
			}
		}

		protected IMediaCOM COM { get { return myMedia.GetMediaCOM(); } }
		protected uint MediaID { get { return myMedia.MediaID; } }

		public Media Parent { get { return myMedia; } }
		public int Index { get { return myIndex; } }
		public MediaType MediaType { get { return myType; } }

		public Timecode Length
		{
			// Only the length of the host's stream region is used. The offset is dropped.
			get { long offset, length; COM.GetStreamRegion(MediaID, myStreamID, out offset, out length); return ProjectTimecode.FromNanos(myMedia.Project, length); }
		}

		public bool IsOffline()
		{
			bool offline;
			COM.GetStreamIsOffline(MediaID, myStreamID, out offline);
			return offline;
		}

		public override bool Equals(object obj)
		{
			MediaStream other = obj as MediaStream;
			// Streams are equal when they share a media and raw index. The host stream ID is not
			// compared.
			return null != other && other.myIndex == myIndex && myMedia.Equals(other.myMedia);
		}

		public override int GetHashCode() { return myMedia.GetHashCode() ^ myIndex; }
	}

	public class VideoStream : MediaStream
	{
		internal VideoStream(Media media, uint streamID, int index) : base(media, streamID, index, MediaType.Video)
		{
		}

		/// <summary>
		/// Width and Height each make their own host call for the same size pair.
		/// </summary>
		public int Width { get { int w, h; COM.GetStreamSize(MediaID, myStreamID, out w, out h); return w; } }
		public int Height { get { int w, h; COM.GetStreamSize(MediaID, myStreamID, out w, out h); return h; } }

		public double FrameRate
		{
			get { double rate; COM.GetStreamFrameRate(MediaID, myStreamID, out rate); return rate; }
		}

		public double PixelAspectRatio
		{
			get { double ratio; COM.GetStreamPixelAspectRatio(MediaID, myStreamID, out ratio); return ratio; }
			set { COM.SetStreamPixelAspectRatio(MediaID, myStreamID, value); }
		}

		public VideoOutputRotation Rotation
		{
			get { VideoOutputRotation value; COM.GetStreamVideoRotation(MediaID, myStreamID, out value); return value; }
			set { COM.SetStreamVideoRotation(MediaID, myStreamID, value); }
		}
	}

	public class AudioStream : MediaStream
	{
		internal AudioStream(Media media, uint streamID, int index) : base(media, streamID, index, MediaType.Audio)
		{
		}

		public uint SampleRate { get { uint rate; COM.GetStreamAudioSampleRate(MediaID, myStreamID, out rate); return rate; } }
		public uint BitDepth { get { uint depth; COM.GetStreamAudioBitDepth(MediaID, myStreamID, out depth); return depth; } }
		public int Channels { get { int channels; COM.GetStreamAudioChannels(MediaID, myStreamID, out channels); return channels; } }
	}

	/// <summary>The streams of a media, by raw index.</summary>
	public class MediaStreams : IEnumerable<MediaStream>
	{
		private readonly Media myMedia;

		internal MediaStreams(Media media) { myMedia = media; }

		public int Count
		{
			// Passing MediaType.Unknown gives the count that bounds raw indices in the indexer and
			// the enumerator.
			get { int count; myMedia.GetMediaCOM().GetStreamCount(myMedia.MediaID, MediaType.Unknown, out count); return count; }
		}

		public MediaStream this[int index]
		{
			get
			{
				// The count is asked from the host on each access. An index outside 0 to count-1
				// throws.
				if (0 > index || Count <= index)
					throw new ArgumentOutOfRangeException("index");
				uint streamID;
				MediaType type;
				myMedia.GetMediaCOM().GetStreamByRawIndex(myMedia.MediaID, index, out streamID, out type);
				return MediaStream.Create(myMedia, streamID, index, type);
			}
		}

		/// <summary>The index-th stream of the given type, null when there is none.</summary>
		public MediaStream GetItemByMediaType(MediaType type, int index)
		{
			int count;
			// The range check uses the count of this type only. Out-of-range requests return null
			// instead of throwing.
			myMedia.GetMediaCOM().GetStreamCount(myMedia.MediaID, type, out count);
			if (0 > index || count <= index)
				return null;
			uint streamID;
			int rawIndex;
			// The host maps the typed index to a stream ID and a raw index, and the raw index
			// becomes the stream's Index.
			myMedia.GetMediaCOM().GetStreamByTypedIndex(myMedia.MediaID, index, type, out streamID, out rawIndex);
			return MediaStream.Create(myMedia, streamID, rawIndex, type);
		}

		public IEnumerator<MediaStream> GetEnumerator()
		{
			// The count is read once, but each item goes through the indexer, which checks the
			// host's count again.
			int count = Count;
			for (int i = 0; i < count; ++i)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>The media pool of a project.</summary>
	public class MediaPool : IEnumerable<Media>
	{
		private readonly Project myProject;

		internal MediaPool(Project project) { myProject = project; }

		/// <summary>
		/// A new COM on every access. Methods that make several host calls keep one in a local so
		/// those calls share it.
		/// </summary>
		private IMediaCOM COM { get { return Media.CreateCOM(myProject); } }

		public int Count { get { int count; COM.GetCount(out count); return count; } }

		/// <summary>The media of the file, null when it is not in the pool.</summary>
		public Media Find(string path)
		{
			IMediaCOM com = COM;
			uint mediaID;
			MetaPathType type;
			com.GetMediaID(path, out mediaID, out type);
			if (Media.INVALID_MEDIA_ID == mediaID)
				return null;
			return Media.CreateInstance(myProject, com, mediaID, type);
		}

		public Media AddMedia(string path)
		{
			IMediaCOM com = COM;
			uint mediaID;
			MetaPathType type;
			com.AddToPool(path, true, out mediaID, out type);
			if (Media.INVALID_MEDIA_ID == mediaID)
				throw new ApplicationException(Vegas.LRZ("errCreateMedia"));
			return Media.CreateInstance(myProject, com, mediaID, type);
		}

		public Media AddImageSequence(string path, int frameCount, double fps)
		{
			IMediaCOM com = COM;
			uint mediaID;
			MetaPathType type;
			com.AddImageSequence(path, frameCount, fps, true, out mediaID, out type);
			if (Media.INVALID_MEDIA_ID == mediaID)
				throw new ApplicationException(Vegas.LRZ("errCreateMedia"));
			return Media.CreateInstance(myProject, com, mediaID, type);
		}

		/// <summary>Removes the media; false when it is still in use.</summary>
		public bool Remove(Media media)
		{
			if (null == media || !media.IsValid())
				return false;
			int lockCount;
			COM.Remove(media.MediaID, out lockCount);
			// The host reports a lock count, and the result is true only when it is 0.
			return 0 == lockCount;
		}

		/// <summary>Removes the media of the file; false when it is not in the pool or still in use.</summary>
		public bool Remove(string path)
		{
			// A path not in the pool makes Find return null, and Remove then returns false.
			return Remove(Find(path));
		}

		public void RemoveUnusedMedia() { COM.RemoveUnusedMedia(); }

		public IEnumerator<Media> GetEnumerator()
		{
			IMediaCOM com = COM;
			IMediaPoolIterator iterator;
			int state;
			// Nothing is listed when the host gives no iterator or a nonzero state.
			com.CreateIterator(out iterator, out state);
			// The whole pool is read into a list before enumeration starts, so later pool changes
			// do not affect this enumerator.
			List<Media> items = new List<Media>();
			bool atEnd = (null == iterator || 0 != state);
			while (!atEnd)
			{
				uint mediaID;
				MetaPathType type;
				iterator.GetCurrent(out mediaID, out type);
				// Entries reported with ID 0 are skipped, and the iterator still moves on.
				if (Media.INVALID_MEDIA_ID != mediaID)
					items.Add(Media.CreateInstance(myProject, com, mediaID, type));
				iterator.MoveNext(out atEnd);
			}
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
