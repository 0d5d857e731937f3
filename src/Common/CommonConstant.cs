/*
 * Holds, as public fields of one static class, the element and attribute names used for ATFX XML
 * and ASAM ODS models, the quantity and unit names matched against signals, file extensions and
 * header marker values, and the label tables and column offsets used by text and UFF 58 exports.
 * No member has behaviour or changing state; other code builds and compares strings and numbers
 * with these values. The const members are compiled into each calling assembly, so a changed value
 * reaches a caller only when that caller is rebuilt. The static readonly members (BaseTime,
 * ODSDocumentVersion1202 and the arrays) are read at run time instead. Each array is one shared
 * instance, so a write to one of its elements is seen by every reader.
 */
using System;

namespace Common
{
    /// <summary>
    /// Names and fixed values shared by the ATFX readers and writers, the unit tables, the UFF
    /// header code and the NAS/min-max file code. Element names are written and read through the
    /// same constant, so changing one changes the files written and the files that can be read.
    /// </summary>
    public static class CommonConstant
    {
        #region ATFX document

        // Namespace of the atfx_file root element; prefixOds is put before element names in
        // XPath queries once a namespace manager maps prefixOdsWithoutColon to it.
        public const string odsxmlns = "http://www.asam.net/ODS/5.1/Schema";
        /// <summary>
        /// Full names join this prefix with a local name, e.g. prefixOds + instance_data gives
        /// "ods:instance_data". An XPath step of that form finds nothing unless its prefix has been
        /// mapped to odsxmlns.
        /// </summary>
        public const string prefixOds = "ods:";
        /// <summary>
        /// The part of prefixOds before the colon must stay equal to this value, because this is
        /// the form a prefix takes when it is registered; if the two drift apart, queries name a
        /// prefix that was never mapped.
        /// </summary>
        public const string prefixOdsWithoutColon = "ods";

        // Sections under atfx_file.
        public const string documentation = "documentation";
        /// <summary>
        /// XML names are case-sensitive, so these section names must match the file exactly:
        /// "files" does not find a "Files" element.
        /// </summary>
        public const string base_model_version = "base_model_version";
        public const string files = "files";
        public const string application_model = "application_model";
        public const string instance_data = "instance_data";

        // Children of documentation.
        public const string exporter = "exporter";
        public const string exporter_version = "exporter_version";
        public const string exported_by = "exported_by";
        public const string export_date_time = "export_date_time";
        public const string export_short_desc = "export_short_desc";
        public const string export_long_desc = "export_long_desc";
        public const string export_escape_special_chars = "export_escape_special_chars";
        public const string file_guid = "file_guid";
        public const string last_data_write_time_utc = "last_data_write_time_utc";
        public const string file_extra_info = "file_extra_info";
        /// <summary>
        /// The file_extra_* names keep their mixed case, as in attachFiles and EDMVersion; an
        /// element spelled with any other casing is a different name and is not matched.
        /// </summary>
        public const string file_extra_bitmaps = "file_extra_bitmaps";
        public const string file_review_status = "file_review_status";
        public const string file_extra_attachFiles = "file_extra_attachFiles";
        public const string file_extra_EDMVersion = "file_extra_EDMVersion";
        public const string file_extra_userAnnotation = "file_extra_userAnnotation";
        public const string file_extra_measurementType = "file_extra_measurementType";
        public const string file_extra_customReportItemFiles = "file_extra_customReportItemFiles";

        // files/component and the component reference inside a local column's values.
        public const string component = "component";
        /// <summary>
        /// The identifier text is the key of a component under files, and the same kind of
        /// component element inside a local column's values carries it as the reference that links
        /// the column to that binary description.
        /// </summary>
        public const string identifier = "identifier";
        public const string filename = "filename";
        public const string datatype = "datatype";
        public const string length = "length";
        public const string description = "description";
        /// <summary>
        /// With blocksize, valperblock and valoffsets, inioffset places each value in the binary
        /// file: with one value per block, block k starts at inioffset + k × blocksize and the
        /// value lies valoffsets bytes into it. For example, inioffset 0, blocksize 8 and
        /// valoffsets 0 put float64 value 3 at byte 24.
        /// </summary>
        public const string inioffset = "inioffset";
        public const string blocksize = "blocksize";
        public const string valperblock = "valperblock";
        public const string valoffsets = "valoffsets";

