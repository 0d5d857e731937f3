/*
 * Stores a single XML string through XmlTest and adds nothing else to the base entity.
 */
using System;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoQuery: AsamBaseEntity
    {
        public new const long BID = 48;

        string xmlTest = null;

        public string XmlTest
        {
            get { return xmlTest; }
            set { xmlTest = value; }
        }
    }
}
