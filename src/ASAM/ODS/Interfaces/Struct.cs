/*
 * Plain value structs exchanged through the ODS interfaces: id pairs, element, attribute and
 * relation descriptions, access-rights entries, join definitions and relation ranges. They carry
 * public fields only and no behaviour, so copies are independent values except for the arrays and
 * interface references they hold.
 */
namespace ASAM.ODS.Interfaces 
{
    public struct ACL 
    {
        public long usergroupId;
        public long rights;
    }

    public struct AIDName
    {
        public long aid;
        public string aaName;
    }

    public struct AIDNameUnitId
    {
        /// <summary>
        /// Nests a whole AIDName, so the element id and attribute name travel together with the
        /// unit id.
        /// </summary>
        public ASAM.ODS.Interfaces.AIDName attr;
        public long unitId;
    }

    public struct ApplAttr
    {
        public string aaName;
        public string baName;
        public Common._DataType dType;
        public long length;
        public bool isObligatory;
        public bool isUnique;
        public long unitId;
    }

    public struct ApplElem
    {
        public long aid;
        public string beName;
        public string aeName;
        /// <summary>
        /// Array of attribute descriptions; as a struct field it is shared by reference when the
        /// ApplElem value is copied.
        /// </summary>
        public ASAM.ODS.Interfaces.ApplAttr[] attributes;
    }

    public struct ApplRel
    {
        /// <summary>
        /// The two elem fields are the ends of the relation; each direction has its own name,
        /// base-relation name and RelationRange.
        /// </summary>
        public long elem1;
        public long elem2;
        public string arName;
        public string invName;
        public string brName;
        public string invBrName;
        public Common.RelationType arRelationType;
        public ASAM.ODS.Interfaces.RelationRange arRelationRange;
        public ASAM.ODS.Interfaces.RelationRange invRelationRange;
    }

    public struct ApplicationRelationInstanceElementSeq 
    {
        public ASAM.ODS.Interfaces.IApplicationRelation applRel;
        public ASAM.ODS.Interfaces.IInstanceElement[] instances;
    }

    public struct ElemId
    {
        public long aid;
        public long iid;
    }

    public struct InitialRight 
    {
        public long rights;
        public long usergroupId;
        public long refAid;
    }


    public struct JoinDef
    {
        public long fromAID;
        public long toAID;
        public string refName;
        public Common.JoinType joiningType;
    }

    public struct NameUnit
    {
        public string valName;
        public string unit;
    }

    public struct RelationRange
    {
        /// <summary>
        /// Both bounds are shorts, so a range is limited to the short value range.
        /// </summary>
        public short min;
        public short max;
    }
}