        // Values written inline in a local column, by data type.
        public const string A_FLOAT32 = "A_FLOAT32";
        /// <summary>
        /// Each of these names the element that holds inline values of one data type, e.g. an
        /// A_FLOAT64 element for a column of 64-bit floats.
        /// </summary>
        public const string A_FLOAT64 = "A_FLOAT64";
        public const string A_INT32 = "A_INT32";
        public const string A_INT64 = "A_INT64";
        public const string A_COMPLEX32 = "A_COMPLEX32";
        public const string A_COMPLEX64 = "A_COMPLEX64";
        public const string A_TIMESTRING = "A_TIMESTRING";
        public const string A_UTF8STRING = "A_UTF8STRING";

        // Children of an external_reference (T_EXTERNALREFERENCE); the capitalised ones are the
        // annotation extras this library adds.
        public const string external_reference = "external_reference";
        /// <summary>
        /// mimetype is the child of an external_reference and has no underscore; the base attribute
        /// mime_type further down has one, so the two strings are not interchangeable.
        /// </summary>
        public const string mimetype = "mimetype";
        public const string location = "location";
        public const string ViewType = "ViewType";
        /// <summary>
        /// The extras are PascalCase while the ODS children above are lowercase; both sets are
        /// children of the same external_reference element, so a new extra must not reuse the name
        /// of an ODS child.
        /// </summary>
        public const string FirstIndex = "FirstIndex";
        public const string LastIndex = "LastIndex";
        public const string FrameIndex = "FrameIndex";
        public const string IsMarkerValid = "IsMarkerValid";
        public const string FontColor = "FontColor";
        public const string BackColor = "BackColor";
        public const string FamilyName = "FamilyName";
        public const string IsBold = "IsBold";
        public const string IsItalic = "IsItalic";
        public const string IsUnderLine = "IsUnderLine";
        public const string FontSize = "FontSize";
        public const string RawText = "RawText";

        #endregion

        #region Application model definition

        /// <summary>
        /// These names describe the model itself, not instance values: an application_element
        /// contains application_attribute and relation_attribute entries, and an
        /// application_enumeration contains item entries, each with a name and a value.
        /// </summary>
        public const string application_element = "application_element";
        public const string application_attribute = "application_attribute";
        public const string relation_attribute = "relation_attribute";
        public const string application_enumeration = "application_enumeration";
        public const string item = "item";
        public const string name = "name";
        public const string value = "value";
        public const string basetype = "basetype";
        /// <summary>
        /// base_attribute and base_relation hold lowercase base names from the next region, while
        /// name holds the application name; for example, an attribute named NumberOfRows can carry
        /// base_attribute number_of_rows.
        /// </summary>
        public const string base_attribute = "base_attribute";
        public const string enumeration_type = "enumeration_type";
        public const string autogenerate = "autogenerate";
        public const string obligatory = "obligatory";
        public const string unique = "unique";
        /// <summary>
        /// ref_to names the application element that a relation_attribute points to; inverse_name
        /// names the relation on that element that points back, so the two relations of a pair name
        /// each other.
        /// </summary>
        public const string ref_to = "ref_to";
        public const string base_relation = "base_relation";
        /// <summary>
        /// min_occurs and max_occurs bound how many instances a relation may reference; max_occurs
        /// holds either a number or the text of Many, and min_occurs 0 makes the reference
        /// optional.
        /// </summary>
        public const string min_occurs = "min_occurs";
        public const string max_occurs = "max_occurs";
        public const string inverse_name = "inverse_name";

        // Upper bound of a to-many relation.
        public const string Many = "Many";

        // Enumeration names of the model are the names of enums in this namespace.
        public const string EnumNS = "Common.";

        #endregion

        #region ASAM ODS base attributes and base relations

