/*
 * Declares a model mapper entity, type id 41, adding one settable Ruletest string to
 * AsamBaseEntity.
 */
using System;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoModelMapper : AsamBaseEntity
    {
        public const long BID = 41;

       
        public string Ruletest { get { return ruletest; } set { ruletest = value; } }
        private string ruletest = null;
    }
}
