using System;
using System.Xml;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Capture
{
	/// <summary>
	/// Reads and writes one clip as attributes of an element: path, tape, comment, rating, the
	/// In and Out timecodes (with their SMPTE type) and the media identity.
	/// </summary>
	public class XmlClipSerializer : IObjectSerializer
	{
		protected CaptureController myController;

		public XmlClipSerializer(CaptureController controller)
		{
			myController = controller;
		}

		public virtual Object FromXml(XmlElement elt)
		{
			// The same controller later builds the timecodes, so with no controller both In and
			// Out stay null.
			Clip clip = new Clip(myController);
			clip.FilePath = elt.GetAttribute("path");
			clip.TapeName = elt.GetAttribute("tape");
			clip.Comment = elt.GetAttribute("comment");
			clip.Rating = elt.GetAttribute("rating");
			// GetAttribute returns an empty string for a missing attribute, which ReadTimecode
			// turns into a null timecode.
			clip.In = ReadTimecode(elt, "in");
			clip.Out = ReadTimecode(elt, "out");
			string identity = elt.GetAttribute("mediaIdentity");
			// A missing or empty attribute leaves MediaIdentity unset. Text that is not a GUID
			// makes the Guid constructor throw.
			if (identity.Length > 0)
				clip.MediaIdentity = new Guid(identity);
			return clip;
		}

		public virtual void ToXml(XmlDocument doc, XmlElement elt, Object value)
		{
			Clip clip = (Clip)value;
			elt.SetAttribute("path", clip.FilePath);
			elt.SetAttribute("tape", clip.TapeName);
			elt.SetAttribute("comment", clip.Comment);
			elt.SetAttribute("rating", clip.Rating);
			WriteTimecode(elt, "in", clip.In);
			WriteTimecode(elt, "out", clip.Out);
			// Guid.Empty is not written, and FromXml reads the missing attribute back as no
			// identity.
			if (clip.MediaIdentity != Guid.Empty)
				elt.SetAttribute("mediaIdentity", clip.MediaIdentity.ToString());
		}

		protected ISMPTETimecode ReadTimecode(XmlElement elt, string name)
		{
			string text = elt.GetAttribute(name);
			string type = elt.GetAttribute(name + "Type");
			if (text.Length == 0 || type.Length == 0 || myController == null)
				return null;
			// Enum.Parse accepts the numeric text that WriteTimecode writes as well as a member
			// name. Any other text throws ArgumentException.
			return myController.CreateTimecode((SMPTEType)Enum.Parse(typeof(SMPTEType), type), text);
		}

		protected static void WriteTimecode(XmlElement elt, string name, ISMPTETimecode tc)
		{
			// A null timecode writes neither attribute, and ReadTimecode reads that back as null.
			if (tc == null)
				return;
			string text = null;
			tc.CreateTimecodeString(ref text);
			elt.SetAttribute(name, text);
			// The type is stored as the enum's integer value rather than its name.
			elt.SetAttribute(name + "Type", ((int)tc.Type()).ToString());
		}
	}
}