        /// <summary>
        /// Base names are lowercase with underscores, while the application names in the next
        /// region spell related attributes in PascalCase, e.g. number_of_rows beside NumberOfRows
        /// and length_exp beside LengthExponent. A lookup has to use the set that matches the
        /// element it reads.
        /// </summary>
        public const string id = "id";
        public const string version = "version";
        public const string mime_type = "mime_type";
        public const string timezone = "timezone";
        public const string measurement_begin = "measurement_begin";
        public const string measurement_end = "measurement_end";
        public const string number_of_rows = "number_of_rows";
        public const string global_flag = "global_flag";
        public const string flags = "flags";
        /// <summary>
        /// independent, minimum, maximum, sequence_representation, raw_datatype and
        /// generation_parameters match fields of AoLocalColumnDSP (independent, minimum, maximum,
        /// sequenceType, raw_datatype, GenerationParameters); that record holds exactly eight
        /// generation parameters.
        /// </summary>
        public const string independent = "independent";
        public const string sequence_representation = "sequence_representation";
        public const string generation_parameters = "generation_parameters";
        public const string raw_datatype = "raw_datatype";
        public const string values = "values";
        public const string minimum = "minimum";
        public const string maximum = "maximum";
        /// <summary>
        /// The seven *_exp names match the first seven fields of AoPhysicalDimensionDSP, len to
        /// lum. Its eighth field, angle, has no base name here and appears only in the application
        /// names AngleExponent and Angle.
        /// </summary>
        public const string length_exp = "length_exp";
        public const string mass_exp = "mass_exp";
        public const string time_exp = "time_exp";
        public const string current_exp = "current_exp";
        public const string temperature_exp = "temperature_exp";
        public const string molar_amount_exp = "molar_amount_exp";
        public const string luminous_intensity_exp = "luminous_intensity_exp";
        /// <summary>
        /// factor and offset convert a value in a unit to the SI unit of its dimension as value ×
        /// factor + offset; for example, degrees Celsius with factor 1 and offset 273.15 turns 20
        /// into 293.15 K. AoUnitDSP stores both as doubles.
        /// </summary>
        public const string factor = "factor";
        public const string offset = "offset";
        public const string default_rank = "default_rank";
        public const string default_dimension = "default_dimension";
        /// <summary>
        /// default_datatype and default_rank match the two int fields of AoQuantityDSP.
        /// </summary>
        public const string default_datatype = "default_datatype";
        public const string default_type_size = "default_type_size";
        public const string default_mq_name = "default_mq_name";
        public const string password = "password";
        public const string superuser_flag = "superuser_flag";
        /// <summary>
        /// password and superuser_flag belong to users; parameter_datatype and pvalue belong to
        /// parameters, where pvalue holds the value as text that parameter_datatype tells how to
        /// read.
        /// </summary>
        public const string parameter_datatype = "parameter_datatype";
        public const string pvalue = "pvalue";

        public const string tests = "tests";
        public const string test = "test";
        public const string environment = "environment";
        public const string children = "children";
        public const string parent_test = "parent_test";
        public const string equipments = "equipments";
        public const string parent_equipment = "parent_equipment";
        public const string measurement = "measurement";
        /// <summary>
        /// Relations come in pairs, one name at each end: a measurement's measurement_quantities
        /// and submatrices each link back through measurement, and a submatrix's local_columns link
        /// back through submatrix.
        /// </summary>
        public const string measurement_quantities = "measurement_quantities";
        public const string measurement_quantity = "measurement_quantity";
        public const string submatrices = "submatrices";
        public const string submatrix = "submatrix";
        /// <summary>
        /// A local column links to one submatrix and one measurement quantity; AoLocalColumnDSP
        /// keeps the same two links as its int fields submatrix and measurement_quantity.
        /// </summary>
        public const string local_columns = "local_columns";
        public const string quantity = "quantity";
        public const string quantities = "quantities";
        public const string default_unit = "default_unit";
        public const string unit = "unit";
        public const string units = "units";
        public const string phys_dimension = "phys_dimension";
        public const string groups = "groups";
        public const string users = "users";
        public const string parameter_set = "parameter_set";
        public const string parameters = "parameters";

        #endregion

        #region Application attributes and relations of the application models

        // Common to every instance element.
        public const string Id = "Id";
        /// <summary>
        /// Name here and name in the model region differ only in case. C# and XML both keep them
        /// apart, so each must be used where its own spelling is expected.
        /// </summary>
        public const string Name = "Name";
        public const string MimeType = "MimeType";
        public const string Description = "Description";
        public const string ExternalReferences = "ExternalReferences";
        public const string Version = "Version";

