/*
 * Reads and writes the NVH-specific XML of a quantity. SaveToXML writes the inherited content,
 * then the default unit's Id when a unit is set, then the measurement quantity and quantity group
 * Ids as list strings. LoadFromXML reads the inherited content and the unit Id into defaultUnitId,
 * and parses the measurement quantity list into meaQuantityIDs, storing Ids rather than objects.
 */
using ASAM.ODS.BaseModel;
using Common;
using System;
using System.Xml;

namespace ASAM.ODS.NVH
{
    [Serializable]
    public class NVHQuantity : AoQuantity
    {
        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            if (DefaultUnit != null)
                Utils.AddChild(node, CommonConstant.Unit, DefaultUnit.Id, false);
            Utils.AddChild(node, CommonConstant.MeaQuantities, BuildIDListString(MeasurementQuantities), false);
            Utils.AddChild(node, CommonConstant.QuantityGroups, BuildIDListString(Groups), false);
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            // The unit is read under the Unit name, the same name SaveToXML writes it under.
            Utils.ReadChild<ulong>(node, CommonConstant.Unit, NamespacePrefix, NsMgr, ref defaultUnitId);
            string s = string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.MeaQuantities, NamespacePrefix, NsMgr, ref s);
            // A missing or empty list child leaves meaQuantityIDs as it was.
            if (!string.IsNullOrEmpty(s))
            {
                meaQuantityIDs = ParseIDListString(s);
            }
        }
    }
}
