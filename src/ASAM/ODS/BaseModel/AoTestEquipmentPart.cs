/*
 * An equipment part that can sit under a test equipment, through Equipment, or under another part,
 * through ParentEquipmentPart. AoTestEquipment sets the first link when it adds a part, and this
 * class's override sets the second. Nothing here clears the other link, so a part added both ways
 * keeps both references.
 */
using System;

namespace ASAM.ODS.BaseModel
{
    public class AoTestEquipmentPart : AoTestEquipmentAbstract
    {
        new public const long BID = 24;

        protected AoTestEquipment parentEquipment = null;
        protected AoTestEquipmentPart parentEquipmentPart = null;
        protected UInt64 equipmentId;          // attr for TestEquipment or TestEquipmentPart.

        public AoTestEquipment Equipment
        {
            get
            {
                return parentEquipment;
            }
            set
            {
                parentEquipment = value;
            }
        }
        public AoTestEquipmentPart ParentEquipmentPart
        {
            get
            {
                return parentEquipmentPart;
            }
            set
            {
                parentEquipmentPart = value;
            }
        }

        public override bool AddTestEquipmentPart(AoTestEquipmentPart testEquipmentPart)
        {
            if (base.AddTestEquipmentPart(testEquipmentPart))
            {
                // Set only after the base add succeeds, so a rejected part keeps its earlier
                // parent part.
                testEquipmentPart.ParentEquipmentPart = this;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