        // Environment.
        public const string TimeZone = "TimeZone";
        public const string TimeZoneString = "TimeZoneString";
        public const string SoftwareVersion = "SoftwareVersion";
        public const string HardwareVersion = "HardwareVersion";
        public const string FirmwareVersion = "FirmwareVersion";
        public const string BitVersion = "BitVersion";
        public const string Device = "Device";

        // Test and sub-test.
        public const string Environment = "Environment";
        public const string Tests = "Tests";
        public const string Test = "Test";
        public const string SubTest = "SubTest";
        public const string SubTests = "SubTests";
        public const string PartNum = "PartNum";
        public const string SerialNum = "SerialNum";
        public const string UserNum = "UserNum";
        public const string InstrumentUsed = "InstrumentUsed";
        public const string Operator = "Operator";
        public const string FileName = "FileName";

        // Measurement.
        public const string Measurement = "Measurement";
        public const string Measurements = "Measurements";
        public const string StartTime = "StartTime";
        public const string EndTime = "EndTime";
        public const string StartNanosecond = "StartNanosecond";
        public const string TriggerIndex = "TriggerIndex";
        public const string GPSEnabled = "GPSEnabled";
        public const string Longitude = "Longitude";
        public const string Latitude = "Latitude";
        public const string Altitude = "Altitude";
        public const string Channel_Overload = "Channel_Overload";
        public const string Overload_Start_Point = "Overload_Start_Point";
        public const string SigMap_SrcName = "SigMap_SrcName";
        public const string SigMap_SrcPath = "SigMap_SrcPath";
        public const string SigMap_ChName = "SigMap_ChName";
        public const string SigMap_ChCount = "SigMap_ChCount";
        public const string SigMap_SourceFileName = "SigMap_SourceFileName";

        // Measurement quantity, submatrix and local column.
        public const string MeaQuantity = "MeaQuantity";
        public const string MeaQuantities = "MeaQuantities";
        public const string DataType = "DataType";
        public const string Index = "Index";
        public const string Submatrix = "Submatrix";
        public const string Submatrices = "Submatrices";
        public const string NumberOfRows = "NumberOfRows";
        public const string FrameCount = "FrameCount";
        public const string LocalColumns = "LocalColumns";
        /// <summary>
        /// The PascalCase axis names and the lowercase, underscored ones below them are different
        /// strings; a lookup by one spelling does not find a value stored under the other.
        /// </summary>
        public const string XAxisForYAxis = "XAxisForYAxis";
        public const string YAxisForXAxis = "YAxisForXAxis";
        public const string ZAxisForYAxis = "ZAxisForYAxis";
        public const string YAxisForZAxis = "YAxisForZAxis";
        public const string x_axis_for_y_axis = "x_axis_for_y_axis";
        public const string y_axis_for_x_axis = "y_axis_for_x_axis";
        public const string z_axis_for_y_axis = "z_axis_for_y_axis";
        public const string y_axis_for_z_axis = "y_axis_for_z_axis";
        public const string GlobalFlag = "GlobalFlag";
        public const string Flags = "Flags";
        public const string Independent = "Independent";
        public const string Minimum = "Minimum";
        public const string Maximum = "Maximum";
        /// <summary>
        /// These application names repeat the local column base names sequence_representation,
        /// generation_parameters and values in PascalCase, as GlobalFlag, Flags, Independent,
        /// Minimum and Maximum above do for theirs.
        /// </summary>
        public const string SequenceRepresentation = "SequenceRepresentation";
        public const string GenerationParameters = "GenerationParameters";
        public const string Values = "Values";
        public const string AxisType = "AxisType";

