using System;
using System.Windows.Forms;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// Base class for keyframes.  Implemented by specific keyframe types.
	/// </summary>
	public abstract class OFXKeyframe<T> : OFXKeyframe
	{
		/// <summary>
		/// Value of the parameter
		/// </summary>
		public abstract T Value { get; set; }

		/// <summary>
		/// Only the typed value is added here; identity, owner and COM link are kept by the base
		/// keyframe.
		/// </summary>
		internal OFXKeyframe(OFXParameter owner, IOFXPlugCOM com, int keyframeID)
			: base(owner, com, keyframeID)
		{
			// do nothing
		}
	}

	public class OFXBooleanKeyframe : OFXKeyframe<bool>
	{
		internal OFXBooleanKeyframe(OFXParameter owner, IOFXPlugCOM com, int keyframeID)
			: base(owner, com, keyframeID)
		{
			// do nothing
		}

		/// <summary>
		/// Get/Set the value of this keyframe
		/// </summary>
		public override Boolean Value
		{
			get
			{
				Boolean result;
				// The host fills result through the out parameter; nothing here checks a status,
				// so a failed call returns the default false.
				myCOM.GetBoolKf(myParamID, KeyframeID, out result);
				return result;
			}
			set
			{
				myCOM.SetBoolKf(myParamID, KeyframeID, value);
			}
		}
	}

	public class OFXChoiceKeyframe : OFXKeyframe<OFXChoice>
	{
		internal OFXChoiceKeyframe(OFXParameter owner, IOFXPlugCOM com, int keyframeID)
			: base(owner, com, keyframeID)
		{
			// do nothing
		}

		/// <summary>
		/// Get/Set the value of this keyframe
		/// </summary>
		public override OFXChoice Value
		{
			get
			{
				int result;
				myCOM.GetChoiceKf(myParamID, KeyframeID, out result);

				OFXChoiceParameter owner = (OFXChoiceParameter)myOwner;
				// The stored value is an index into the owner's Choices list, so it must stay
				// within that list's range or the lookup throws; the cast assumes this keyframe
				// always belongs to a choice parameter.
				return owner.Choices[result];
			}
			set
			{
				// Only the index is sent to the host, so a choice must come from this parameter's
				// own Choices list for the index to mean the same entry.
				myCOM.SetChoiceKf(myParamID, KeyframeID, value.Index);
			}
		}
	}

	public class OFXIntegerKeyframe : OFXKeyframe<int>
	{
		internal OFXIntegerKeyframe(OFXParameter owner, IOFXPlugCOM com, int keyframeID)
			: base(owner, com, keyframeID)
		{
			// do nothing
		}

		/// <summary>
		/// Get/Set the value of this keyframe
		/// </summary>
		/// <value>The value.</value>
		public override Int32 Value
		{
			get
			{
				Int32 result;
				myCOM.GetIntegerKf(myParamID, KeyframeID, out result);
				return result;
			}
			set
			{
				myCOM.SetIntegerKf(myParamID, KeyframeID, value);
			}
		}
	}

	public class OFXDoubleKeyframe : OFXKeyframe<double>
	{
		internal OFXDoubleKeyframe(OFXParameter owner, IOFXPlugCOM com, int keyframeID)
			: base(owner, com, keyframeID)
		{
			// do nothing
		}

		/// <summary>
		/// Get/Set the value of this keyframe
		/// </summary>
		public override Double Value
		{
			get
			{
				Double result;
				myCOM.GetDoubleKf(myParamID, KeyframeID, out result);
				return result;
			}
			set
			{
				myCOM.SetDoubleKf(myParamID, KeyframeID, value);
			}
		}

		/// <summary>
		/// Control point preceding this keyframe.
		/// </summary>
		public OFXControlPoint PrevControlPoint
		{
			get
			{
				// Index 0 selects the single control point on the preceding side of the curve
				// segment.
				return GetControlPoint(OFXControlPointType.Prev, 0);
			}
			set
			{
				SetControlPoint(OFXControlPointType.Prev, 0, value);
			}
		}

		/// <summary>
		/// Control point following this keyframe.
		/// </summary>
		public OFXControlPoint NextControlPoint
		{
			get
			{
				// Index 0 selects the single control point on the following side of the curve
				// segment.
				return GetControlPoint(OFXControlPointType.Next, 0);
			}
			set
			{
				SetControlPoint(OFXControlPointType.Next, 0, value);
			}
		}
	}

	public class OFXStringKeyframe : OFXKeyframe<string>
	{
		internal OFXStringKeyframe(OFXParameter owner, IOFXPlugCOM com, int keyframeID)
			: base(owner, com, keyframeID)
		{
			// do nothing
		}

		/// <summary>
		/// Get/Set the value of this keyframe
		/// </summary>
		public override String Value
		{
			get
			{
				String result;
				myCOM.GetStringKf(myParamID, KeyframeID, out result);
				return result;
			}
			set
			{
				myCOM.SetStringKf(myParamID, KeyframeID, value);
			}
		}
	}

	/// <summary>
	/// Custom parameters carry their value as a string but go through the separate custom
	/// accessors, not the string ones.
	/// </summary>
	public class OFXCustomKeyframe : OFXKeyframe<string>
	{
		internal OFXCustomKeyframe(OFXParameter owner, IOFXPlugCOM com, int keyframeID)
			: base(owner, com, keyframeID)
		{
			// do nothing
		}

		/// <summary>
		/// Get/Set the value of this keyframe
		/// </summary>
		public override String Value
		{
			get
			{
				String result;
				myCOM.GetCustomKf(myParamID, KeyframeID, out result);
				return result;
			}
			set
			{
				myCOM.SetCustomKf(myParamID, KeyframeID, value);
			}
		}
	}

	/// <summary>
	/// A value type, so a control point read from a keyframe is a copy; changing its fields has no
	/// effect until it is assigned back through the setter.
	/// </summary>
	public struct OFXControlPoint
	{
		/// <summary>
		/// Time of the control point
		/// </summary>
		public Timecode Time;
		/// <summary>
		/// Value of the control point
		/// </summary>
		public double Value;

		/// <param name="time">Time for the control point.</param>
		/// <param name="val">Value for the control point.</param>
		public OFXControlPoint(Timecode time, double val)
		{
			Time = time;
			Value = val;
		}
	}

	public class OFXChoice
	{
		public readonly string Name;
		public readonly int Index;

		/// <summary>
		/// Index is the position the host uses for this choice and must match its place in the
		/// owning parameter's list.
		/// </summary>
		internal OFXChoice(string name, int index)
		{
			Name = name;
			Index = index;
		}

		/// <summary>
		/// Override base method to return name of the choice
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
