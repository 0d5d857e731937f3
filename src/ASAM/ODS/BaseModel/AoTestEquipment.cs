/*
 * Top-level test equipment: adding a part uses the base list and, only when that succeeds, sets
 * the part's Equipment to this object.
 */
namespace ASAM.ODS.BaseModel
{
    public class AoTestEquipment : AoTestEquipmentAbstract
    {
        new public const long BID = 23;

        public override bool AddTestEquipmentPart(AoTestEquipmentPart testEquipmentPart)
        {
            if (base.AddTestEquipmentPart(testEquipmentPart))
            {
                testEquipmentPart.Equipment = this;
                return true;
            }
            else
                return false;
        }
    }
}