        // Unit, quantity and physical dimension.
        public const string Unit = "Unit";
        public const string Units = "Units";
        public const string UnitGroups = "UnitGroups";
        /// <summary>
        /// Factor and Offset spell the factor and offset base names in PascalCase.
        /// </summary>
        public const string Factor = "Factor";
        public const string Offset = "Offset";
        public const string dB = "dB";
        public const string dB_reference_factor = "dB_reference_factor";
        public const string Quantity = "Quantity";
        public const string Quantities = "Quantities";
        public const string QuantityGroups = "QuantityGroups";
        public const string DefaultUnit = "DefaultUnit";
        public const string DefaultRank = "DefaultRank";
        public const string DefaultDimension = "DefaultDimension";
        public const string DefaultDatatype = "DefaultDatatype";
        public const string DefaultTypeSize = "DefaultTypeSize";
        public const string DefaultMqName = "DefaultMqName";
        public const string PhysicalDimension = "PhysicalDimension";
        /// <summary>
        /// These are eight exponent names, one more than the base *_exp names: AngleExponent has no
        /// base counterpart.
        /// </summary>
        public const string LengthExponent = "LengthExponent";
        public const string MassExponent = "MassExponent";
        public const string TimeExponent = "TimeExponent";
        public const string CurrentExponent = "CurrentExponent";
        public const string TemperatureExponent = "TemperatureExponent";
        public const string MolarAmountExponent = "MolarAmountExponent";
        public const string LuminousIntensityExponent = "LuminousIntensityExponent";
        public const string AngleExponent = "AngleExponent";

        // Test equipment (device).
        public const string Equipment = "Equipment";
        /// <summary>
        /// Eight of these names equal the ChannelTableHeader fields without their n prefix, from
        /// TotalChannelNum to DecimStageInUse; DecimFilterLength, AllControlChannelsCRC, MasterSN
        /// and DeviceSNs have no field in that header.
        /// </summary>
        public const string Equipments = "Equipments";
        public const string Channels = "Channels";
        public const string TotalChannelNum = "TotalChannelNum";
        public const string HardwareSampleRate = "HardwareSampleRate";
        public const string OutLength = "OutLength";
        public const string FilterType = "FilterType";
        public const string FilterLength = "FilterLength";
        public const string DecimFilterLength = "DecimFilterLength";
        public const string FlagIntDiff = "FlagIntDiff";
        public const string TotalDecimStages = "TotalDecimStages";
        public const string DecimStageInUse = "DecimStageInUse";
        public const string AllControlChannelsCRC = "AllControlChannelsCRC";
        /// <summary>
        /// MasterSN differs from TxtMasterSN, "Master SN:", which has a space and a colon; the
        /// attribute name and the export label are separate strings.
        /// </summary>
        public const string MasterSN = "MasterSN";
        public const string DeviceSNs = "DeviceSNs";

        // Test equipment part (channel).
        public const string ChannelID = "ChannelID";
        /// <summary>
        /// ChannelID, InputRange, ChannelStatus, CalibGain, CalibOffset and Sensitivity match
        /// fields that both channel element structs have. ChannelType and Weighting match
        /// nChannelType and fWeighting, which only SpiderChannelTableElem has, so a file with
        /// nVersion below 10 holds no field for them.
        /// </summary>
        public const string InputRange = "InputRange";
        public const string ChannelStatus = "ChannelStatus";
        public const string SampleRate = "SampleRate";
        public const string CalibGain = "CalibGain";
        public const string CalibOffset = "CalibOffset";
        public const string Sensitivity = "Sensitivity";
        public const string ChannelType = "ChannelType";
        public const string Weighting = "Weighting";
        public const string EUName = "EUName";
        public const string PhyDimensionIndex = "PhyDimensionIndex";
        public const string EuFactor = "EuFactor";
        public const string EuOffset = "EuOffset";
        public const string QuantityName = "QuantityName";
        public const string DtType = "DtType";
        public const string Rank = "Rank";
        public const string Len = "Len";
        /// <summary>
        /// Len to Angle are eight short names in the order of the AoPhysicalDimensionDSP fields len
        /// to angle, while the physical dimension itself uses the long *Exponent names.
        /// </summary>
        public const string Mas = "Mas";
        public const string Tim = "Tim";
        public const string Cur = "Cur";
        public const string Temp = "Temp";
        public const string Mol = "Mol";
        public const string Lum = "Lum";
        public const string Angle = "Angle";
        public const string HSignalLabel = "HSignalLabel";
        public const string HSignalSensitivity = "HSignalSensitivity";
        /// <summary>
        /// SpiderChannelTableElem keeps the sensor range in nReserved0, which is declared float, so
        /// a value read from it can carry a fraction.
        /// </summary>
        public const string SensorRange = "SensorRange";
        public const string SensorSN = "SensorSN";
        public const string Integration = "Integration";

