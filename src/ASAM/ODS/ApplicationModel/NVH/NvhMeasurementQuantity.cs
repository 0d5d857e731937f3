/*
 * Keeps the processing parameters of a measurement quantity as an ordered set of named, typed text
 * entries, and moves that set between four forms: a DSP module byte buffer, a processor structure,
 * a binary stream and an XML id reference. InitializeNVHParameterSet builds the 20 default
 * entries. The readers rebuild the set in the same entry order, so the buffer and stream writers,
 * which walk the set in order, produce a fixed layout. Enum entries carry their enum type in Tag
 * so that writers can parse a stored name back to an integer. The set is shared instance state:
 * the buffer export creates defaults when it is missing, while the structure and stream writers
 * throw.
 */
namespace ASAM.ODS.ApplicationModel.NVH
{
    #region using
    using System;
    using System.Xml;
    using System.IO;
    using System.Globalization;
    using ASAM.ODS.BaseModel;
    #endregion

    /// <summary>
    /// Summary description for NvhMeasurementQuantity.
    /// </summary>
    public class NvhMeasurementQuantity :  AoMeasurementQuantity
    {
        #region Protected Members
        /// <summary>
        /// The set every conversion here reads or replaces. It is null until assigned, read from a
        /// structure or stream, or filled with defaults by ParameterSetExport2DSPFormat.
        /// </summary>
        protected AoParameterSet m_measurementParameters = null;
        /// <summary>
        /// Held and returned by WaterfallParameters only; no conversion in this class reads it.
        /// </summary>
        protected AoParameterSet m_waterfallParameters = null;
        #endregion

        #region Retrieve And Set Parameters
        /// <summary>
        /// Measurement Parameters
        /// </summary>
        public AoParameterSet MeasurementParameters 
        { 
            // Stores the reference as given, with no validation. A set with any count other than
            // 20 is accepted here and is rejected only later, by the binary writer.
            set
            {
                m_measurementParameters = value;
                if(m_measurementParameters != null)
                {
                }
            }
            get 
            { 
                return m_measurementParameters;
            }
        }

        /// <summary>
        /// Waterfall Parameters
        /// </summary>
        public AoParameterSet WaterfallParameters
        {
            set
            {
                m_waterfallParameters = value;
                if(m_measurementParameters != null)
                {
                    
                }
            }
            get
            {
                return m_waterfallParameters;
            }
        }
       #endregion

