/*
 * Holds the options for signal export, made up of whole-number settings and flags for which header
 * items to write, and stores them as an XML file with the root element SignalExportTemplate.
 * SaveTemplate serializes this instance with XmlSerializer. ReadTemplate deserializes a file into
 * a new instance and hands it to SetCurrentTemplate, which copies its values onto this instance so
 * existing references see the loaded settings. XmlSerializer reads and writes the public fields by
 * name, so renaming a field changes its XML element and older files no longer fill it.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace EDM.Recording
{
    /// <summary>
    /// SigExport.dll重新定义代理类
    /// </summary>

    [XmlRoot("SignalExportTemplate", Namespace = "", IsNullable = false)]
    public class SigExportTemplate
    {
        // Filed variable
        public int nElementSizeLimit = 65536;
        public int nValuePrecision;
        public int nFrameDataAlign;
        public int nComplexDataStyle;
        public int nFrameDataOriention;
        public int nSeparateSignalFiles;
        /// <summary>
        /// Initial values act as defaults because XmlSerializer creates the instance through the
        /// constructor before reading elements. A field whose element is absent from the file keeps
        /// its initializer value, such as 536870912 (2^29) here.
        /// </summary>
        public int nFileSizeLimit = 536870912;

        /// <summary>
        /// Flags start true except isOnlyYAxisData, isXValueRelate, isUseCommaAsDot and
        /// isExportTsdatFile, which start false.
        /// </summary>
        public bool isGeneratedFrom = true;
        public bool isInstrument = true;
        public bool isTestNotes = true;
        public bool isGeneratedTime = true;
        public bool isSaveTime = true;
        public bool isUser = true;
        public bool isSignalName = true;
        public bool isSamplingRate = true;
        public bool isBlockSize = true;
        public bool isXUnit = true;
        public bool isYUnit = true;
        public bool isZUnit = true;
        public bool isNVHType = true;
        public bool isAcqCalcMethod = true;
        public bool isAmplitudeScaling = true;
        public bool isAverageMode = true;
        public bool isExpConstant = true;
        public bool isNumberOfAverages = true;
        public bool isFilterType = true;
        public bool isFilterEdgeFrequency = true;
        public bool isFilterLowerEdgeFrequency = true;
        public bool isFilterUpperEdgeFrequency = true;
        public bool isFilterRollOff = true;
        public bool isFilterLowerRollOff = true;
        public bool isFilterUpperRollOff = true;
        public bool isSpectrumFormat = true;
        public bool isWindowType = true;
        public bool isWindowParameters = true;
        public bool isWindowCorretionMode = true;
        public bool isEnergyFactor = true;
        public bool isAmplitudeFactor = true;
        public bool isXAxisStart_Step = true;
        public bool isZAxisStart_Step = true;
        public bool isOnlyYAxisData = false;
        public bool isXValueRelate = false;
        public bool isMultiFramesLayoutAsSheet = true;
        public bool isComplexFmtAsRealImg = true;
        public bool isUseCommaAsDot = false;
        public bool isInputChannelSensitivity = true;
        public bool isTransferSensitivity = true;
        public bool isFill0BetweenBlocksValue = true;
        public bool isExportOctaveMidFreq = true;
        public bool isExportTsdatFile = false;

        // Method
        public bool SaveTemplate(string filename)
        {
            // Null or empty names fail at once without touching the disk.
            if (string.IsNullOrEmpty(filename))
                return false;

            // Any exception from creating the serializer through writing is caught and reported
            // only as false.
            try
            {
                XmlSerializer xData = new XmlSerializer(typeof (SigExportTemplate));
                // A relative name is taken from the process's current directory, while
                // ReadTemplate uses the name as given, so a relative name may save and load from
                // different places if the current directory changes.
                TextWriter Writer = new StreamWriter(Path.Combine(Directory.GetCurrentDirectory(), filename));
                xData.Serialize(Writer, this);
                // Close flushes the buffered XML to the file; without it the file could be left
                // empty or cut short.
                Writer.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ReadTemplate(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return false;

            // A missing file returns false before any stream is opened, and the catch below covers
            // a file removed in between.
            if (!File.Exists(filename))
                return false;

            XmlSerializer xData = new XmlSerializer(typeof (SigExportTemplate));
            SigExportTemplate tmpl;
            FileStream fs;
            // Only FileNotFoundException is turned into false. Other errors on open, and any error
            // from Deserialize such as malformed XML, reach the caller.
            try
            {
                fs = new FileStream(filename, FileMode.Open);
            }
            catch (FileNotFoundException)
            {
                return false;
            }

            tmpl = new SigExportTemplate();
            // The using block closes the stream once deserialization ends, whether or not it
            // throws.
            using (fs)
            {
                tmpl = (SigExportTemplate) xData.Deserialize(fs);
            }
            // Loaded values take effect only here, so if Deserialize throws, this instance is left
            // unchanged.
            SetCurrentTemplate(tmpl);
            return true;
        }

        public void SetCurrentTemplate(SigExportTemplate tmpl)
        {
            // A null template leaves every field unchanged.
            if (tmpl == null)
                return;
            isGeneratedFrom = tmpl.isGeneratedFrom;
            isInstrument = tmpl.isInstrument;
            isTestNotes = tmpl.isTestNotes;
            isGeneratedTime = tmpl.isGeneratedTime;
            isSaveTime = tmpl.isSaveTime;
            isUser = tmpl.isUser;
            isSignalName = tmpl.isSignalName;
            isSamplingRate = tmpl.isSamplingRate;
            isBlockSize = tmpl.isBlockSize;
            isXUnit = tmpl.isXUnit;
            isYUnit = tmpl.isYUnit;
            isZUnit = tmpl.isZUnit;
            isNVHType = tmpl.isNVHType;
            isAcqCalcMethod = tmpl.isAcqCalcMethod;
            isAmplitudeScaling = tmpl.isAmplitudeScaling;
            isAverageMode = tmpl.isAverageMode;
            isExpConstant = tmpl.isExpConstant;
            isNumberOfAverages = tmpl.isNumberOfAverages;
            isFilterType = tmpl.isFilterType;
            isFilterEdgeFrequency = tmpl.isFilterEdgeFrequency;
            isFilterLowerEdgeFrequency = tmpl.isFilterLowerEdgeFrequency;
            isFilterUpperEdgeFrequency = tmpl.isFilterUpperEdgeFrequency;
            isFilterRollOff = tmpl.isFilterRollOff;
            isFilterLowerRollOff = tmpl.isFilterLowerRollOff;
            isFilterUpperRollOff = tmpl.isFilterUpperRollOff;
            isSpectrumFormat = tmpl.isSpectrumFormat;
            isWindowType = tmpl.isWindowType;
            isWindowParameters = tmpl.isWindowParameters;
            isWindowCorretionMode = tmpl.isWindowCorretionMode;
            isEnergyFactor = tmpl.isEnergyFactor;
            isAmplitudeFactor = tmpl.isAmplitudeFactor;
            isXAxisStart_Step = tmpl.isXAxisStart_Step;
            isZAxisStart_Step = tmpl.isZAxisStart_Step;
            isOnlyYAxisData = tmpl.isOnlyYAxisData;
            isXValueRelate = tmpl.isXValueRelate;
            isMultiFramesLayoutAsSheet = tmpl.isMultiFramesLayoutAsSheet;
            isComplexFmtAsRealImg = tmpl.isComplexFmtAsRealImg;
            isUseCommaAsDot = tmpl.isUseCommaAsDot;

            // Copying is field by field, so a field added to the class must also be added here or
            // a loaded template will not change it.
            nValuePrecision = tmpl.nValuePrecision;
            nFrameDataAlign = tmpl.nFrameDataAlign;
            nComplexDataStyle = tmpl.nComplexDataStyle;
            nFrameDataOriention = tmpl.nFrameDataOriention;
            nSeparateSignalFiles = tmpl.nSeparateSignalFiles;
            nElementSizeLimit = tmpl.nElementSizeLimit;
            nFileSizeLimit = tmpl.nFileSizeLimit;
            isInputChannelSensitivity = tmpl.isInputChannelSensitivity;
            isTransferSensitivity = tmpl.isTransferSensitivity;
            isFill0BetweenBlocksValue = tmpl.isFill0BetweenBlocksValue;
            isExportOctaveMidFreq = tmpl.isExportOctaveMidFreq;
        }
    }
}
