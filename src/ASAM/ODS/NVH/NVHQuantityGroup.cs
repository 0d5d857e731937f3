/*
 * Declares an NVH quantity group with no behaviour of its own.
 */
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.NVH
{
    public class NVHQuantityGroup : AoQuantityGroup
    {
    }
}