        #region ParaSet
        /// <summary>
        /// Appends the 20 default entries in the fixed order the buffer and stream layouts follow:
        /// 14 scalar entries, then 6 filter edge and roll-off values. The enums created with new
        /// take their zero value, and its ToString text parses back with Enum.Parse. Floats and the
        /// count become text through the current culture, which matches the culture-dependent
        /// parses in the writers. The method appends to whatever the set already holds, so calling
        /// it on a non-empty set adds duplicates and makes the PARAM_COUNT check fail.
        /// </summary>
        private void InitializeNVHParameterSet(AoParameterSet paramSet)
        {
            AoParameter newParameter = null;
            //Nvh Type
            Common._NVHType nvhtype = new Common._NVHType();
            newParameter = new AoParameter("nvhType", Common._DataType.DT_ENUM, nvhtype.ToString());
            // Tag records the enum type so that writers can turn the stored name back into its
            // integer with Enum.Parse.
            newParameter.Tag = typeof(Common._NVHType);
            paramSet.AddParameter(newParameter);
            //Calculate Method
            Common._AcqCalcMethod method = new Common._AcqCalcMethod();
            newParameter = new AoParameter("acqCalcMethod", Common._DataType.DT_ENUM, method.ToString());
            newParameter.Tag = typeof(Common._AcqCalcMethod);
            paramSet.AddParameter(newParameter);
            //window type
            Common._WindowType windowType = new Common._WindowType();
            newParameter = new AoParameter("windowType", Common._DataType.DT_ENUM, windowType.ToString());
            newParameter.Tag = typeof(Common._WindowType);
            paramSet.AddParameter(newParameter);
            //window correction mode
            Common.WindowCorrectionMode windowCorrectionMode = Common.WindowCorrectionMode.Amplitude;
            newParameter = new AoParameter("windowCorrectMode", Common._DataType.DT_ENUM, windowCorrectionMode.ToString());
            newParameter.Tag = typeof(Common.WindowCorrectionMode);
            paramSet.AddParameter(newParameter);
            //weight for energy information
            float energyFactor = 1;
            // Float entries get no Tag; the writers choose how to parse by DataType, not by Tag.
            newParameter = new AoParameter("fEnergyFactor", Common._DataType.DT_FLOAT, energyFactor.ToString());
            paramSet.AddParameter(newParameter);
            //weight for amplitude information
            float amplitudeFactor = 1;
            newParameter = new AoParameter("fAmplitudeFactor", Common._DataType.DT_FLOAT, amplitudeFactor.ToString());
            paramSet.AddParameter(newParameter);
            //acoustical weighting mode
            Common._AcousticWeighting acousticWeighting = Common._AcousticWeighting.WEIGHTING_A;
            newParameter = new AoParameter("weighting", Common._DataType.DT_ENUM, acousticWeighting.ToString());
            newParameter.Tag = typeof(Common._AcousticWeighting);
            paramSet.AddParameter(newParameter);            
            //amplitude scaling mode
            Common._AmplitudeScaling ampliScaling = Common._AmplitudeScaling.SCALING_RMS;
            newParameter = new AoParameter("scaling", Common._DataType.DT_ENUM, ampliScaling.ToString());
            newParameter.Tag = typeof(Common._AmplitudeScaling);
            paramSet.AddParameter(newParameter);
            //spectrum format
            Common._SpectrumFormat spectrumFormat = Common._SpectrumFormat.FORMAT_POWER;
            newParameter = new AoParameter("format", Common._DataType.DT_ENUM, spectrumFormat.ToString());
            newParameter.Tag = typeof(Common._SpectrumFormat);
            paramSet.AddParameter(newParameter);
            //average mode
            Common.SpectrumAverageMode averageMode = Common.SpectrumAverageMode.Linear;
            newParameter = new AoParameter("averageMode", Common._DataType.DT_ENUM, averageMode.ToString());
            newParameter.Tag = typeof(Common.SpectrumAverageMode);
            paramSet.AddParameter(newParameter);
            //experience constant of exponential average  
            float expConstant = 1;
            newParameter = new AoParameter("fExpConstant", Common._DataType.DT_FLOAT, expConstant.ToString());
            paramSet.AddParameter(newParameter);
            //number of averages
            int nAverageNum = 1;
            // The average count is typed DT_LONG, yet the buffer and stream writers emit it as a
            // 32-bit int, and the structure writer parses it as long and then narrows it.
            newParameter = new AoParameter("nNumberOfAverage", Common._DataType.DT_LONG, nAverageNum.ToString());
            paramSet.AddParameter(newParameter);
            //Reference RPM
            float fRefRPM = 1000.0f;
            newParameter = new AoParameter("fRefRPM", Common._DataType.DT_FLOAT, fRefRPM.ToString());
            paramSet.AddParameter(newParameter);
            //filter type
            Common._FilterType filterType = Common._FilterType.FILTERTYPE_NONE;
            newParameter = new AoParameter("filterType", Common._DataType.DT_ENUM, filterType.ToString());
            newParameter.Tag = typeof(Common._FilterType);
            paramSet.AddParameter(newParameter);
            //Filter
            float filterEdge = 1.0f;
            newParameter = new AoParameter("fFilterEdgeFrequency", Common._DataType.DT_FLOAT, filterEdge.ToString());
            paramSet.AddParameter(newParameter);
            float lowerFilterEdge = 1.0f;
            newParameter = new AoParameter("fFilterLowerEdgeFrequency", Common._DataType.DT_FLOAT, lowerFilterEdge.ToString());
            paramSet.AddParameter(newParameter);
            float upperFilterEdge = 1.0f;
            newParameter = new AoParameter("fFilterUpperEdgeFrequency", Common._DataType.DT_FLOAT, upperFilterEdge.ToString());
            paramSet.AddParameter(newParameter);
            float filterRollOff = 1.0f;
            newParameter = new AoParameter("fFilterRollOff", Common._DataType.DT_FLOAT, filterRollOff.ToString());
            paramSet.AddParameter(newParameter);
            float lowerFilterRollOff = 1.0f;
            newParameter = new AoParameter("fFilterLowerRollOff", Common._DataType.DT_FLOAT, lowerFilterRollOff.ToString());
            paramSet.AddParameter(newParameter);
            float upperFilterRollOff = 1.0f;
            newParameter = new AoParameter("fFilterUpperRollOff", Common._DataType.DT_FLOAT, upperFilterRollOff.ToString());
            paramSet.AddParameter(newParameter);
        }
        /// <summary>
        /// Writes the set into the DSP module buffer in entry order. Each value goes through
        /// Common.Utils.WriteBuffer with the shared ref offset, so the caller's offset reflects
        /// whatever those writes report. Float and long entries are parsed from their text; enum
        /// entries are parsed case-insensitively by their Tag type and written as int. Entries of
        /// any other data type are skipped and take no space.
        /// </summary>
        protected override void ParameterSetExport2DSPFormat(ref int offset ,byte[] dspModule)
        {
            // Supplies defaults lazily, so this export does not throw for a missing set. The
            // created set stays in the field and is seen by later calls.
            if (null == m_measurementParameters)
            {
                m_measurementParameters = new AoParameterSet();
                InitializeNVHParameterSet(m_measurementParameters);
            }
            foreach(AoParameter param in m_measurementParameters.Parameters)
            {
                switch (param.DataType)
                {
                    case Common._DataType.DT_FLOAT:
                        Common.Utils.WriteBuffer(dspModule, ref offset, float.Parse(param.Value));
                        break;
                    case Common._DataType.DT_ENUM:
                        // A stored enum name parses to its underlying value and is cast to int. A
                        // numeric string such as "1" parses as well, so entries holding digits
                        // also export.
                        Common.Utils.WriteBuffer(dspModule, ref offset, (int)Enum.Parse((Type)param.Tag, param.Value, true));
                        break;
                    case Common._DataType.DT_LONG:
                        Common.Utils.WriteBuffer(dspModule, ref offset, int.Parse(param.Value));
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Rebuilds the measurement parameters from a processor structure and replaces any existing
        /// set. Only the fields present on the structure are copied; the six filter edge and
        /// roll-off entries it lacks get their defaults, so the set has all PARAM_COUNT entries.
        /// Entry names and tags match those used by InitializeNVHParameterSet, so exports can parse
        /// them the same way.
        /// </summary>
        protected override void ReadParameterSet(Common.AoParamSetDSP paramSetDsp)
        {
            m_measurementParameters = new AoParameterSet();
            AoParameter newParameter = null;
            //Nvh Type
            newParameter = new AoParameter("nvhType", Common._DataType.DT_ENUM, paramSetDsp.nvhType.ToString());
            newParameter.Tag = typeof(Common._NVHType);
            m_measurementParameters.AddParameter(newParameter);

            //Calculate Method
            newParameter = new AoParameter("acqCalcMethod", Common._DataType.DT_ENUM, paramSetDsp.method.ToString());
            newParameter.Tag = typeof(Common._AcqCalcMethod);
            m_measurementParameters.AddParameter(newParameter);
            //window type
            newParameter = new AoParameter("windowType", Common._DataType.DT_ENUM, paramSetDsp.windowtype.ToString());
            newParameter.Tag = typeof(Common._WindowType);
            m_measurementParameters.AddParameter(newParameter);
            //window correction mode
            newParameter = new AoParameter("windowCorrectMode", Common._DataType.DT_ENUM, paramSetDsp.windowCorrectMode.ToString());
            newParameter.Tag = typeof(Common.WindowCorrectionMode);
            m_measurementParameters.AddParameter(newParameter);
            //weight for energy information
            newParameter = new AoParameter("fEnergyFactor", Common._DataType.DT_FLOAT, paramSetDsp.fEnergyFactor.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //weight for amplitude information
            newParameter = new AoParameter("fAmplitudeFactor", Common._DataType.DT_FLOAT, paramSetDsp.fAmplitudeFactor.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //acoustical weighting mode
            newParameter = new AoParameter("weighting", Common._DataType.DT_ENUM, paramSetDsp.weighting.ToString());
            newParameter.Tag = typeof(Common._AcousticWeighting);
            m_measurementParameters.AddParameter(newParameter);
            //amplitude scaling mode
            newParameter = new AoParameter("scaling", Common._DataType.DT_ENUM, paramSetDsp.scaling.ToString());
            newParameter.Tag = typeof(Common._AmplitudeScaling);
            m_measurementParameters.AddParameter(newParameter);
            //spectrum format
            newParameter = new AoParameter("format", Common._DataType.DT_ENUM, paramSetDsp.format.ToString());
            newParameter.Tag = typeof(Common._SpectrumFormat);
            m_measurementParameters.AddParameter(newParameter);
            //average mode
            newParameter = new AoParameter("averageMode", Common._DataType.DT_ENUM, paramSetDsp.averageMode.ToString());
            // The structure's averageMode is a plain int, since WriteParameterSet assigns an int
            // to it. This entry therefore holds digits such as "2" rather than a name, which
            // Enum.Parse still accepts on write.
            newParameter.Tag = typeof(Common.SpectrumAverageMode);
            m_measurementParameters.AddParameter(newParameter);
            //experience constant of exponential average  
            newParameter = new AoParameter("fExpConstant", Common._DataType.DT_FLOAT, paramSetDsp.fExpConstant.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //number of averages
            newParameter = new AoParameter("nNumberOfAverage", Common._DataType.DT_LONG, paramSetDsp.nNumberOfAverages.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //Reference RPM
            newParameter = new AoParameter("fRefRPM", Common._DataType.DT_FLOAT, paramSetDsp.fRefRPM.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //filter type
            newParameter = new AoParameter("filterType", Common._DataType.DT_ENUM, paramSetDsp.filterType.ToString());
            newParameter.Tag = typeof(Common._FilterType);
            m_measurementParameters.AddParameter(newParameter);
            //Filter: not on the structure, so these keep the defaults of InitializeNVHParameterSet
            foreach (string filterName in new string[] { "fFilterEdgeFrequency", "fFilterLowerEdgeFrequency", "fFilterUpperEdgeFrequency", "fFilterRollOff", "fFilterLowerRollOff", "fFilterUpperRollOff" })
            {
                // 1.0f.ToString() uses the current culture like the other float entries, so the
                // writers' culture-dependent parses read it back.
                m_measurementParameters.AddParameter(new AoParameter(filterName, Common._DataType.DT_FLOAT, 1.0f.ToString()));
            }
        }
        /// <summary>
        /// Copies the set into the processor structure by entry name, so order does not matter and
        /// a later duplicate name overwrites an earlier one. It requires a set with an nvhType
        /// entry, else it throws ArgumentException. nvhType is parsed before the loop, so a bad
        /// value throws before any structure field changes. Entries with no case here, such as
        /// windowType, windowCorrectMode, format, the two weights, fRefRPM and the six filter
        /// values, leave the matching structure fields as they were.
        /// </summary>
        protected override void WriteParameterSet(ref Common.AoParamSetDSP paramSetDsp)
        {
            if(m_measurementParameters == null || m_measurementParameters["nvhType"] == null)
            {
                throw new ArgumentException("Nvh Mesaurement Quantity Parameter Error!");
            }
            Common._NVHType nvhType = (Common._NVHType)Enum.Parse(typeof(Common._NVHType),m_measurementParameters["nvhType"].Value, true);
            foreach (AoParameter param in m_measurementParameters.Parameters)
            {
               switch (param.Name)
               {
                    case "nvhType":
                        paramSetDsp.nvhType = nvhType;
                        break;
                    case "acqCalcMethod":
                        paramSetDsp.method = (Common._AcqCalcMethod)Enum.Parse(typeof(Common._AcqCalcMethod), param.Value, true);
                        break;
                    case "weighting":
                        paramSetDsp.weighting = (Common._AcousticWeighting)Enum.Parse(typeof(Common._AcousticWeighting), param.Value, true);
                        break;
                    case "scaling":
                        paramSetDsp.scaling = (Common._AmplitudeScaling)Enum.Parse(typeof(Common._AmplitudeScaling), param.Value, true);
                        break;
                    case "filterType":
                        // Maps by integer value: the name is parsed with the tag type, and the
                        // resulting number is reinterpreted as Common.NVHFilterType.
                        paramSetDsp.filterType =(Common.NVHFilterType)(int)Enum.Parse((Type)param.Tag, param.Value, true);
                        break;
                    case "fExpConstant":
                        // Parsed with the current culture, matching how the value was turned to text
                        // when the entry was built.
                        paramSetDsp.fExpConstant = float.Parse(param.Value);
                        break;
                    // No builder in this class creates this entry, so it takes effect only when a
                    // set assigned through MeasurementParameters holds it. Its text must use
                    // invariant formatting, e.g. "48000.5". A complete set carrying it has 21
                    // entries, which the binary writer rejects.
                    case "_CI_sample rate":
                        paramSetDsp.fSystemSampleRate = float.Parse(param.Value, CultureInfo.InvariantCulture);
                        break;
                    // Recognised but ignored; the structure is left unchanged for this entry.
                    case "emphasis":
                        break;
                    case "averageMode":
                        paramSetDsp.averageMode = (int)Enum.Parse((Type)param.Tag, param.Value, true);
                        break;
                    case "nNumberOfAverage":
                        // Parsed as long with invariant culture and then cast to int, so "16"
                        // gives 16.
                        paramSetDsp.nNumberOfAverages = (int)long.Parse(param.Value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        break;                   
               }
            }
        }
       #endregion

        #region Read&Write
        /// <summary>
        /// Rebuilds the set from a binary stream of 20 four-byte values (80 bytes) in the entry
        /// order of InitializeNVHParameterSet: enums and the average count as Int32, the other
        /// values as Single. The field is replaced before reading, so a stream that ends early
        /// throws EndOfStreamException and leaves a partial set behind. Casting an Int32 to an enum
        /// does not check that the value is defined, but its ToString text parses back with
        /// Enum.Parse, so the value survives a later write.
        /// </summary>
        protected override void ReadParameterSet(BinaryReader binaryReader)
        {
            m_measurementParameters = new AoParameterSet();
            AoParameter newParameter = null;
            Common._NVHType nvhType = (Common._NVHType)binaryReader.ReadInt32();
            newParameter = new AoParameter("nvhType", Common._DataType.DT_ENUM, nvhType.ToString());
            newParameter.Tag = typeof(Common._NVHType);
            m_measurementParameters.AddParameter(newParameter);

            //Calculate Method
            Common._AcqCalcMethod acqCalcMethod = (Common._AcqCalcMethod)binaryReader.ReadInt32();
            newParameter = new AoParameter("acqCalcMethod", Common._DataType.DT_ENUM, acqCalcMethod.ToString());
            newParameter.Tag = typeof(Common._AcqCalcMethod);
            m_measurementParameters.AddParameter(newParameter);
            //window type
            Common._WindowType windowType = (Common._WindowType)binaryReader.ReadInt32();
            newParameter = new AoParameter("windowType", Common._DataType.DT_ENUM, windowType.ToString());
            newParameter.Tag = typeof(Common._WindowType);
            m_measurementParameters.AddParameter(newParameter);
            //window correction mode
            Common.WindowCorrectionMode windowCorrectMode = (Common.WindowCorrectionMode)binaryReader.ReadInt32();
            newParameter = new AoParameter("windowCorrectMode", Common._DataType.DT_ENUM, windowCorrectMode.ToString());
            newParameter.Tag = typeof(Common.WindowCorrectionMode);
            m_measurementParameters.AddParameter(newParameter);
            //weight for energy information
            float energyFactor = binaryReader.ReadSingle();
            newParameter = new AoParameter("fEnergyFactor", Common._DataType.DT_FLOAT, energyFactor.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //weight for amplitude information
            float amplitudeFactor = binaryReader.ReadSingle();
            newParameter = new AoParameter("fAmplitudeFactor", Common._DataType.DT_FLOAT, amplitudeFactor.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //acoustical weighting mode
            Common._AcousticWeighting acousticWeighting = (Common._AcousticWeighting)binaryReader.ReadInt32();
            newParameter = new AoParameter("weighting", Common._DataType.DT_ENUM, acousticWeighting.ToString());
            newParameter.Tag = typeof(Common._AcousticWeighting);
            m_measurementParameters.AddParameter(newParameter);
            //amplitude scaling mode
            Common._AmplitudeScaling ampliScaling = (Common._AmplitudeScaling)binaryReader.ReadInt32();
            newParameter = new AoParameter("scaling", Common._DataType.DT_ENUM, ampliScaling.ToString());
            newParameter.Tag = typeof(Common._AmplitudeScaling);
            m_measurementParameters.AddParameter(newParameter);
            //spectrum format
            Common._SpectrumFormat specFormat = (Common._SpectrumFormat)binaryReader.ReadInt32();
            newParameter = new AoParameter("format", Common._DataType.DT_ENUM, specFormat.ToString());
            newParameter.Tag = typeof(Common._SpectrumFormat);
            m_measurementParameters.AddParameter(newParameter);
            //average mode
            Common.SpectrumAverageMode avgMode = (Common.SpectrumAverageMode)binaryReader.ReadInt32();
            newParameter = new AoParameter("averageMode", Common._DataType.DT_ENUM, avgMode.ToString());
            newParameter.Tag = typeof(Common.SpectrumAverageMode);
            m_measurementParameters.AddParameter(newParameter);
            //experience constant of exponential average  
            float expConstant = binaryReader.ReadSingle();
            newParameter = new AoParameter("fExpConstant", Common._DataType.DT_FLOAT, expConstant.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //number of averages
            int nAverageNum = binaryReader.ReadInt32();
            newParameter = new AoParameter("nNumberOfAverage", Common._DataType.DT_LONG, nAverageNum.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //Reference RPM
            float fRefRPM = binaryReader.ReadSingle();
            newParameter = new AoParameter("fRefRPM", Common._DataType.DT_FLOAT, fRefRPM.ToString());
            m_measurementParameters.AddParameter(newParameter);
            //filter type
            Common._FilterType filterType = (Common._FilterType)binaryReader.ReadInt32();
            newParameter = new AoParameter("filterType", Common._DataType.DT_ENUM, filterType.ToString());
            newParameter.Tag = typeof(Common._FilterType);
            m_measurementParameters.AddParameter(newParameter);
            //Filter
            float filterEdge = binaryReader.ReadSingle();
            newParameter = new AoParameter("fFilterEdgeFrequency", Common._DataType.DT_FLOAT, filterEdge.ToString());
            m_measurementParameters.AddParameter(newParameter);

            float lowerFilterEdge = binaryReader.ReadSingle();
            newParameter = new AoParameter("fFilterLowerEdgeFrequency", Common._DataType.DT_FLOAT, lowerFilterEdge.ToString());
            m_measurementParameters.AddParameter(newParameter);

            float upperFilterEdge = binaryReader.ReadSingle();
            newParameter = new AoParameter("fFilterUpperEdgeFrequency", Common._DataType.DT_FLOAT, upperFilterEdge.ToString());
            m_measurementParameters.AddParameter(newParameter);

            float filterRollOff = binaryReader.ReadSingle();
            newParameter = new AoParameter("fFilterRollOff", Common._DataType.DT_FLOAT, filterRollOff.ToString());
            m_measurementParameters.AddParameter(newParameter);

            float lowerFilterRollOff = binaryReader.ReadSingle();
            newParameter = new AoParameter("fFilterLowerRollOff", Common._DataType.DT_FLOAT, lowerFilterRollOff.ToString());
            m_measurementParameters.AddParameter(newParameter);

            float upperFilterRollOff = binaryReader.ReadSingle();
            newParameter = new AoParameter("fFilterUpperRollOff", Common._DataType.DT_FLOAT, upperFilterRollOff.ToString());
            m_measurementParameters.AddParameter(newParameter);
        }
        /// <summary>
        /// Writes the set back as the 80-byte layout that ReadParameterSet(BinaryReader) expects,
        /// in entry order: floats as Single, enums as their Int32 value and the long count as
        /// Int32. Float text is parsed with the current culture, like the ToString that produced
        /// it. An entry of any other data type is skipped, which would shorten the output.
        /// </summary>
        protected override void WriteParameterSet(BinaryWriter binaryWriter)
        {
            // Check
            if(m_measurementParameters == null || m_measurementParameters.Parameters.Count != PARAM_COUNT)
            {
                throw new ArgumentException("Nvh Mesaurement Quantity Parameter Error!");
            }
            foreach(AoParameter paramSet in m_measurementParameters.Parameters)
            {
                switch (paramSet.DataType)
                {
                    case Common._DataType.DT_FLOAT:
                        binaryWriter.Write(float.Parse(paramSet.Value));
                        break;
                    case Common._DataType.DT_ENUM:
                        binaryWriter.Write((int)Enum.Parse((Type)paramSet.Tag, paramSet.Value, true));
                        break;
                    case Common._DataType.DT_LONG:
                        binaryWriter.Write(int.Parse(paramSet.Value));
                        break;
                    default:
                        break;                    
                }
            }
        }
        #endregion

        #region LoadFromXML&SaveToXML
        /// <summary>
        /// Loads the base fields, then reads the id of the ParameterSet child into paramSetId. The
        /// set itself is not built here, so m_measurementParameters stays as it was.
        /// </summary>
        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            Common.Utils.ReadChild(node, Common.CommonConstant.ParameterSet, NamespacePrefix, NsMgr, ref paramSetId);
        }
        /// <summary>
        /// Saves the base fields and adds a ParameterSet child holding the set's Id. A set must be
        /// assigned or read first, because with none the Id access throws NullReferenceException.
        /// </summary>
        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            Common.Utils.AddChild(node, Common.CommonConstant.ParameterSet, m_measurementParameters.Id, false);
        }
        #endregion

        /// <summary>
        /// number of parameters in a complete parameter set
        /// </summary>
        private static readonly int PARAM_COUNT = 20;

    }
}