        // User, user group, parameter set and parameter.
        public const string Password = "Password";
        public const string Groups = "Groups";
        public const string Users = "Users";
        public const string SuperuserFlag = "SuperuserFlag";
        public const string ParameterSet = "ParameterSet";
        public const string Parameters = "Parameters";
        /// <summary>
        /// Value, value and Values are three distinct strings; each is used only where its own
        /// spelling is expected.
        /// </summary>
        public const string Value = "Value";
        public const string EnumType = "EnumType";

        #endregion

        #region Special measurement quantities and units

        // Names of the measurement quantities that take the rpm and time columns of a 3D
        // signal; they are matched against lowercased names.
        public const string rpm = "rpm";
        /// <summary>
        /// Lowercasing a name before comparing turns "Time" or "TIME" into "time", which equals
        /// this constant; WellKnownTime, spelled "Time", never equals a lowercased name.
        /// </summary>
        public const string time = "time";

        // Unit names searched case-insensitively (rpm) and as a lowercased name (s).
        public const string rpmResult = "RPM";
        /// <summary>
        /// For example, a unit named "Rpm" equals rpmResult under a case-insensitive compare, and a
        /// unit named "S" becomes "s" once lowercased and then equals this constant.
        /// </summary>
        public const string s = "s";

        #endregion

        #region Well-known quantity names

        public const string WellKnownHz = "Hz";
        public const string WellKnownAcceleration = "Acceleration";
        public const string WellKnownVelocity = "Velocity";
        public const string WellKnownDisplacement = "Displacement";
        public const string WellKnownForce = "Force";
        public const string WellKnownPressure = "Pressure";
        public const string WellKnownStress = "Stress";
        /// <summary>
        /// These names carry their exact spacing and case, so "Sound Pressure" and "Sound pressure"
        /// are different strings.
        /// </summary>
        public const string WellKnownSoundPressure = "Sound Pressure";
        public const string WellKnownSPL = "SPL";
        public const string WellKnownSoundIntensity = "Sound Intensity";
        public const string WellKnownVoltage = "Voltage";
        public const string WellKnownCurrent = "Current";
        public const string WellKnownTime = "Time";
        public const string WellKnownFrequency = "Frequency";
        public const string WellKnownAngularvelocity = "Angular Velocity";
        public const string WellKnownAngularAcceleration = "Angular Acceleration";
        /// <summary>
        /// WellKnownAngle has the same value as Angle, and WellKnownAltitude the same as Altitude;
        /// equal const strings compare equal whichever constant supplies them, so changing one of a
        /// pair makes them differ.
        /// </summary>
        public const string WellKnownAngle = "Angle";
        public const string WellKnownTacho = "Tacho";
        public const string WellKnownRotationSpeed = "Rotation Speed";
        public const string WellKnownOrder = "Order";
        /// <summary>
        /// WellKnownMASS is all uppercase, unlike its neighbours, and does not equal "Mass".
        /// </summary>
        public const string WellKnownMASS = "MASS";
        public const string WellKnownTemperature = "Temperature";
        public const string WellKnownMoment = "Moment";
        public const string WellKnownLevel = "Level";
        public const string WellKnownStrain = "Strain";
        public const string WellKnownResistance = "Resistance";
        public const string WellKnownHumidity = "Humidity";
        public const string WellKnownCycle = "Cycle";
        public const string WellKnownAltitude = "Altitude";

        // The single unit of angular acceleration.
        public const string AngularAccelerationUnit = "rad/s²";

        #endregion

        #region Files

        /// <summary>
        /// Both extensions include the leading dot, as Path.GetExtension returns it;
        /// Path.ChangeExtension("run1.atfx", atfxFileDataExt) gives "run1.dat".
        /// </summary>
        public const string atfxFileExt = ".atfx";
        public const string atfxFileDataExt = ".dat";
        // A NAS data file is renamed to this extension while it is converted to ATFX.
        public const string recFileExt = ".rec";

