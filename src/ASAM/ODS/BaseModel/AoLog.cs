using System;
using System.Collections.Generic;
using Common;

namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// An AoLog element permits to create a hierarchy of structured log information, which can be used to store information like operator comments or problems that occurred during measurements.
    /// The AoLog element has a “Date” and recursive element “Children”, which is list of AoLog with the same brand.This permits the creation of a hierarchy of log information. The Parent LogHandle contains references to all log information stored. 
    /// </summary>
    [Serializable]
    public class AoLog : AsamBaseEntity
    {
        public const long BID = 43;

       
        public DateTime Date { get { return date; } set { date = value; } }
        /// <summary>
        /// Date defaults to the local time at construction, not to the time of any logged event.
        /// </summary>
        private DateTime date = DateTime.Now;

        public List<AoLog> Children { get { return children; } set { children = value; } }
        private List<AoLog> children = null;

        public AoLog Parent { get { return parent; } set { parent = value; } }
        private AoLog parent = null;
        public void AddLog(AoLog log)
        {
            // Children is created lazily by the base helper, so it stays null until the first log
            // is added.
            AddChildInstance<AoLog>(ref children, log);
        }
    }
}
