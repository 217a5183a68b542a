/*
 * Represents one word of a meta-text line as an ordered list of character nodes. Each node covers
 * a run of source text, starting at the word's TextSourceIndex. AppendWord cuts a span into
 * character nodes. The extent methods merge the characters' ranges into the word's horizontal and
 * vertical bounds. TransformMatrix feeds these bounds into the edit transform when the word's
 * center has moved or RenderStrength is below full. Text length, position lookup and the string
 * form all walk the list in order, so the list order must follow the source text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary.Shapes;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary.MetaText
{
    public class MetaTextWordNode : MetaTextSubNode
    {
        #region Constructors

        public MetaTextWordNode()
        {
            // Words default to a centered transform, and IsNonDefault reports any other center as
            // a change.
            EdTransform.Center = EditableMatrix.CenterPosition.Center;
        }

        public MetaTextWordNode(MetaTextCharacterNode charNode)
        {
            EdTransform.Center = EditableMatrix.CenterPosition.Center;
            AddCharacter(charNode);
        }

        /// <summary>
        /// Parent and TextSourceIndex must be set before AppendWord, because AppendWord computes
        /// its starting text position from TextSourceIndex.
        /// </summary>
        public MetaTextWordNode(MetaTextSpan span, int count, MetaTextLineNode parent, int textSourceIndex)
        {
            EdTransform.Center = EditableMatrix.CenterPosition.Center;
            this.parent = parent;
            TextSourceIndex = textSourceIndex;
            AppendWord(span, count);
        }

        #endregion

        #region Public properties

        [XmlIgnore]
        public override string ContextDescription
        {
            get { return ResManager.GetDisplayString(typeof(MetaTextWordNode), "_Word_Properties"); }
        }

        [XmlIgnore]
        [Display("_Character", -1, GenerateEditor = false)]
        public List<MetaTextCharacterNode> Characters
        {
            get { return characters; }
        }

        [XmlIgnore]
        public override int SelectedChildren
        {
            get 
            {
                int res = 0;
                foreach(MetaTextCharacterNode node in characters)
                    if (node.Selected)
                        res++;
                return res;
            }
        }

        [XmlIgnore]
        public MetaTextLineNode Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public override bool IsNonDefault
        {
            get
            {
                if (EdTransform.Center!=EditableMatrix.CenterPosition.Center)
                    return true;
                return base.IsNonDefault;
            }
        }

        [XmlIgnore]
        public override Matrix2D TransformMatrix
        {
            get
            {
                // The threshold 0.99999 treats a strength that is almost 1 as full. Otherwise the
                // matrix gets the word's extents: the horizontal one excludes trailing white space
                // and starts at 0, and the vertical one uses the alignment box.
                if ((EdTransform.Center == EditableMatrix.CenterPosition.Center) && (RenderStrength > 0.99999))
                    return EdTransform.GetMatrix();
                else
                    return EdTransform.GetMatrix(GetHorizontalExtent(false, false),
                                                 GetVerticalExtent(TextVerticalExtent.AlignmentBox),
                                                 RenderStrength, true);
            }
        }

        #endregion

        #region Public metods

        public override Range GetHorizontalExtent(bool includeTrailingWhiteSpace, bool absolute)
        {
            Range res = new Range();
            int count = characters.Count;
            // When trailing white space is excluded, count drops by one for every trailing character
            // whose text trims to empty, and only the first count characters are measured.
            if (!includeTrailingWhiteSpace)
            {
                // For characters "a", "b", " ", " " the count becomes 2. A word made only of white
                // space gets a count of 0, so nothing is merged into the result.
                for (int i = characters.Count - 1; i >= 0; i--)
                {
                    MetaTextCharacterNode node = characters[i];
                    if (node.ToString().Trim() == String.Empty)
                        count--;
                    else
                        break;
                }
            }

            bool anyReversed = false;
            for (int i = 0; i < count; i++)
            {
                MetaTextCharacterNode node = characters[i];
                Range range = node.GetHorizontalExtent(true, true);
                // If any character has a negative length, a positive merged range is flipped. For
                // example, Start 10, Length 20 becomes Start 30, Length -20, so the word stays
                // reversed like its characters.
                anyReversed = anyReversed || (range.Length < 0);
                res = Range.Union(res, range);
            }
            if (anyReversed && (res.Length > 0))
            {
                res.Start = res.Start + res.Length;
                res.Length = -res.Length;
            }

            // A relative extent keeps the length but moves Start to 0.
            if (!absolute)
                res.Start = 0;

            return res;
        }

        public override Range GetVerticalExtent(TextVerticalExtent type)
        {
            Range res = new Range();
            foreach (MetaTextCharacterNode node in characters)
                res = Range.Union(res, node.GetVerticalExtent(type));
            return res;
        }

        #endregion

        #region IMetaTextNode members

        public override IEnumerable<IMetaTextNode> SubNodes
        {
            get
            {
                foreach (MetaTextCharacterNode node in characters)
                    yield return node;
            }
        }

        public override RenderStatus.Level RenderLevel
        {
            get { return RenderStatus.Level.Word; }
        }

        #endregion

        #region Internal methods

        public void AppendWord(MetaTextSpan span, int count)
        {
            int nodeTextLength = 0;
            // The start position comes right after the text the word already holds, so repeated
            // calls continue the word. sourceIndex is the same position measured from the span's
            // start.
            int spanTextIndex = TextSourceIndex + GetTextLength();
            while (nodeTextLength < count)
            {
                int sourceIndex = spanTextIndex - span.TextSourceIndex;
                // Each node takes one text element, cut down to what is left of count. For
                // elements of length 2, 2, 2 and a count of 5, the nodes get 2, 2 and 1. A length
                // of zero or less ends the loop early.
                int nodeLength = (Math.Min(span.GetTextElementLength(sourceIndex), count - nodeTextLength));
                if (nodeLength <= 0)
                    break;
                bool isWhiteSpace = span.IsWhiteSpaceTextElement(sourceIndex);
                MetaTextCharacterNode node = new MetaTextCharacterNode(span, this, spanTextIndex, nodeLength, isWhiteSpace);
                characters.Add(node);
                nodeTextLength += nodeLength;
                spanTextIndex += nodeLength;
            }
        }

        public int GetTextLength()
        {
            int res = 0;
            foreach (MetaTextCharacterNode node in characters)
                res += node.TextLength;
            return res;
        }

        /// <summary>
        /// Maps an offset inside the word's text to the index of the character that covers it. For
        /// text lengths 1, 2, 1, offset 2 gives index 1. Offset 4 or a negative offset returns
        /// false with index -1.
        /// </summary>
        public bool GetCharacterNodeIndex(int characterPos, out int characterIndex)
        {
            int pos = 0;
            for (int i = 0; i < characters.Count; i++)
            {
                MetaTextCharacterNode node = characters[i];
                if ((characterPos >= pos) && (characterPos < pos + node.TextLength))
                {
                    characterIndex = i;
                    return true;
                }
                pos += node.TextLength;
            }
            characterIndex = -1;
            return false;
        }

        /// <summary>
        /// Only the node's Parent changes. Any other list that held the node still holds it.
        /// </summary>
        public void InsertCharacter(MetaTextCharacterNode charNode, int pos)
        {
            charNode.Parent = this;
            characters.Insert(pos, charNode);
        }

        public void AddCharacter(MetaTextCharacterNode charNode)
        {
            charNode.Parent = this;
            characters.Add(charNode);
        }         
   
        /// <summary>
        /// The parameter hides the field of the same name. The method takes count nodes from the
        /// given list, starting at index, and reparents each one to this word.
        /// </summary>
        public void AddCharacters(List<MetaTextCharacterNode> characters, int index, int count)
        {
            for (int i = 0; i < count; i++)
                AddCharacter(characters[i + index]);
        }

        public void AddCharacters(List<MetaTextCharacterNode> characters)
        {
            AddCharacters(characters, 0, characters.Count);
        }

        public bool EndsWithWhiteSpace
        {
            // A word with no characters does not end with white space.
            get { return (characters.Count > 0) && characters[characters.Count - 1].IsWhiteSpace; }
        }

        /// <summary>
        /// True when there are no characters or when every character is white space.
        /// </summary>
        public bool IsEmpty
        {
            get 
            {
                if (characters.Count > 0)
                    foreach (MetaTextCharacterNode node in characters)
                        if (!node.IsWhiteSpace)
                            return false;
                return true;
            }
        }

        public void ClearDrawData()
        {
            foreach (MetaTextCharacterNode c in characters)
                c.ClearDrawData();
        }

        public override string ToString()
        {
            string res = String.Empty;
            foreach (MetaTextCharacterNode node in characters)
                res += node.ToString();
            return res;
        }

        #endregion

        #region Private data

        private MetaTextLineNode parent;
        private List<MetaTextCharacterNode> characters = new List<MetaTextCharacterNode>();

        #endregion


        [XmlIgnore]
        public override Dictionary<string, string> Aliases
        {
            get
            {
                Dictionary<string, string> res = new Dictionary<string, string>();
                // The dictionary is rebuilt on every read. It holds two entries: an empty key and
                // the "<<<Words" key, each with a display string loaded from resources.
                res.Add("", ResManager.GetDisplayString(typeof(MetaTextWordNode), "_Subsequent_words_in_current_line"));
                res.Add("<<<Words", ResManager.GetDisplayString(typeof(MetaTextWordNode), "_Subsequent_words_in_current_text_block"));
                return res;
            }
        }


    }
}
