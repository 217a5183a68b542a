/*
 * Wraps the host's effect chains, its tree of installed plug-ins, envelopes and OFX parameters in
 * managed objects that call the host's COM interfaces on every access. Effect and Envelope each
 * have two states. A detached state holds what is needed to create the item later: a plug-in and
 * preset, or an envelope type. An attached state holds the host handle: a chain plus session ID,
 * or an owner plus type. Effects, a BaseList, moves an effect from detached to attached through
 * AddSelf and back through RemoveSelf. Items read from the host are new wrappers on each call, so
 * Equals compares host identity rather than references. PlugInNode caches its own info after the
 * first read, but fetches its children from the host every time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalsaVel.Vegas
{
	/// <summary>An object that holds an effect chain (event, track, bus, media, fade).</summary>
	public interface IEffectOwner
	{
		/// <summary>
		/// May be null when the owner has no chain; Effects.GetCount then reports zero, and
		/// Effect.AddSelf throws errNoEffectChain.
		/// </summary>
		IEffectCOM EffectCOM { get; }
		Project Project { get; }
	}

	/// <summary>An object that holds envelopes (track, event, bus, fade).</summary>
	public interface IEnvelopeOwner
	{
		IEnvelopeCOM EnvelopeCOM { get; }
		Project Project { get; }
		/// <summary>
		/// Envelope.AddSelf checks this before asking the host to create an envelope of the type.
		/// </summary>
		bool CanAddEnvelope(EnvelopeType type);
		/// <summary>
		/// When this returns true, Envelope.RemoveSelf returns false without calling the host.
		/// </summary>
		bool IsImmutableEnvelope(EnvelopeType type);
	}

	/// <summary>
	/// One plug-in instance in an effect chain, identified by its session ID in the chain's
	/// IEffectCOM.
	/// </summary>
	public class Effect
	{
		private Project myProject;
		private IEffectCOM myCOM;
		private uint mySessionID;
		/// <summary>
		/// True only after the internal constructor or a successful AddSelf, and cleared again by
		/// RemoveSelf; every host call below is gated on it.
		/// </summary>
		private bool myIsValid;
		/// <summary>
		/// Set only by the public constructor, so a wrapper created by Effects.GetItem has null
		/// here.
		/// </summary>
		private readonly PlugInNode addPlugIn;
		/// <summary>
		/// Preset name stored while the effect is detached; AddSelf applies it once the effect is
		/// in a chain.
		/// </summary>
		private string addPreset;

		/// <summary>A new effect of the plug-in, to be added to an Effects collection.</summary>
		public Effect(PlugInNode plugIn)
		{
			if (null == plugIn)
				throw new ArgumentNullException("plugIn");
			addPlugIn = plugIn;
		}

		/// <summary>
		/// Used for effects that already exist in a chain, as Effects.GetItem does, so the wrapper
		/// starts out valid.
		/// </summary>
		internal Effect(Project project, IEffectCOM com, uint sessionID)
		{
			myProject = project;
			myCOM = com;
			mySessionID = sessionID;
			myIsValid = true;
		}

		public bool IsValid() { return myIsValid; }

		internal void Validate()
		{
			// Thrown before any host call, so a detached or removed effect cannot send its session
			// ID to the chain.
			if (!IsValid())
				throw new ApplicationException(Vegas.LRZ("errInvalidEffect"));
		}

		public IEffectCOM COM { get { return myCOM; } }
		public uint SessionID { get { return mySessionID; } }
		public Project Project { get { return myProject; } }

		public int Index
		{
			// Asked from the host each time, so it reflects any reordering of the chain since this
			// wrapper was made.
			get { Validate(); int index; myCOM.GetIndex(mySessionID, out index); return index; }
		}

		public PlugInNode PlugIn
		{
			get
			{
				// A detached effect reports the plug-in it was built with; a removed wrapper that
				// came from the chain has null here.
				if (!IsValid())
					return addPlugIn;
				string uniqueID;
				myCOM.GetPlugInUniqueID(mySessionID, out uniqueID);
				Vegas vegas = Vegas.Instance;
				// Maps the host's unique ID back to a node by searching the whole plug-in tree
				// depth-first; the result is null when there is no host instance or no match.
				return null == vegas ? null : vegas.PlugIns.FindChildByUniqueID(uniqueID);
			}
		}

		public bool Bypass
		{
			get { Validate(); bool value; myCOM.GetBypass(mySessionID, out value); return value; }
			set { Validate(); myCOM.SetBypass(mySessionID, value); }
		}

		public bool ApplyBeforePanCrop
		{
			get { Validate(); bool value; myCOM.GetApplyBeforePanCrop(mySessionID, out value); return value; }
			set { Validate(); myCOM.SetApplyBeforePanCrop(mySessionID, value); }
		}

		public bool ApplyAfterComposite
		{
			set { Validate(); myCOM.SetApplyAfterComposite(mySessionID, value); }
		}

		/// <summary>Name of the preset in use; setting it applies that preset.</summary>
		public string Preset
		{
			get
			{
				// While detached, the getter and setter only read or store the pending name, and
				// nothing reaches the host.
				if (!IsValid())
					return addPreset;
				string preset;
				myCOM.GetPresetName(mySessionID, out preset);
				return preset;
			}
			set
			{
				if (!IsValid())
				{
					addPreset = value;
					return;
				}
				// Once attached, setting the name makes the host apply that preset.
				myCOM.SetPresetName(mySessionID, value);
			}
		}

		public Keyframes Keyframes
		{
			// Builds a new Keyframes wrapper on each read.
			get { Validate(); return new Keyframes(this); }
		}

		/// <summary>The OFX parameters of the plug-in, null for plug-ins that are not OFX.</summary>
		public OFXEffect OFXEffect
		{
			get
			{
				Validate();
				IOFXPlugCOM com;
				myCOM.GetOFXPlugCOM(mySessionID, out com);
				// The host gives a null COM for plug-ins that are not OFX, which is how the null
				// result arises.
				return null == com ? null : new OFXEffect(this, com);
			}
		}

		/// <summary>
		/// The index is passed through to the host; Effects.BaseAdd passes -1. The return value is
		/// the index the host actually used.
		/// </summary>
		internal int AddSelf(Project project, IEffectCOM com, int index)
		{
			// A wrapper can be added only once; to add it again it must first be removed.
			if (IsValid())
				throw new ApplicationException(Vegas.LRZ("errEffectAdded"));
			if (null == com)
				throw new ApplicationException(Vegas.LRZ("errNoEffectChain"));
			uint sessionID;
			int newIndex;
			// The host creates the plug-in instance and returns both its new session ID and its
			// position.
			com.Add(addPlugIn.UniqueID, index, out sessionID, out newIndex);
			myProject = project;
			myCOM = com;
			mySessionID = sessionID;
			myIsValid = true;
			// Applied only after myIsValid is set, so the Preset setter sends the name to the host
			// instead of storing it back into addPreset.
			if (null != addPreset)
				Preset = addPreset;
			return newIndex;
		}

		internal bool RemoveSelf()
		{
			if (!IsValid())
				return false;
			// If the host's result fails this check, the wrapper stays valid and still refers to
			// its session ID.
			if (MS.Failed(myCOM.Remove(mySessionID)))
				return false;
			myIsValid = false;
			return true;
		}

		public override bool Equals(object obj)
		{
			Effect other = obj as Effect;
			if (null == other)
				return false;
			// The same instance is equal to itself even while detached; two distinct detached
			// wrappers never compare equal.
			if ((object)this == other)
				return true;
			// Two wrappers from separate GetItem calls are equal when they hold the same chain COM
			// object and the same session ID.
			return IsValid() && other.IsValid() && ReferenceEquals(myCOM, other.myCOM) && mySessionID == other.mySessionID;
		}

		/// <summary>
		/// Uses the session ID, which agrees with Equals; all detached effects share hash 0.
		/// </summary>
		public override int GetHashCode() { return (int)mySessionID; }
	}

	/// <summary>The effect chain of an event, track, bus, media or fade.</summary>
	public class Effects : BaseList<Effect>
	{
		private readonly IEffectOwner myOwner;
		private readonly BusTrackEffectsType myType;

		/// <summary>
		/// Chains built with this constructor use BusTrackEffectsType.Normal.
		/// </summary>
		internal Effects(IEffectOwner owner) : this(owner, BusTrackEffectsType.Normal)
		{
		}

		internal Effects(IEffectOwner owner, BusTrackEffectsType type)
		{
			myOwner = owner;
			myType = type;
		}

		/// <summary>
		/// Read through the owner on every access rather than cached, so it follows the owner's
		/// current chain and may be null.
		/// </summary>
		private IEffectCOM COM { get { return myOwner.EffectCOM; } }

		protected override int GetCount()
		{
			IEffectCOM com = COM;
			// An owner without a chain is treated as an empty list, not as an error.
			if (null == com)
				return 0;
			int count;
			com.GetCount(out count);
			return count;
		}

		protected override Effect GetItem(int index)
		{
			uint sessionID;
			COM.GetSessionID(index, out sessionID);
			// Each call creates a new wrapper, so compare the results with Equals rather than with
			// ==.
			return new Effect(myOwner.Project, COM, sessionID);
		}

		protected override int BaseIndex(Effect item)
		{
			// Effects that are detached, or that belong to another chain, are reported as not
			// found.
			if (!item.IsValid() || !ReferenceEquals(item.COM, COM))
				return -1;
			return item.Index;
		}

		protected override int BaseAdd(Effect item)
		{
			// Passing -1 as the index leaves the position to the host; the result is the index the
			// host chose.
			return item.AddSelf(myOwner.Project, COM, -1);
		}

		protected override bool BaseRemove(Effect item)
		{
			// Refuses effects from another chain, so removing through the wrong collection returns
			// false and the effect stays attached.
			if (!item.IsValid() || !ReferenceEquals(item.COM, COM))
				return false;
			return item.RemoveSelf();
		}

		/// <summary>Adds an Effect, or a new effect of a PlugInNode.</summary>
		public int Add(object value)
		{
			// A PlugInNode is wrapped in a new detached Effect. Any other value is cast to Effect,
			// so a value of some third type throws InvalidCastException.
			PlugInNode plugIn = value as PlugInNode;
			if (null != plugIn)
				return base.Add(new Effect(plugIn));
			return base.Add((Effect)value);
		}

		/// <summary>Adds a new effect of the plug-in and returns it.</summary>
		public Effect AddEffect(PlugInNode plugIn)
		{
			// Returns the wrapper passed in, which AddSelf has already attached, so the caller can
			// go on to set Preset or Bypass on it.
			Effect effect = new Effect(plugIn);
			base.Add(effect);
			return effect;
		}
	}

	/// <summary>A preset of a plug-in.</summary>
	public class EffectPreset
	{
		private readonly PlugInNode myPlugIn;
		private readonly int myIndex;
		private readonly string myName;

		/// <summary>
		/// The index is the preset's position when it was read from the plug-in.
		/// </summary>
		internal EffectPreset(PlugInNode plugIn, int index, string name)
		{
			myPlugIn = plugIn;
			myIndex = index;
			myName = name;
		}

		public PlugInNode PlugIn { get { return myPlugIn; } }
		public int Index { get { return myIndex; } }
		public string Name { get { return myName; } }

		public override string ToString() { return myName; }
	}

	/// <summary>The presets of a plug-in.</summary>
	public class EffectPresets : IEnumerable<EffectPreset>
	{
		private readonly PlugInNode myPlugIn;

		internal EffectPresets(PlugInNode plugIn) { myPlugIn = plugIn; }

		public int Count
		{
			// Asked from the host on every read; the indexer and the enumerator each call it as
			// well.
			get { int count; myPlugIn.COM.GetPlugInPresetCount(myPlugIn.NodeID, out count); return count; }
		}

		public EffectPreset this[int index]
		{
			get
			{
				// Valid indexes run from 0 to Count-1; for example, with 3 presets, index 3
				// throws.
				if (0 > index || Count <= index)
					throw new ArgumentOutOfRangeException("index");
				string name;
				myPlugIn.COM.GetPlugInPresetName(myPlugIn.NodeID, index, out name);
				return new EffectPreset(myPlugIn, index, name);
			}
		}

		public IEnumerator<EffectPreset> GetEnumerator()
		{
			// The count is read once, so the loop does not see presets added while it runs.
			int count = Count;
			for (int i = 0; i < count; ++i)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>
	/// A node of the host's tree of installed plug-ins: a folder (container) or a plug-in.
	/// Enumerating it gives its children.
	/// </summary>
	public class PlugInNode : IEnumerable<PlugInNode>
	{
		/// <summary>Bits of the flags the host reports for a node.</summary>
		public const uint FlagContainer = 1, FlagDisabled = 2, FlagOFX = 4, FlagAudio = 8, FlagVideo = 16;

		private readonly IVegasCOM myCOM;
		private readonly uint myNodeID;
		/// <summary>
		/// Set after the first Load, so the fields below are filled by a single host call and never
		/// read again from the host.
		/// </summary>
		private bool myHasInfo;
		private string myName, myUniqueID, myGroup;
		private Guid myClassID;
		private PlugInType myType;
		private uint myFlags;

		internal PlugInNode(IVegasCOM com, uint nodeID)
		{
			myCOM = com;
			myNodeID = nodeID;
		}

		internal IVegasCOM COM { get { return myCOM; } }
		internal uint NodeID { get { return myNodeID; } }

		private void Load()
		{
			if (myHasInfo)
				return;
			// A single host call fills the name, unique ID, class ID, group, type and flags.
			myCOM.GetPlugInInfo(myNodeID, out myName, out myUniqueID, out myClassID, out myGroup, out myType, out myFlags);
			myHasInfo = true;
		}

		public string Name { get { Load(); return myName; } }
		public string UniqueID { get { Load(); return myUniqueID; } }
		public Guid ClassID { get { Load(); return myClassID; } }
		public string Group { get { Load(); return myGroup; } }
		public PlugInType Type { get { Load(); return myType; } }
		/// <summary>
		/// Each flag test checks one bit; for example, flags of 5 (1|4) make IsContainer and IsOFX
		/// true and the others false.
		/// </summary>
		public bool IsContainer { get { Load(); return 0 != (myFlags & FlagContainer); } }
		public bool IsDisabled { get { Load(); return 0 != (myFlags & FlagDisabled); } }
		public bool IsOFX { get { Load(); return 0 != (myFlags & FlagOFX); } }
		public bool IsAudio { get { Load(); return 0 != (myFlags & FlagAudio); } }
		public bool IsVideo { get { Load(); return 0 != (myFlags & FlagVideo); } }

		/// <summary>
		/// Builds a new presets view on each read; it holds no data of its own.
		/// </summary>
		public EffectPresets Presets { get { return new EffectPresets(this); } }

		public int Count
		{
			get { int count; myCOM.GetPlugInChildCount(myNodeID, out count); return count; }
		}

		public PlugInNode this[int index]
		{
			get
			{
				if (0 > index || Count <= index)
					throw new ArgumentOutOfRangeException("index");
				uint childID;
				myCOM.GetPlugInChild(myNodeID, index, out childID);
				// Each read creates a new node with an empty cache, so its info is loaded again on
				// first use.
				return new PlugInNode(myCOM, childID);
			}
		}

		/// <summary>The plug-in with the unique ID below this node, null when there is none.</summary>
		public PlugInNode FindChildByUniqueID(string uniqueID)
		{
			// Searches depth-first in host order and returns the first match. Only non-container
			// nodes can match, and the ID comparison is ordinal and ignores case.
			foreach (PlugInNode child in this)
			{
				if (!child.IsContainer && string.Equals(child.UniqueID, uniqueID, StringComparison.OrdinalIgnoreCase))
					return child;
				// Containers are searched recursively, so a plug-in nested in several folders is
				// still found.
				if (child.IsContainer)
				{
					PlugInNode found = child.FindChildByUniqueID(uniqueID);
					if (null != found)
						return found;
				}
			}
			return null;
		}

		/// <summary>The plug-in with the class ID below this node, null when there is none.</summary>
		public PlugInNode GetChildByClassID(Guid classID)
		{
			// Follows the same depth-first search as FindChildByUniqueID, but matches the class ID
			// exactly.
			foreach (PlugInNode child in this)
			{
				if (!child.IsContainer && child.ClassID == classID)
					return child;
				if (child.IsContainer)
				{
					PlugInNode found = child.GetChildByClassID(classID);
					if (null != found)
						return found;
				}
			}
			return null;
		}

		public IEnumerator<PlugInNode> GetEnumerator()
		{
			int count = Count;
			for (int i = 0; i < count; ++i)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public override bool Equals(object obj)
		{
			PlugInNode other = obj as PlugInNode;
			// Identity is the node ID within the same host COM object; cached info does not take
			// part.
			return null != other && other.myNodeID == myNodeID && ReferenceEquals(other.myCOM, myCOM);
		}

		public override int GetHashCode() { return (int)myNodeID; }

		/// <summary>
		/// Calling ToString triggers Load, which makes a host call the first time.
		/// </summary>
		public override string ToString() { return Name; }
	}

	/// <summary>An envelope (volume, pan, composite level ...) of an envelope owner.</summary>
	public class Envelope
	{
		/// <summary>
		/// Null while the envelope is detached; AddSelf sets it and RemoveSelf clears it.
		/// </summary>
		private IEnvelopeOwner myOwner;
		private readonly EnvelopeType myType;

		/// <summary>
		/// Creates a detached envelope of a type, ready to be added to an owner.
		/// </summary>
		public Envelope(EnvelopeType type)
		{
			myType = type;
		}

		internal Envelope(IEnvelopeOwner owner, EnvelopeType type)
		{
			myOwner = owner;
			myType = type;
		}

		public EnvelopeType Type { get { return myType; } }
		public IEnvelopeOwner Owner { get { return myOwner; } }
		public bool IsValid() { return null != myOwner; }

		public int Index
		{
			get
			{
				if (!IsValid())
					return -1;
				int index;
				// The host looks the envelope up by its type, so within one owner the type acts as
				// the envelope's identity.
				myOwner.EnvelopeCOM.GetIndex((int)myType, out index);
				return index;
			}
		}

		public EnvelopePoints Points
		{
			get
			{
				if (!IsValid())
					throw new ApplicationException(Vegas.LRZ("errInvalidEnvelope"));
				// Throws rather than return an empty list, because points exist only on an
				// envelope the host knows.
				return new EnvelopePoints(myOwner, myType);
			}
		}

		public static bool IsSubBusType(EnvelopeType type)
		{
			// Tests a half-open range on the integer value, so unnamed values count too; for
			// example, type 3 or 63 gives true, and 64 gives false.
			return (int)EnvelopeType.BusA <= (int)type && (int)type < (int)EnvelopeType.FXBus1;
		}

		public static bool IsFXBusType(EnvelopeType type)
		{
			// Half-open range from 64 up to, but not including, 128; for example, 127 gives true
			// and 128 (Composite) gives false.
			return (int)EnvelopeType.FXBus1 <= (int)type && (int)type < (int)EnvelopeType.Composite;
		}

		internal int AddSelf(IEnvelopeOwner owner)
		{
			if (IsValid())
				throw new ApplicationException(Vegas.LRZ("errEnvAdded"));
			// The owner's own check runs before the host is asked, so a rejected type leaves the
			// envelope detached.
			if (!owner.CanAddEnvelope(myType))
				throw new ApplicationException(Vegas.LRZ("errInvalidEnvType"));
			int index;
			owner.EnvelopeCOM.AddEnvelope((int)myType, out index);
			// The owner is recorded only after the host call returns, so an exception from the
			// host leaves the envelope detached.
			myOwner = owner;
			return index;
		}

		internal bool RemoveSelf()
		{
			if (!IsValid() || myOwner.IsImmutableEnvelope(myType))
				return false;
			if (MS.Failed(myOwner.EnvelopeCOM.RemoveEnvelope((int)myType)))
				return false;
			myOwner = null;
			return true;
		}

		public override bool Equals(object obj)
		{
			Envelope other = obj as Envelope;
			// Requires a valid envelope; two envelopes are equal when they share the type and
			// their owners are equal.
			return null != other && other.myType == myType && IsValid() && myOwner.Equals(other.myOwner);
		}

		/// <summary>
		/// Uses the type as the hash, which agrees with the type comparison in Equals.
		/// </summary>
		public override int GetHashCode() { return (int)myType; }
	}

	#region OFX

	/// <summary>The OFX parameters of an effect.</summary>
	public class OFXEffect
	{
		private readonly Effect myEffect;
		private readonly IOFXPlugCOM myCOM;

		internal OFXEffect(Effect effect, IOFXPlugCOM com)
		{
			myEffect = effect;
			myCOM = com;
		}

		public Effect Effect { get { return myEffect; } }

		/// <summary>The parameter with the name, null when there is none.</summary>
		public OFXParameter FindParameterByName(string name)
		{
			int paramID;
			myCOM.FindParameter(name, out paramID);
			// The host reports a parameter that is not found as a negative ID.
			if (0 > paramID)
				return null;
			string paramName, label;
			OFXParameterType type;
			myCOM.GetParameterInfo(paramID, out paramName, out label, out type);
			// The host's parameter type selects the wrapper subclass. String and Custom both get
			// the string wrapper, and any other type gets the plain base class with no Value.
			switch (type)
			{
				case OFXParameterType.Boolean: return new OFXBooleanParameter(this, myCOM, paramID, paramName, label, type);
				case OFXParameterType.Choice: return new OFXChoiceParameter(this, myCOM, paramID, paramName, label, type);
				case OFXParameterType.Integer: return new OFXIntegerParameter(this, myCOM, paramID, paramName, label, type);
				case OFXParameterType.Double: return new OFXDoubleParameter(this, myCOM, paramID, paramName, label, type);
				case OFXParameterType.Double2D: return new OFXDouble2DParameter(this, myCOM, paramID, paramName, label, type);
				case OFXParameterType.RGBA: return new OFXRGBAParameter(this, myCOM, paramID, paramName, label, type);
				case OFXParameterType.String:
				case OFXParameterType.Custom: return new OFXStringParameter(this, myCOM, paramID, paramName, label, type);
				default: return new OFXParameter(this, myCOM, paramID, paramName, label, type);
			}
		}
	}

	/// <summary>A parameter of an OFX effect.</summary>
	public class OFXParameter
	{
		protected readonly OFXEffect myOwner;
		/// <summary>
		/// Internal so that OFXKeyframe can copy the parameter ID from its owner.
		/// </summary>
		internal readonly IOFXPlugCOM myCOM;
		internal readonly int myParamID;
		private readonly string myName, myLabel;
		private readonly OFXParameterType myType;

		internal OFXParameter(OFXEffect owner, IOFXPlugCOM com, int paramID, string name, string label, OFXParameterType type)
		{
			myOwner = owner;
			myCOM = com;
			myParamID = paramID;
			myName = name;
			myLabel = label;
			myType = type;
		}

		public OFXEffect Owner { get { return myOwner; } }
		public string Name { get { return myName; } }
		public string Label { get { return myLabel; } }
		public OFXParameterType ParameterType { get { return myType; } }

		/// <summary>Tells the plug-in that the value was changed from outside.</summary>
		public void ParameterChanged() { myCOM.ParameterChanged(myParamID); }
	}

	public class OFXBooleanParameter : OFXParameter
	{
		internal OFXBooleanParameter(OFXEffect owner, IOFXPlugCOM com, int paramID, string name, string label, OFXParameterType type) : base(owner, com, paramID, name, label, type) { }

		public bool Value
		{
			get { bool value; myCOM.GetBool(myParamID, out value); return value; }
			set { myCOM.SetBool(myParamID, value); }
		}
	}

	public class OFXChoiceParameter : OFXParameter
	{
		internal OFXChoiceParameter(OFXEffect owner, IOFXPlugCOM com, int paramID, string name, string label, OFXParameterType type) : base(owner, com, paramID, name, label, type) { }

		public OFXChoice[] Choices
		{
			get
			{
				string[] names;
				myCOM.GetChoices(myParamID, out names);
				// A null list from the host is treated as no choices, so Value on such a parameter
				// throws for any index.
				names = names ?? new string[0];
				OFXChoice[] choices = new OFXChoice[names.Length];
				for (int i = 0; i < names.Length; ++i)
					choices[i] = new OFXChoice(names[i], i);
				return choices;
			}
		}

		public OFXChoice Value
		{
			// Builds the full Choices array on each read and indexes it with the host's current
			// choice.
			get { int index; myCOM.GetChoice(myParamID, out index); return Choices[index]; }
			set
			{
				if (null == value)
					throw new ArgumentNullException();
				// Only the choice's index reaches the host; its name is not checked against the
				// list.
				myCOM.SetChoice(myParamID, value.Index);
			}
		}
	}

	public class OFXIntegerParameter : OFXParameter
	{
		internal OFXIntegerParameter(OFXEffect owner, IOFXPlugCOM com, int paramID, string name, string label, OFXParameterType type) : base(owner, com, paramID, name, label, type) { }

		public int Value
		{
			get { int value; myCOM.GetInteger(myParamID, out value); return value; }
			set { myCOM.SetInteger(myParamID, value); }
		}
	}

	public class OFXDoubleParameter : OFXParameter
	{
		internal OFXDoubleParameter(OFXEffect owner, IOFXPlugCOM com, int paramID, string name, string label, OFXParameterType type) : base(owner, com, paramID, name, label, type) { }

		public double Value
		{
			// A scalar double is component 0 of the parameter.
			get { double value; myCOM.GetDouble(myParamID, 0, out value); return value; }
			set { myCOM.SetDouble(myParamID, 0, value); }
		}
	}

	public class OFXDouble2DParameter : OFXParameter
	{
		internal OFXDouble2DParameter(OFXEffect owner, IOFXPlugCOM com, int paramID, string name, string label, OFXParameterType type) : base(owner, com, paramID, name, label, type) { }

		public OFXDouble2D Value
		{
			get
			{
				OFXDouble2D value;
				// Components 0 and 1 map to X and Y.
				myCOM.GetDouble(myParamID, 0, out value.X);
				myCOM.GetDouble(myParamID, 1, out value.Y);
				return value;
			}
			set
			{
				myCOM.SetDouble(myParamID, 0, value.X);
				myCOM.SetDouble(myParamID, 1, value.Y);
			}
		}
	}

	public class OFXRGBAParameter : OFXParameter
	{
		internal OFXRGBAParameter(OFXEffect owner, IOFXPlugCOM com, int paramID, string name, string label, OFXParameterType type) : base(owner, com, paramID, name, label, type) { }

		public OFXColor Value
		{
			get
			{
				OFXColor value;
				// Components 0 to 3 map to R, G, B and A in that order.
				myCOM.GetDouble(myParamID, 0, out value.R);
				myCOM.GetDouble(myParamID, 1, out value.G);
				myCOM.GetDouble(myParamID, 2, out value.B);
				myCOM.GetDouble(myParamID, 3, out value.A);
				return value;
			}
			set
			{
				myCOM.SetDouble(myParamID, 0, value.R);
				myCOM.SetDouble(myParamID, 1, value.G);
				myCOM.SetDouble(myParamID, 2, value.B);
				myCOM.SetDouble(myParamID, 3, value.A);
			}
		}
	}

	public class OFXStringParameter : OFXParameter
	{
		internal OFXStringParameter(OFXEffect owner, IOFXPlugCOM com, int paramID, string name, string label, OFXParameterType type) : base(owner, com, paramID, name, label, type) { }

		public string Value
		{
			get { string value; myCOM.GetString(myParamID, out value); return value; }
			set { myCOM.SetString(myParamID, value); }
		}
	}

	/// <summary>An RGBA colour of an OFX parameter, components 0..1.</summary>
	public struct OFXColor
	{
		public double R;
		public double G;
		public double B;
		public double A;

		public OFXColor(double r, double g, double b, double a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}
	}

	/// <summary>Base of the keyframes of an OFX parameter.</summary>
	public abstract class OFXKeyframe
	{
		/// <summary>
		/// Subclasses read and write control points through the helpers below, using this
		/// parameter's host handle.
		/// </summary>
		protected readonly OFXParameter myOwner;
		protected readonly IOFXPlugCOM myCOM;
		protected readonly int myParamID;
		private readonly int myKeyframeID;

		internal OFXKeyframe(OFXParameter owner, IOFXPlugCOM com, int keyframeID)
		{
			myOwner = owner;
			myCOM = com;
			// The parameter ID is copied from the owning parameter, so a keyframe always addresses
			// that parameter.
			myParamID = owner.myParamID;
			myKeyframeID = keyframeID;
		}

		public int KeyframeID { get { return myKeyframeID; } }

		protected OFXControlPoint GetControlPoint(OFXControlPointType type, int index)
		{
			long time;
			double value;
			myCOM.GetControlPoint(myParamID, myKeyframeID, type, index, out time, out value);
			Effect effect = myOwner.Owner.Effect;
			// Times arrive in nanoseconds and are converted using the project of the effect that
			// owns the parameter, reached through parameter, OFXEffect and then Effect.
			return new OFXControlPoint(ProjectTimecode.FromNanos(effect.Project, time), value);
		}

		protected void SetControlPoint(OFXControlPointType type, int index, OFXControlPoint point)
		{
			// The time is checked before the host call; the value is sent unchanged.
			if (null == point.Time)
				throw new ArgumentNullException();
			myCOM.SetControlPoint(myParamID, myKeyframeID, type, index, point.Time.Nanos, point.Value);
		}
	}

	#endregion
}
