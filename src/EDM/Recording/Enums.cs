/*
 * Integer enums describing recorded binary data: byte order, floating-point format, column header
 * layout, ordinate data type and specific data type, all with explicit values.
 */
namespace EDM.Recording
{
    public enum Binary_ByteOrder : int
	{
		Unknown = 0,
		LittleEndian = 1,
		BigEndian = 2,
	}

    public enum Binary_FloatPointFormat : int
	{
		Unknown = 0,
		DEC_VMS = 1,
		IEEE_754 = 2,
		IBM_5_370 = 3,
	}

    internal enum DataColumnHeaderType : int
	{
		Undefined = 0,
		X_Y = 1,
		X_Yr_Yi = 2,
		Y = 3,
		Yr_Yi = 4,
	}

    /// <summary>
    /// No member is 0, so a default value of this enum names no member.
    /// </summary>
    public enum R7F1_OrdinateDataType : int
    {
        RealSingle = 2,
        RealDouble = 4,
        ComplexSingle = 5,
        ComplexDouble = 6
    }

	/// <summary>
	/// Values skip 4, 7, 10 and 14, so casting an arbitrary int can produce an unnamed value.
	/// </summary>
	public enum R8F1_SpecificDataType : int
	{
		Unknown						= 0,
		General						= 1,
		Stress						= 2,
		Strain						= 3,
		Temperature					= 5,
		HeatFlux					= 6,
		Displacement				= 8,
		ReactionForce				= 9,
		Velocity					= 11,
		Acceleration				= 12,
		ExcitationForce				= 13,
		Pressure					= 15,
		Mass						= 16,
		Time						= 17,
		Frequency					= 18,
		Rpm							= 19,
		Order						= 20,
	}
}
