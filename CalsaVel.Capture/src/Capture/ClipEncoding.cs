/*
 * Describes the file encodings a captured clip can be written in, each with an ID, an optional
 * renderer GUID and an optional format code. Every instance registers itself by ID in a static
 * dictionary as it is built. The static arrays below create the shown instances when the type
 * initializes, and FindClipEncodingByID looks them up there. EncodingsForFormat chooses one of
 * those arrays from a capture stream's format code, and AddEncodingParameters copies an encoding's
 * non-default settings into a message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using Message = CalsaVel.RaldaVo.Message;

namespace CalsaVel.Capture
{
	public class ClipEncoding
	{
		// public properties

		public readonly string ID;
		public readonly Guid RendererID;
		public readonly UInt32 FormatCode;
		
		// protected ctors

		protected ClipEncoding(string id)
		{
			ID = id;
			RendererID = Guid.Empty;
			FormatCode = 0;
			// A later encoding with the same ID replaces the earlier entry. UYVYAVI is built
			// twice, so the registry keeps the instance from HDSDIClipEncodings, which is
			// initialized after SDSDIClipEncodings.
			AllClipEncodings[id] = this;
		}

		protected ClipEncoding(string id, Guid rendererID)
		{
			ID = id;
			RendererID = rendererID;
			FormatCode = 0;
			AllClipEncodings[id] = this;
		}

		protected ClipEncoding(string id, Guid rendererID, UInt32 formatCode)
		{
			ID = id;
			RendererID = rendererID;
			FormatCode = formatCode;
			AllClipEncodings[id] = this;
		}

		// overridden public methods

		public override bool Equals(object other)
		{
			if (null == other)
				{ return false; }

			ClipEncoding clipEncoding = other as ClipEncoding;

			if (null == clipEncoding)
				{ return false; }

			// Equality is by ID alone, so the two UYVYAVI instances compare equal although they
			// are separate objects.
			return (ID == clipEncoding.ID);
		}

		public override int GetHashCode()
		{
			// Hashes ID only, consistent with Equals.
			return ID.GetHashCode();
		}
		
		// public methods

		public bool IsSimilarFormat(string otherID)
		{
			// Compares only the last three characters of otherID with the end of ID,
			// case-sensitively. For example, IMXMXF against HD422MXF matches on MXF, while DVAVI
			// against HDVM2T does not, and IDs shorter than three characters never match.
			if (String.IsNullOrEmpty(otherID))
				{ return false; }
			
			if (3 > otherID.Length)
				{ return false; }

			if (String.IsNullOrEmpty(ID))
				{ return false; }

			if (3 > ID.Length)
				{ return false; }
			
			return ID.EndsWith(otherID.Substring(otherID.Length - 3));
		}

		public override string ToString()
		{
			// The display text is looked up under the key itmEncode followed by ID.
			return RC.LRZ("itmEncode" + ID);
		}

		public bool AddEncodingParameters(Message msg)
		{
			bool addedParam = false;
			
			// Only non-default fields are added, so encodings built with the one-argument
			// constructor add nothing and return false.
			if (Guid.Empty != RendererID)
			{
				msg.AddGuid("render-class-id", RendererID);
				addedParam = true;
			}
			
			if (0 != FormatCode)
			{
				msg.AddUInt32("format-code", FormatCode);
				addedParam = true;
			}
			
			return addedParam;
		}

		// public static methods

		public static ClipEncoding FindClipEncodingByID(string id)
		{
			if (String.IsNullOrEmpty(id))
				{ return null; }

			ClipEncoding clipEnc = null;
			// TryGetValue leaves clipEnc null for an unknown ID.
			AllClipEncodings.TryGetValue(id, out clipEnc);
			return clipEnc;
		}

		public static ClipEncoding[] EncodingsForFormat(CaptureStreamFormatInfo streamInfo)
		{
			switch (streamInfo.FormatCode)
			{
				case 0x5354324D:	// 'M2TS'
					return HDVClipEncodings;

				case 0x64737664:	// 'dvsd'
					return DVClipEncodings;

				case 0x59565955:	// 'UYVY'
					// Frames under 720 lines use the SD list and taller frames the HD list; for
					// example, a height of 576 picks SDSDIClipEncodings and 1080 picks
					// HDSDIClipEncodings.
					return (720 > streamInfo.VideoHeight) ? SDSDIClipEncodings : HDSDIClipEncodings;

				case 0x30313276:	// 'v210'
					return SDI10BitClipEncodings;

				case 0x20524742:	// 'BGR '
				case 0x41524742:	// 'BGRA'
					return RGBClipEncodings;

				default:
					break;
			}

			// Unrecognised format codes yield null rather than UnknownClipEncodings, so callers
			// must handle null.
			return null;
		}

		// protected data

		static protected Dictionary<string, ClipEncoding> AllClipEncodings = new Dictionary<string, ClipEncoding>();
		/// <summary>
		/// Static initializers run in textual order, so the dictionary and these GUIDs exist before
		/// the array initializers below construct encodings that use them.
		/// </summary>
		static protected Guid AVIRendererID = new Guid("EA9D287B-C85A-11D3-BB3A-0000008FDEB6");
		static protected Guid MXFRendererID = new Guid("F8B60F55-B934-43DD-AEDA-4ED67F17F6DB");

		// public data

		public static ClipEncoding[] HDVClipEncodings = new ClipEncoding[] {
			new ClipEncoding("HDVM2T")
		};

		public static ClipEncoding[] DVClipEncodings = new ClipEncoding[] {
			new ClipEncoding("DVAVI")
		};

		public static ClipEncoding[] SDSDIClipEncodings = new ClipEncoding[] {
			new ClipEncoding("UYVYAVI", AVIRendererID),
			new ClipEncoding("IMXMXF", MXFRendererID, 0x5F786D69)		// 'imx_'
		};

		public static ClipEncoding[] HDSDIClipEncodings = new ClipEncoding[] {
			new ClipEncoding("UYVYAVI", AVIRendererID),
			new ClipEncoding("HD422MXF", MXFRendererID, 0x32323468)	// 'h422'
		};

		public static ClipEncoding[] SDI10BitClipEncodings = new ClipEncoding[] {
			new ClipEncoding("v210AVI", AVIRendererID)
		};

		public static ClipEncoding[] RGBClipEncodings = new ClipEncoding[] {
			new ClipEncoding("RGBAVI", AVIRendererID)
		};

		public static ClipEncoding[] UnknownClipEncodings = new ClipEncoding[] {
			new ClipEncoding("UNKNOWN")
		};
	}
}
