/*
 * Local column for the CoCo80 model that adds nothing to AoLocalColumn.
 */
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.CoCo80Model
{
    public class CoCo80LocalColumn : AoLocalColumn
    {
    }
}
