/*
 * Serializes an ArrayList of clips by handing each clip to the inherited single-clip
 * XmlClipSerializer. ToXml wraps every clip in its own Clip child element, and FromXml reads back
 * exactly those Clip children, so the two stay symmetric.
 */
using System;
using System.Collections;
using System.Xml;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Capture
{
	public class XmlClipListSerializer : XmlClipSerializer
	{
		// public ctors

		public XmlClipListSerializer(CaptureController controller) : base(controller)
		{
		}

		// interface public methods

		public override Object FromXml(XmlElement elt)
		{
			ArrayList list = new ArrayList();
			
			// SelectNodes with a bare name matches only direct child elements named Clip, so other
			// children are ignored and an element with none gives an empty list.
			foreach (XmlElement clipElt in elt.SelectNodes("Clip"))
			{
				list.Add(base.FromXml(clipElt));
			}

			return list;
		}

		public override void ToXml(XmlDocument doc, XmlElement elt, Object value)
		{
			ArrayList list = (ArrayList) value;
			XmlElement clipElt;

			// Clips are written in list order, and FromXml reads them back in that same order.
			foreach (Clip clip in list)
			{
				clipElt = doc.CreateElement("Clip");
				base.ToXml(doc, clipElt, clip);
				elt.AppendChild(clipElt);
			}
		}
	}
}
