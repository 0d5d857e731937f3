/*
 * Reads an XML recording file and builds single frames of its signals. Read(String) parses the
 * file, picks from the root namespace and exporter version whether lookups use a namespace prefix,
 * and loads documentation, base model version, external file list and instance data into the
 * inherited recording. GetFrame uses that loaded model to build one frame as an x-axis array plus
 * a value array, reading raw values from the first external binary file and scaling them. The
 * prefix and namespace manager are static on AsamBaseEntity, so one Read sets them for every later
 * lookup. CloseReader disposes the external files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using ASAM.ODS.ATFXML;
using EDM.RecordingInterface;
using ASAM.ODS.BaseModel;
using Common;
using System.Linq;

namespace EDM.Recording
{
    /// <summary>
    /// Expects the inherited recording to be an ODSATFXMLRecording before Read(String) runs, and an
    /// ODSRecording in GetFrame and CloseReader.
    /// </summary>
    public class ODSATFXMLRecordignReader : ODSRecordingReader
    {
        /// <summary>
        /// Holds the document parsed by Read(String); it is replaced before loading starts, so even
        /// a failed load leaves a new document here.
        /// </summary>
        protected XmlDocument recordingDoc;
        public XmlDocument XMLDoc
        {
            get { return this.recordingDoc; }
        }

        #region ICommonRecordingReader NOT IMPLEMENTED Members

        public override Boolean Read(IRecording recording)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion ICommonRecordingReader NOT IMPLEMENTED Members

        /// <summary> /// 打开ODS记录文件 /// </summary> /// 
        public override Boolean Read(String recordingPath)
        {
            // Returns true once every section present has been loaded, and false if anything
            // throws, such as a missing file, malformed XML, an exporter version Version cannot
            // parse, or a failing section loader.
            Debug.Assert(recording != null && recording is ODSATFXMLRecording);
            try
            {
                // Typed view of the inherited recording; every section read below is stored on it.
                ODSATFXMLRecording recording = this.recording as ODSATFXMLRecording;
                this.recordingDoc = new XmlDocument();
                this.recordingDoc.Load(recordingPath);
                // Only a root in the ODS namespace can get prefixed lookups; any other root, or an
                // ODS root without an exporter version, gets an empty prefix and no namespace
                // manager, so section names are matched unqualified.
                if (recordingDoc.DocumentElement.NamespaceURI == CommonConstant.odsxmlns)
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(recordingDoc.NameTable);
                    nsmgr.AddNamespace(CommonConstant.prefixOdsWithoutColon, CommonConstant.odsxmlns);

                    // Path has the form prefix+documentation/prefix+exporter_version, resolved
                    // from the root with the namespace registered above.
                    XmlNode exporterVersion = recordingDoc.DocumentElement.SelectSingleNode(
                        String.Format("{0}{1}/{0}{2}",
                                         CommonConstant.prefixOds,
                                         CommonConstant.documentation,
                                         CommonConstant.exporter_version),
                        nsmgr);
                    if (exporterVersion != null)
                    {
                        Version versionCheck = new Version("1.0.0.0");
                        Version currentVersion = new Version(exporterVersion.InnerText);
                        if (currentVersion > versionCheck)
                        {
                            // Static settings: every later lookup that reads AsamBaseEntity.NsMgr
                            // and NamespacePrefix, for any recording, uses them until the next
                            // Read replaces them.
                            AsamBaseEntity.NsMgr = nsmgr;
                            AsamBaseEntity.NamespacePrefix = CommonConstant.prefixOds;
                        }
                        else
                        {
                            AsamBaseEntity.NsMgr = null;
                            AsamBaseEntity.NamespacePrefix = String.Empty;
                        }
                    }
                    else
                    {
                        AsamBaseEntity.NsMgr = null;
                        AsamBaseEntity.NamespacePrefix = String.Empty;
                    }
                }
                else
                {
                    AsamBaseEntity.NsMgr = null;
                    AsamBaseEntity.NamespacePrefix = String.Empty;
                }

                // Each section starts as an empty object and is assigned even when its node is
                // absent, so the recording ends up with a default object rather than null.
                XmlNode docNode = null;
                // reader Documentation
                Documentation doc = new Documentation();
                docNode = recordingDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + Common.CommonConstant.documentation,
                                             AsamBaseEntity.NsMgr);
                if (docNode != null)
                {
                    doc.LoadFromXML(docNode);
                }
                recording.Documentation = doc;
                // reader BaseModelVersion
                BaseModelVersion baseModelVersion = new BaseModelVersion();
                docNode = recordingDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + Common.CommonConstant.base_model_version,
                                             AsamBaseEntity.NsMgr);
                if (docNode != null)
                {
                    baseModelVersion.LoadFromXML(docNode);
                }
                recording.BaseModelVersion = baseModelVersion;

                ExternalFiles extFiles = new ExternalFiles();
                docNode = recordingDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + Common.CommonConstant.files,
                                             AsamBaseEntity.NsMgr);
                if (docNode != null)
                {
                    extFiles.LoadFromXML(docNode);
                }
                recording.ExternalFiles = extFiles;
                InstanceCollection ic = new InstanceCollection();
                // Instance data goes into the recording's existing ODSInstance; if the node is
                // missing, ODSInstance keeps whatever it already held.
                docNode = recordingDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + Common.CommonConstant.instance_data,
                                             AsamBaseEntity.NsMgr);
                if (docNode != null)
                {
                    recording.ODSInstance.LoadFromATFXML(docNode);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
            }
        }

        #region ICommonRecordingReader NOT IMPLEMENTED Members

        public override Boolean Read(Stream recordingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary> /// 通过索引获取帧 /// </summary> /// 
        /// <typeparam name="T"></typeparam> /// 
        /// <param name="signalIndex"></param> /// 
        /// <param name="frameIndex"></param> 
        /// <returns></returns>
        public override T[][] GetFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            // Slot 0 of the result holds the x axis and slot 1 the scaled values. Returns null
            // when the submatrix has no independent column, when anything throws, or when T is not
            // Double, because the Double[][] is returned through an as-cast.
            try
            {
                ODSRecording odsRecording = recording as ODSRecording;
                Debug.Assert(odsRecording != null);
                Int32 dimension = (int)odsRecording.GetSignalDimensionCount(signalIndex);
                Int32 orginFrameIndex = frameIndex * dimension;
                ExternalFiles extFiles = odsRecording.ExternalFiles;
                ExternalFileComponent external = null;
                // Values are read from the first external file component only; an empty list
                // leaves external null.
                if (extFiles.FileComponents.Count > 0)
                {
                    external = extFiles.FileComponents[0];
                }
                Debug.Assert(external != null);
                AoSubmatrix submatrix = odsRecording.GetSubmatrixByIndex(signalIndex);
                // Sized by the submatrix's dimension count; the branches below fill slots 0 and 1.
                Double[][] destResult = new Double[submatrix.Dimensions][];
                Single[] oneDimensionFrameData;
                Boolean isFrequency = false;
                AoLocalColumn independentColumn = submatrix.GetIndependentColumn();
                AoLocalColumn dependentColumn = null;

                // Without an independent column no axis can be built, so the method returns null
                // here.
                if (independentColumn != null)
                    isFrequency = odsRecording.IsFrequencySignal(independentColumn);
                else
                    return null;
                Int32 index = 0;

                Boolean isFloat = false;

                if (isFrequency)
                {
                    ISignal signal = recording[signalIndex];
                    // For frequency data one frame spans all rows of the submatrix, so
                    // NumberOfRows serves as the frame length.
                    Int64 orderSpectrumCountFrameLen = submatrix.NumberOfRows;
                    Int64 orderSpectrumCountStep = 0;
                    AoExternalComponent odsExternal = null;

                    switch (signal.Properties.NvhType)
                    {
                        #region order spectrum

                        // Order spectra keep a value column and an order column per frame, so
                        // frame k uses columns 2k+1 and 2k+2: frame 0 uses 1 and 2, frame 3 uses 7
                        // and 8.
                        case _NVHType.ORDER_RPM_SPECTRUM:
                        case _NVHType.ORDER_RPM_SPECTRUM_VIBSTUDIO:
                        case _NVHType.ORDER_RPM_SPECTRUM_REF_PSD:
                        case _NVHType.ORDER_RPM_SPECTRUM_5:
                        case _NVHType.ORDER_RPM_SPECTRUM_3:
                            {
                                // get order axis
                                dependentColumn = submatrix.LocalColumns[(frameIndex * 2) + 1];

                                AoLocalColumn orderColumnInDependentColumnPair;
                                orderColumnInDependentColumnPair = submatrix.LocalColumns[((frameIndex + 1) * 2)];
                                Debug.Assert(orderColumnInDependentColumnPair != null && dependentColumn != null);
                                // The order column's GenerationParameters give orderLen at [3],
                                // the multiplicative step orderFactor at [1] and orderAxisStart at
                                // [2]; the rows beyond orderLen become padding.
                                Int64 orderLen = (Int64)orderColumnInDependentColumnPair.GenerationParameters[3];
                                Int64 paddingOrderLen = orderSpectrumCountFrameLen - orderLen;
                                Double orderFactor = orderColumnInDependentColumnPair.GenerationParameters[1];
                                Double orderAxisStart = orderColumnInDependentColumnPair.GenerationParameters[2];
                                destResult[index] = new Double[orderSpectrumCountFrameLen];
                                // The value array gets two extra slots past the frame length,
                                // filled with the dependent column's GenerationParameters[6] and
                                // [7].
                                destResult[index + 1] = new Double[orderSpectrumCountFrameLen + 2];
                                // The axis is geometric around slot paddingOrderLen. With 10 rows,
                                // orderLen 4, start 2 and factor 2, slots 6 down to 0 get 2, 1,
                                // 0.5, ..., 2/64, and the next loop gives slots 7 to 9 the values
                                // 4, 8, 16.
                                for (Int64 i = paddingOrderLen; i >= 0; --i) // fill valid order data
                                {
                                    destResult[index][i] = orderAxisStart;
                                    destResult[index + 1][i] = Double.NaN; // order spectrum itself havent values on free order axis
                                    orderAxisStart = orderAxisStart / orderFactor;
                                }
                                for (Int64 j = paddingOrderLen + 1; j < orderSpectrumCountFrameLen; ++j)// fill padding order data
                                {
                                    destResult[index][j] = destResult[index][j - 1] * orderFactor;
                                }
                                ++index;

                                // get dependent column data
                                odsExternal = dependentColumn.ExternalComponent;
                                Debug.Assert(odsExternal != null);
                                // Below major version 2 the block described by StartOffset, Length
                                // and ValueOffset is read; newer files read ValuePerBlock values
                                // from the offset the component gives for this frame.
                                if (odsRecording.Documentation.DocVersion.Major < 2)// V1.3
                                {
                                    oneDimensionFrameData = external.ReadDatas(odsExternal.StartOffset, odsExternal.Length, odsExternal.ValueOffset,
                                        odsExternal.ValueType);
                                }
                                else
                                {
                                    oneDimensionFrameData = external.ReadDatasEx(odsExternal.GetDataOffset(frameIndex), odsExternal.ValuePerBlock,
                                        odsExternal.ValueType);
                                }
                                if (index == 1)
                                {
                                    // Scales by the signal's scaleFactor with zero offset; the
                                    // same array is copied next, so the scaling has to act in
                                    // place.
                                    CommonRecordingReader.ScaleFrameData(oneDimensionFrameData, signal.Properties.scaleFactor, 0, false);
                                }
                                // Values land from slot paddingOrderLen onward and replace the NaN
                                // there; with 10 rows and 4 values read they fill slots 6 to 9,
                                // leaving 0 to 5 as NaN.
                                Array.Copy(oneDimensionFrameData, 0, destResult[index], paddingOrderLen, oneDimensionFrameData.Length);
                                // copy data from order spectrum
                                destResult[index][orderSpectrumCountFrameLen] = dependentColumn.GenerationParameters[6];
                                destResult[index][orderSpectrumCountFrameLen + 1] =
                                    dependentColumn.GenerationParameters[7];
                                oneDimensionFrameData = null;

                                isFloat = dependentColumn.RawDataType == _DataType.DT_FLOAT ||
                                    dependentColumn.RawDataType == _DataType.DT_DOUBLE;
                                break;
                            }
                        #endregion

                        #region general spectrum

                        default:
                            {
                                // General spectra use a linear axis from 0: slot k is k times the
                                // independent column's GenerationParameters[1], so step 1.25 gives
                                // 0, 1.25, 2.5 and so on.
                                Double xStep = independentColumn.GenerationParameters[1];
                                destResult[index] = new Double[orderSpectrumCountFrameLen];
                                while (orderSpectrumCountStep < orderSpectrumCountFrameLen) // fill valid order data
                                {
                                    destResult[index][orderSpectrumCountStep] = orderSpectrumCountStep * xStep;
                                    ++orderSpectrumCountStep;
                                }
                                ++index;
                                // Here each frame has one value column, so frame k reads column
                                // k+1.
                                dependentColumn = submatrix.LocalColumns[frameIndex + 1];
                                odsExternal = dependentColumn.ExternalComponent;
                                Debug.Assert(odsExternal != null);

                                if (odsRecording.Documentation.DocVersion.Major < 2)// V1.3
                                {
                                    oneDimensionFrameData = external.ReadDatas(odsExternal.StartOffset, odsExternal.Length, odsExternal.ValueOffset,
                                        odsExternal.ValueType);
                                }
                                else
                                {
                                    oneDimensionFrameData = external.ReadDatasEx(odsExternal.GetDataOffset(frameIndex), odsExternal.ValuePerBlock,
                                        odsExternal.ValueType);
                                }

                                if (index == 1)
                                {
                                    // SLM signals and SLM time traces pass the negated dBMax from
                                    // the independent column's GenerationParameters[7] as offset,
                                    // or 0 when there are fewer than eight parameters.
                                    if (signal.Properties.isSLMSignal || signal.Properties.isSLMTimeTrace)
                                    {
                                        Double dBMax = 0;
                                        if (independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 7)
                                        {
                                            dBMax = independentColumn.GenerationParameters[7];
                                        }
                                        CommonRecordingReader.ScaleFrameData(oneDimensionFrameData, signal.Properties.scaleFactor, -1 * dBMax, signal.Properties.isSLMSignal);
                                    }
                                    else
                                    {
                                        CommonRecordingReader.ScaleFrameData(oneDimensionFrameData, signal.Properties.scaleFactor, 0, false);
                                    }
                                }

                                // The value array takes the length actually read, not the axis
                                // length.
                                destResult[index] = new Double[oneDimensionFrameData.Length];
                                Array.Copy(oneDimensionFrameData, destResult[index], oneDimensionFrameData.Length);
                                oneDimensionFrameData = null;

                                isFloat = dependentColumn.RawDataType == _DataType.DT_FLOAT ||
                                    dependentColumn.RawDataType == _DataType.DT_DOUBLE;
                                break;
                            }

                        #endregion general spectrum
                    }
                }
                else
                {
                    ISignal signal = recording[signalIndex];
                    // All frames share one column, so a frame has NumberOfRows / FrameCount rows,
                    // by integer division: 8192 rows in 8 frames gives 1024.
                    Int64 frameLen = submatrix.NumberOfRows / submatrix.FrameCount;
                    Double step = independentColumn.GenerationParameters[1];
                    // The axis continues across frames: with xStart 0, step 0.001 and 1024 rows
                    // per frame, frame 2 starts at 2.048.
                    Double frameStart = signal.Properties.xStart + (frameIndex * step * frameLen);
                    destResult[index] = new Double[frameLen];
                    Int64 i = 0;
                    while (i < frameLen) // fill x data
                    {
                        destResult[index][i] = frameStart + (i * step);
                        ++i;
                    }
                    ++index;
                    // Column 1 holds every frame; the frame is chosen by the read offset instead.
                    dependentColumn = submatrix.LocalColumns[1];
                    AoExternalComponent odsExternal = dependentColumn.ExternalComponent;
                    Debug.Assert(odsExternal != null);

                    if (odsRecording.Documentation.DocVersion.Major < 2)// V1.3
                    {
                        // The start offset skips frameIndex whole frames of 8-byte values for
                        // TS_DOUBLE and 4-byte values otherwise: frame 2 of 1024 floats starts
                        // 8192 bytes after StartOffset.
                        oneDimensionFrameData = external.ReadDatas(odsExternal.StartOffset + (frameIndex * frameLen * (odsExternal.ValueType == TypeSpec.TS_DOUBLE ? 8 : 4)),
                            frameLen, odsExternal.ValueOffset, odsExternal.ValueType);
                    }
                    else
                    {
                        oneDimensionFrameData = external.ReadDatasEx(odsExternal.GetDataOffset(frameIndex), odsExternal.ValuePerBlock,
                            odsExternal.ValueType);
                    }

                    if (index == 1)
                    {
                        // Same SLM offset rule as in the general spectrum branch.
                        if (signal.Properties.isSLMSignal || signal.Properties.isSLMTimeTrace)
                        {
                            Double dBMax = 0;
                            if (independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 7)
                            {
                                dBMax = independentColumn.GenerationParameters[7];
                            }
                            CommonRecordingReader.ScaleFrameData(oneDimensionFrameData, signal.Properties.scaleFactor, -1 * dBMax, signal.Properties.isSLMSignal);
                        }
                        else
                        {
                            CommonRecordingReader.ScaleFrameData(oneDimensionFrameData, signal.Properties.scaleFactor, 0, false);
                        }
                    }

                    destResult[index] = new Double[oneDimensionFrameData.Length];
                    Array.Copy(oneDimensionFrameData, destResult[index], oneDimensionFrameData.Length);
                    oneDimensionFrameData = null;
                }
                // Only frequency data goes through CalculateFrameData, with the signal's FrameSize
                // as FFT length; time frames are returned as built.
                if (isFrequency)
                {
                    Int32 fftLength;
                    ISignal signal = recording[signalIndex];
                    fftLength = (Int32)signal.FrameSize;

                    FrequencyDomainSignalProperties freProp = signal.Properties as FrequencyDomainSignalProperties;

                    // if signal is frequency domain signal, need to convert it to target domain.
                    CalculateFrameData(destResult, format, freProp, fftLength);
                }
                return destResult as T[][];
            }
            catch (Exception exception)
            {
                // Any failure, such as a column index past the end or a failing read, ends in null
                // rather than an exception.
                return null;
            }
        }

        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            return null;
        }

        public override T[][] GetFrame<T>(int signalIndex, int frameIndex)
        {
            return null;
        }

        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex)
        {
            return null;
        }

        #endregion ICommonRecordingReader NOT IMPLEMENTED Members

        #region check and update ext local columns respectively according to the version

        internal override bool ExportExternalLocalColumns(ODSRecording odsRecording, bool saveToXML)
        {
            return true;
        }

        #endregion

        #region convert ODS & BUFF & UFF

        internal bool ExportODSToUFF(String originPath, String destPath)
        {
            return true;
        }

        internal bool ExportODSToBUFF(String originPath, String destPath)
        {
            return true;
        }
        #endregion

        #region close ATFX and External files

        /// <summary>
        /// Runs the base close first, then disposes each component in the recording's external file
        /// list; a null or empty list skips the loop.
        /// </summary>
        protected override void CloseReader()
        {
            base.CloseReader();
            ExternalFiles extFiles = (recording as ODSRecording).ExternalFiles;
            if (extFiles != null && extFiles.FileComponents != null && extFiles.FileComponents.Count > 0)
            {
                foreach (ExternalFileComponent external in extFiles.FileComponents)
                {
                    external.Dispose();
                }
            }
        }
        #endregion
    }
}
