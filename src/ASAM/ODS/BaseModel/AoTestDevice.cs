/*
 * A test equipment part subtype that only changes BID to 37.
 */
using System;


namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoTestDevice : AoTestEquipmentPart
    {
        new public const long BID = 37;

    }
}
