/*
 * Builds parse-class data structures from XML by reflection. fill_Object matches each child
 * element to a public instance field of the same name and stores what get_Value builds for it.
 * get_Value picks a reader by field type and name, calling itself for list entries and fill_Object
 * for structures. find_Type resolves element names to types, so a list entry or a single child
 * element can choose the concrete type to create. Elements without a matching field, and
 * structures that cannot be created, are reported through ThrowMuxErr.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;

namespace DBComp.dBparse
{
    /// <summary>
    /// The XML form of the database description: one element per field of the parse classes'
    /// data structures, named as the field. Numbers are decimal, reserved fields, hex binaries and
    /// padding words hexadecimal, flags xs:boolean. A list or array holds one element per entry,
    /// named after the entry's type (e.g. &lt;loop_Title&gt;&lt;Title&gt;...&lt;/Title&gt;&lt;/loop_Title&gt;,
    /// hexBinary for a byte string such as a navigation command);
    /// a field of a base type holds one element naming the derived type (e.g. Title_mobj).
    /// </summary>
    abstract partial class CParseBase
    {
        /// <summary>
        /// Fills pTarget (a boxed struct or an object) from the child elements of pNode; nested
        /// types are looked up in pOwner (the parse class that declares them).
        /// </summary>
        protected void fill_Object(XmlNode pNode, object pTarget, Type pOwner)
        {
            Type type = pTarget.GetType();
            // A list that gets no element in the XML still ends up as an empty ArrayList instead
            // of null; when pTarget is a boxed struct, SetValue changes that boxed copy, which is
            // what the caller keeps.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(ArrayList) && field.GetValue(pTarget) == null)
                {
                    field.SetValue(pTarget, new ArrayList());
                }
            }
            foreach (XmlNode pChild in pNode.ChildNodes)
            {
                // Text, whitespace and comment nodes are skipped.
                if (pChild.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                // Names match case-sensitively, and only public instance fields are considered.
                FieldInfo field = type.GetField(pChild.LocalName, BindingFlags.Public | BindingFlags.Instance);
                if (field == null)
                {
                    ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_ST_INVALID_PARAMETER, type.Name + "." + pChild.LocalName);
                }
                field.SetValue(pTarget, get_Value(pChild, field.FieldType, field.Name, pOwner));
            }
        }

        private object get_Value(XmlNode pNode, Type pType, string pName, Type pOwner)
        {
            // An ordinal prefix test: a field whose name starts with reserved is read with the
            // reserved-field reader for its width.
            bool reserved = pName.StartsWith("reserved", StringComparison.Ordinal);
            if (pType == typeof(string))
            {
                string s = null;
                m_pXMLItem.GetString(pNode, ref s);
                return s;
            }
            if (pType == typeof(bool))
            {
                bool b = false;
                m_pXMLItem.GetBoolean(pNode, ref b);
                return b;
            }
            if (pType == typeof(byte))
            {
                byte by = 0;
                if (reserved) m_pXMLItem.GetReservedForFutureUse(pNode, ref by);
                else m_pXMLItem.GetByte(pNode, ref by);
                return by;
            }
            if (pType == typeof(UInt16))
            {
                UInt16 w = 0;
                // Tested before the plain reserved prefix, because reserved_for_word_align also
                // starts with reserved.
                if (pName.StartsWith("reserved_for_word_align", StringComparison.Ordinal)) m_pXMLItem.GetReservedForWordAllign(pNode, ref w);
                else if (reserved) m_pXMLItem.GetReservedForFutureUse(pNode, ref w);
                else m_pXMLItem.GetUInt(pNode, ref w);
                return w;
            }
            if (pType == typeof(UInt32))
            {
                UInt32 dw = 0;
                if (reserved) m_pXMLItem.GetReservedForFutureUse(pNode, ref dw);
                else dw = XmlConvert.ToUInt32(pNode.InnerText.Trim());
                return dw;
            }
            if (pType == typeof(UInt64))
            {
                UInt64 qw = 0;
                if (reserved) m_pXMLItem.GetReservedForFutureUse(pNode, ref qw);
                else qw = XmlConvert.ToUInt64(pNode.InnerText.Trim());
                return qw;
            }
            if (pType == typeof(Int32) || pType == typeof(Int64) || pType == typeof(Int16) || pType.IsEnum)
            {
                // Signed numbers and enums are read as a decimal Int64. An enum takes the numeric
                // value, so 27 selects the member valued 0x1B, and Convert.ChangeType throws
                // OverflowException for a value outside the target's range.
                long l = XmlConvert.ToInt64(pNode.InnerText.Trim());
                return pType.IsEnum ? Enum.ToObject(pType, l) : Convert.ChangeType(l, pType);
            }
            if (pType == typeof(byte[]))
            {
                byte[] buff = null;
                m_pXMLItem.GetHexBinary(pNode, ref buff);
                return buff;
            }
            if (pType == typeof(ArrayList) || pType.IsArray)
            {
                ArrayList list = new ArrayList();
                foreach (XmlNode pItem in pNode.ChildNodes)
                {
                    if (pItem.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    // Every entry of a loop_Padding_word list is read as a 16-bit padding word,
                    // whatever the entry element is named.
                    if (pName.StartsWith("loop_Padding_word", StringComparison.Ordinal))
                    {
                        UInt16 word = 0;
                        m_pXMLItem.GetPaddingWord(pItem, ref word);
                        list.Add(word);
                    }
                    else
                    {
                        // An array fixes its element type; an ArrayList entry is resolved from the
                        // entry's element name, e.g. <Title> inside loop_Title resolves to the
                        // nested type Title.
                        Type itemType = pType.IsArray ? pType.GetElementType() : find_Type(pItem.LocalName, pOwner, typeof(object));
                        // A name that resolves to a subtype of itemType is used instead, so an
                        // array of a base type can hold derived entries; otherwise itemType itself
                        // is used.
                        list.Add(get_Value(pItem, find_Type(pItem.LocalName, pOwner, itemType) ?? itemType, pItem.LocalName, pOwner));
                    }
                }
                if (!pType.IsArray)
                {
                    return list;
                }
                // Entries were collected boxed; copying them into an array created with the
                // element type gives the strongly typed array the field expects.
                Array array = Array.CreateInstance(pType.GetElementType(), list.Count);
                list.CopyTo(array);
                return array;
            }

            // a structure: a derived type is named by the only child element
            Type target = pType;
            XmlNode pBody = pNode;
            XmlElement pFirst = first_Element(pNode);
            // A derived type is chosen only when the first element child has no following sibling
            // node, its name resolves to a subtype of pType and it is not also a field of pType.
            // For example, a lone <Title_mobj> makes Title_mobj the type and that child the body
            // to fill.
            if (pFirst != null && pFirst.NextSibling == null)
            {
                Type derived = find_Type(pFirst.LocalName, pOwner, pType);
                if (derived != null && pType.GetField(pFirst.LocalName) == null)
                {
                    target = derived;
                    pBody = pFirst;
                }
            }
            // Abstract types and classes without a parameterless constructor are reported, since
            // Activator.CreateInstance needs one; value types can always be created.
            if (target.IsAbstract || (!target.IsValueType && target.GetConstructor(Type.EmptyTypes) == null))
            {
                ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_ST_INVALID_PARAMETER, pNode.LocalName);
            }
            object value = Activator.CreateInstance(target);
            fill_Object(pBody, value, pOwner);
            return value;
        }

        private static XmlElement first_Element(XmlNode pNode)
        {
            foreach (XmlNode pChild in pNode.ChildNodes)
            {
                if (pChild.NodeType == XmlNodeType.Element)
                {
                    return (XmlElement)pChild;
                }
            }
            return null;
        }

        /// <summary>A type named pName nested in pOwner (or a System type) that is a pBase.</summary>
        private static Type find_Type(string pName, Type pOwner, Type pBase)
        {
            // hexBinary names a byte-string entry and maps to byte[] when pBase accepts it.
            if (pName == "hexBinary")
            {
                return pBase.IsAssignableFrom(typeof(byte[])) ? typeof(byte[]) : null;
            }
            // Lookup order is types nested in pOwner, then types nested in CCreateEPMap, then
            // System types, so UInt16 resolves to System.UInt16; a type that is not a pBase yields
            // null.
            Type t = pOwner.GetNestedType(pName, BindingFlags.Public | BindingFlags.NonPublic)
                ?? typeof(CCreateEPMap).GetNestedType(pName, BindingFlags.Public | BindingFlags.NonPublic)
                ?? Type.GetType("System." + pName);
            return (t != null && pBase.IsAssignableFrom(t)) ? t : null;
        }
    }
}
