/*
 * Defines named command strings and a marker that carries one of them with a parameter and
 * comment. Constructor values wait in addParams until AddSelf attaches the marker, then go out
 * through SetCommand and the Comment setter. After that, every command read and write calls
 * Validate and then myCOM with myMarkerID.
 */
namespace CalsaVel.Vegas
{
	/// <summary>
	/// Wraps a raw command string. ToString returns it unchanged and is what SetCommand sends to
	/// myCOM. No Equals is overridden, so instances compare by reference.
	/// </summary>
	public class MarkerCommandType
	{
		private string myCmd;
		public MarkerCommandType(string cmd)
		{
			myCmd = cmd;
		}
		public override string ToString()
		{
			return myCmd;
		}

		public static MarkerCommandType URL = new MarkerCommandType("URL");
		public static MarkerCommandType Text = new MarkerCommandType("TEXT");
		public static MarkerCommandType WMClosedCaption = new MarkerCommandType("WMClosedCaption");
		public static MarkerCommandType WMWMTextBodytext = new MarkerCommandType("WMTextBodytext");
		public static MarkerCommandType WMTextHeadline = new MarkerCommandType("WMTextHeadline");
		public static MarkerCommandType Title = new MarkerCommandType("Title");
		public static MarkerCommandType Author = new MarkerCommandType("Author");
		public static MarkerCommandType Copyright = new MarkerCommandType("Copyright");
		public static MarkerCommandType HotSpotPlay = new MarkerCommandType("HotSpotPlay");
		public static MarkerCommandType HotSpotBrowse = new MarkerCommandType("HotSpotBrowse");
		public static MarkerCommandType HotSpotSeek = new MarkerCommandType("HotSpotSeek");
		public static MarkerCommandType ScottEOM = new MarkerCommandType("SCOTT EOM");
		public static MarkerCommandType ScottCueIn = new MarkerCommandType("SCOTT Cue In");
		public static MarkerCommandType CEA608CC1 = new MarkerCommandType("608CC1");
		public static MarkerCommandType CEA608CC2 = new MarkerCommandType("608CC2");
		public static MarkerCommandType CEA608CC3 = new MarkerCommandType("608CC3");
		public static MarkerCommandType CEA608CC4 = new MarkerCommandType("608CC4");
	}

	public class CommandMarker : Marker
	{
		public CommandMarker()
			: base()
		{
		}
		public CommandMarker(Timecode position)
			: base(position, null, null)
		{
		}
		public CommandMarker(Timecode position, MarkerCommandType cmd, string param)
			: base(position, null, null)
		{
			addParams.cmd	= cmd;
			addParams.param	= param;
		}

		public CommandMarker(Timecode position, MarkerCommandType cmd, string param, string comment)
			: base(position, null, null)
		{
			addParams.cmd		= cmd;
			addParams.param		= param;
			addParams.comment	= comment;
		}

		internal override bool IsType(MarkerType type)
		{
			return (MarkerType.CommandMarker == type);
		}

		/// <summary>
		/// The stored command and comment are applied only after base.AddSelf, as SetCommand and
		/// the Comment setter both call myCOM for myMarkerID. A null cmd or comment is skipped, and
		/// the base return value is passed through.
		/// </summary>
		internal override int AddSelf(Project project, IMarkerCOM com)
		{
			int retVal = base.AddSelf(project, com);
			if (null != addParams.cmd)
			{
				SetCommand(addParams.cmd, addParams.param);
			}
			if (null != addParams.comment)
			{
				Comment = addParams.comment;
			}
			return retVal;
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
			if (!(obj is CommandMarker))
			{
				return false;
			}
			return MembersEqual((CommandMarker)obj);
		}

		public static bool operator ==(CommandMarker a, CommandMarker b)
		{
			// Casting to object compares references without recursing into this operator; two
			// nulls end here as equal.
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

		public static bool operator !=(CommandMarker a, CommandMarker b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string Label
		{
			get { return GetLabel(); }
			set { SetLabel(value);	}
		}

		/// <summary>
		/// Same text as Label, since both go through GetLabel and SetLabel.
		/// </summary>
		public string Comment
		{
			get { return GetLabel(); }
			set { SetLabel(value); }
		}

		public MarkerCommandType CommandType
		{
			get
			{
				Validate();
				string type;
				string param;

				myCOM.GetCommand(myMarkerID, out type, out param); 
				// A new instance is built from the stored string, so comparing it by reference
				// with a static field such as URL gives false even when the strings match.
				return  new MarkerCommandType(type);
			}
		}
		public string CommandParameter
		{
			get
			{
				Validate();
				string type;
				string param;

				myCOM.GetCommand(myMarkerID, out type, out param); 
				return  param;
			}
			set
			{
				// Reads the current type back from myCOM and writes it again with the new
				// parameter, so only the parameter changes.
				SetCommand(CommandType, value);
			}
		}
		public void SetCommand(MarkerCommandType cmdType, string param)
		{
			Validate();
			myCOM.SetCommand(myMarkerID, cmdType.ToString(), param);
		}
	}
}
