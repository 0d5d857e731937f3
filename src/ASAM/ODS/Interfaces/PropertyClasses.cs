/*
 * Plain public-field structs pairing an attribute with a unit id and aggregate function, or with a
 * sort direction; a value with a flag; and an external reference.
 */
using ASAM.ODS.Interfaces;

namespace ASAM.ODS.Interfaces
{
	public struct SelAIDNameUnitId {
		public	AIDName		attr;
		public	long		unitId;
		public	global::Common.AggrFunc aggregate;
	}

	public struct SelOrder	{
		public	AIDName	attr;
		public	bool	ascending;
	}

	public struct TS_Value	{
		public	object	u;
		public	short	flag;
	}

	public struct T_ExternalReference {
		public	string	description;
		public	string	mimeType;
		public	string	location;
	}

}
