/*
 * Groups quantities and keeps both sides linked: AddQuantity adds the quantity to this group, and
 * only when that succeeds does it add this group to the quantity.
 */
using System;
using System.Collections.Generic;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoQuantityGroup : AsamBaseEntity
    {
        public new const long BID = 12;
        protected List<AoQuantity> quantities = null;
        public List<AoQuantity> Quantities { get { return quantities; } set { quantities = value; } }
        public void AddQuantity(AoQuantity quantity)
        {
            // A false result from AddChildInstance skips the back link, so a rejected quantity's
            // group list stays as it was.
            if (AddChildInstance(ref quantities, quantity))
            {
                quantity.AddQuantityGroup(this);
            }
        }
    }
}
