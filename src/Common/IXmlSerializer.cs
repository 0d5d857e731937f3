using System;
using System.Xml;

namespace Common
{
    /// <summary>
    /// An object that writes itself into, and reads itself back from, an XML node of an ATFX file.
    /// </summary>
    public interface IXmlSerializer
    {
        /// <summary>
        /// Appends this object's child elements to node.
        /// </summary>
        void SaveToXML(XmlNode node);

        /// <summary>
        /// Reads this object from the child elements of node.
        /// </summary>
        void LoadFromXML(XmlNode node);
    }
}