        // nReserved1 markers in the header of an .ods (NAS) file for recordings that carry
        // bar-code fields in Name and Description.
        public const int SingleFrameBarCodeData = 0x42430001;
        /// <summary>
        /// The three markers differ only in their last digit, 1 to 3, and are matched by equality
        /// against nReserved1, which can also hold other markers.
        /// </summary>
        public const int MultipleFramesBarCodeData = 0x42430002;
        public const int MDAFrameBarCodeData = 0x42430003;

        // First Int64 of the 1056-byte trailer (FILEEND) that holds the min/max extract table.
        public const long MinMaxFlag = 0xFEDCBA98;

        // Temporary min/max data above this size is moved out of memory.
        public const long _128MB = 128L * 1024 * 1024;

        // First exporter version (1.2.0.2) whose FRF documents carry an explicit X column.
        public static readonly System.Version ODSDocumentVersion1202 = new System.Version(1, 2, 0, 2);

        #endregion

        #region Signals and exports

        // Day zero of time axes shown as dates.
        public static readonly DateTime BaseTime = new DateTime(2006, 1, 1);

        // Part of a spectrum kept for display: the alias-free band fs / 2.56 out of fs / 2, so a
        // 513-point spectrum of a 1024 block keeps 401 points.
        public const double CutOffFactor = 0.78125;

        // Label of the device serial numbers line in the header of a TXT/CSV export.
        public const string TxtMasterSN = "Master SN:";

        /// <summary>
        /// Row labels of a sound level meter frame, by value index. {0} is the frequency weighting
        /// letter and {1} the time weighting letter; entries 9 and 10 are replaced by those two
        /// letters.
        /// </summary>
        public static readonly string[] SLMValueFormat = new string[]
        {
            "Lmax",                 // 0
            "Lmin",                 // 1
            "L{0}{1}",              // 2
            "L{0}{1}max",           // 3
            "L{0}{1}min",           // 4
            "L{0}eq",               // 5
            "L{0}E",                // 6
            "L{0}peak",             // 7
            "L{0}peak,max",         // 8
            "Time Weighting",       // 9
            "Frequency Weighting",  // 10
            "L1",                   // 11
            "L5",                   // 12
            "L50",                  // 13
            "L95",                  // 14
            "Overload",             // 15
            "Under Range",          // 16
            "Integration Time",     // 17
            "L90",                  // 18
            "L10",                  // 19
            "Reserved",             // 20
            "Reserved",             // 21
            "Elapsed Time",         // 22
            "Leq,1s",               // 23
            "Lmax,1s",              // 24
            "Lmin,1s"               // 25
        };

        /// <summary>
        /// Row labels of a level statistics frame, in the order the rows are written.
        /// </summary>
        public static readonly string[] StatisticsValueFormat = new string[]
        {
            "Leq", "Lmax", "Lmin", "L1", "L5", "L50", "L95"
        };

        #endregion

        #region UFF 58

        // Dataset id written in the first field of the "    58" header line.
        public const int uff58 = 58;

        // Label and unit written where a record has none.
        public const string NONE = "NONE";

        /// <summary>
        /// Column where each field of a header line starts, by line (0 is the "    58" line, 1 to
        /// 11 are records 1 to 11) and field. Text fields of the multi-field records start after
        /// the blank written before them; the 80-column text records start at 0.
        /// </summary>
        public static readonly int[][] UFFFieldsOffset = new int[][]
        {
            new int[] { 0, 6, 7, 13, 19, 31, 43, 49, 55, 67 },
            new int[] { 0 },
            new int[] { 0 },
            new int[] { 0 },
            new int[] { 0 },
            new int[] { 0 },
            new int[] { 0, 5, 15, 20, 31, 41, 51, 56, 66, 76 },
            new int[] { 0, 10, 20, 30, 43, 56 },
            new int[] { 0, 10, 15, 20, 26, 47 },
            new int[] { 0, 10, 15, 20, 26, 47 },
            new int[] { 0, 10, 15, 20, 26, 47 },
            new int[] { 0, 10, 15, 20, 26, 47 }
        };

        #endregion
    }
}
