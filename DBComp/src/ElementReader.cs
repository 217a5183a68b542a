using System;
using System.Xml;

namespace DBComp
{
    /// <summary>
    /// Class:ElementReader
    /// Read the element of XMLNodeList which depicts XML file.
    /// </summary>
    public class ElementReader
    {
        #region [ Member variables ]
        // XMLNodeList
        XmlNodeList xmlNodeList;

        // counter which indicates the index of XMLNodeList
        int counter;
        #endregion

        #region [ Constructor ]
        public ElementReader(XmlNodeList nodeList)
        {
            xmlNodeList = nodeList;
            counter = 0;
        }
        #endregion

        #region [ Method GetNextElement ]
        /// <summary>
        /// Method:GetNextElement
        /// Get a next element of element rock
        /// </summary>
        /// <returns>XmlNode an element</returns>
        public XmlNode GetNextElement()
        {
            XmlNode returnNode = null;
            // Returns null once the list is used up, so callers can loop until null.
            if (counter < xmlNodeList.Count)
            {
                returnNode = xmlNodeList.Item(counter);
                counter++;
                // check NodeType of object
                if (returnNode.NodeType != XmlNodeType.Element)
                {
                    // Recursion until nodeType is element.
                    returnNode = GetNextElement();
                }
            } 
            return returnNode;
        }
        #endregion

        #region [ Method Reset ]
        /// <summary>
        /// Method:Reset
        /// Reset a counter
        /// </summary>
        public void Reset()
        {
            counter = 0;
        }
        #endregion
    }
}
