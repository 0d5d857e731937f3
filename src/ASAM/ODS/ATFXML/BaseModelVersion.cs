/*
 * Holds one base model version string, which starts as "asam29" and is replaced through
 * ModelVersion or by LoadFromXML. SaveToXML writes the string as the node's text, and LoadFromXML
 * reads that text back as is, with no check of its value.
 */
using System;

using Common;
using System.Xml;

namespace ASAM.ODS.ATFXML
{
    public class BaseModelVersion : IXmlSerializer
    {
        private string baseModelVersion;
        private readonly string defaultVersion = "asam29";
        public BaseModelVersion()
        {
            baseModelVersion = defaultVersion;
        }

        public string ModelVersion
        {
            get
            {
                return baseModelVersion;
            }
            set
            {
                baseModelVersion = value;
            }
        }
        #region IXmlSerializer Members

        public void SaveToXML(System.Xml.XmlNode node)
        {
            // Setting InnerText replaces all existing children of the node with a single text
            // node, so any earlier content under this node is lost.
            node.InnerText = baseModelVersion;
        }

        public void LoadFromXML(System.Xml.XmlNode node)
        {
            baseModelVersion = node.InnerText;
        }

        public void Export2DSPFormat(ref int offset, byte[] dspModule)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void UpdateDSPFormat(ref int offset, byte[] dspModule)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ImportFormDSPFormat(ref int offset, byte[] dspModule)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Initialize()
        {
        }

        #endregion
    }
}
