/*
 * Groups units and keeps both sides linked: the Units setter and AddUnits both call AddUnitGroup
 * on each unit so the unit lists this group. SaveToXML appends the unit ID list to the base
 * output.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoUnitGroup : AsamBaseEntity
    {
        new public const long BID = 14;
        protected List<AoUnit> units = null;
        public List<AoUnit> Units
        {
            get { return units; }
            set
            {
                units = value;
                // Units from a replaced list keep this group in their own group lists.
                if (units != null)
                {
                    foreach (AoUnit unit in units)
                    {
                        unit.AddUnitGroup(this);
                    }
                }
            }
        }
        public void AddUnits(AoUnit unit)
        {
            // The back link is added only when the helper accepts the unit.
            if (AddChildInstance(ref units, unit))
            {
                unit.AddUnitGroup(this);
            }
        }
        public override void SaveToXML(System.Xml.XmlNode node)
        {
            base.SaveToXML(node);
            Utils.AddChild(node, CommonConstant.Units, BuildIDListString(Units));
        }
    }
}
