/*
 * Lets a SortedList be read and written by XmlSerializer. Each pair is stored as an <item> holding
 * <key> and <value>, and each part is written by the cached serializer for its type.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// A SortedList that XmlSerializer can write: one &lt;item&gt; a pair, holding &lt;key&gt; and &lt;value&gt;.
    /// </summary>
    public class SerializableSortedList<TKey, TValue> : SortedList<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keys = SerializerCache.GetSerializer(typeof(TKey));
            var values = SerializerCache.GetSerializer(typeof(TValue));
            // An empty element such as <list/> has no end tag, so this check must come before
            // ReadStartElement. Once the start is consumed there is nothing more to read.
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
                return;
            reader.MoveToContent();
            // The loop stops at the wrapper's end tag. Pairs are added to whatever the list
            // already holds, and a duplicate key makes Add throw.
            while (reader.NodeType == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                // The key serializer expects its own root element inside <key> and consumes it,
                // leaving the reader on </key>.
                var key = (TKey)keys.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)values.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                reader.MoveToContent();
                Add(key, value);
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keys = SerializerCache.GetSerializer(typeof(TKey));
            var values = SerializerCache.GetSerializer(typeof(TValue));
            // Writes only the items. XmlSerializer writes the wrapper element for an
            // IXmlSerializable, and enumeration yields pairs in key order.
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keys.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                values.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
