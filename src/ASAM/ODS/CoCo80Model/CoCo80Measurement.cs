/*
 * Measurement for the CoCo80 model that adds nothing to AoMeasurement.
 */
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.CoCo80Model
{
    public class CoCo80Measurement : AoMeasurement
    {
    }
}
