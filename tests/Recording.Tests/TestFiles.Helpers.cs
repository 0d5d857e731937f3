using System.Xml;

namespace Recording.Tests
{
    /// <summary>
    /// Small edits of a hand-made ATFX (see TestFiles.Atfx) for the signal-helper tests: NVH
    /// parameters of a signal, children of an instance.
    /// </summary>
    internal static partial class TestFiles
    {
        private const string OdsNs = "http://www.asam.net/ODS/5.1/Schema";

        /// <summary>
        /// Adds string parameters (name, value, name, value ...) to the parameter set of the
        /// measurement quantity called signalName.
        /// </summary>
        public static void AtfxParameters(string atfxPath, string signalName, params string[] nameValues)
        {
            EditAtfx(atfxPath, (doc, inst, ns) =>
            {
                XmlElement meaq = (XmlElement)inst.SelectSingleNode("o:NVHMeasurementQuantity[o:Name='" + signalName + "']", ns);
                string setId = meaq.SelectSingleNode("o:ParameterSet", ns).InnerText;
                XmlElement set = (XmlElement)inst.SelectSingleNode("o:NVHParameterSet[o:Id='" + setId + "']", ns);
                string ids = "";
                for (int i = 0; i < nameValues.Length; i += 2)
                {
                    string id = (9000 + inst.SelectNodes("o:NVHParameter", ns).Count).ToString();
                    XmlElement p = doc.CreateElement("NVHParameter", OdsNs);
                    Child(doc, p, "Id", id);
                    Child(doc, p, "Name", nameValues[i]);
                    Child(doc, p, "DataType", "DT_STRING");
                    Child(doc, p, "Value", nameValues[i + 1]);
                    Child(doc, p, "ParameterSet", setId);
                    inst.AppendChild(p);
                    ids += (ids.Length > 0 ? " " : "") + id;
                }
                XmlNode list = set.SelectSingleNode("o:Parameters", ns);
                if (list != null)
                    list.InnerText += " " + ids;
                else
                    Child(doc, set, "Parameters", ids);
            });
        }

        /// <summary>
        /// Sets children (name, text, name, text ...) of the instance of class element whose Name
        /// is name (the first instance when name is null).
        /// </summary>
        public static void AtfxSet(string atfxPath, string element, string name, params string[] children)
        {
            EditAtfx(atfxPath, (doc, inst, ns) =>
            {
                XmlElement target = (XmlElement)inst.SelectSingleNode("o:" + element + (name == null ? "" : "[o:Name='" + name + "']"), ns);
                for (int i = 0; i < children.Length; i += 2)
                {
                    XmlNode old = target.SelectSingleNode("o:" + children[i], ns);
                    if (old != null)
                        target.RemoveChild(old);
                    Child(doc, target, children[i], children[i + 1]);
                }
            });
        }

        private static void EditAtfx(string atfxPath, System.Action<XmlDocument, XmlNode, XmlNamespaceManager> edit)
        {
            var doc = new XmlDocument();
            doc.Load(atfxPath);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("o", OdsNs);
            edit(doc, doc.SelectSingleNode("/o:atfx_file/o:instance_data", ns), ns);
            doc.Save(atfxPath);
        }

        private static void Child(XmlDocument doc, XmlElement parent, string name, string text)
        {
            XmlElement e = doc.CreateElement(name, OdsNs);
            e.InnerText = text;
            parent.AppendChild(e);
        }
    }
}
