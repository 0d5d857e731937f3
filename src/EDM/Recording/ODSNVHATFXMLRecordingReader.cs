/*
 * Reads NVH recordings stored as ATFXML into the recording object held by the inherited
 * `recording` field, then serves frame data for its signals. Read(string) parses the XML, sets the
 * static namespace prefix and manager on AsamBaseEntity, and fills the recording's documentation,
 * base model version, external file list and instance data; the frame readers then use the
 * documentation version and external file list that it assigned. Each frame reader picks the
 * submatrix columns of a signal, finds the matching external file component, and reads values with
 * ReadDatas and start and value offsets when the document version's major number is below 2, or
 * with ReadDatasEx and per-frame data offsets otherwise. Results are jagged double arrays: slot 0
 * holds x, slot 1 the scaled y values, and for 3D data slot 2 the z value or values. Read(string)
 * and each frame reader catch every exception and return false or null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Common;
using ASAM.ODS.ATFXML;
using ASAM.ODS.BaseModel;
using ASAM.ODS.NVH;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    /// <summary>导入ATFXML格式的NVH录音文件
    /// 
    /// </summary>
    public class ODSNVHATFXMLRecordingReader : ODSATFXMLRecordignReader
    {
        /// <summary>
        /// 读取一般传感器录音
        /// </summary>
        /// <param name="recording">录音</param>
        /// <returns>
        ///  返回录音是否成功，成功则返回true，否则返回false。
        /// </returns>
        public override bool Read(IRecording recording)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// 刷新录音
        /// </summary>
        /// <param name="recordingPath">录音文件路径</param>
        /// <returns>
        /// 返回录音是否成功，成功则返回true，否则返回false。
        /// </returns>
        public override bool Read(string recordingPath)
        {
            // Read(string) does not create a recording; it fills the object already held in the
            // inherited `recording` field, which must be an ODSNVHATFXMLRecording. The assert only
            // fires in debug builds. In a release build a wrong type leaves nvhATFXMLRecording
            // null, the first property assignment below throws, and the catch returns false after
            // the XML document and the static namespace state have already been changed.
            Debug.Assert(recording != null && recording is ODSNVHATFXMLRecording);
            try
            {
                ODSNVHATFXMLRecording nvhATFXMLRecording = recording as ODSNVHATFXMLRecording;
                Type type = typeof(ODSNVHATFXMLRecordingReader);
                // Files with these text-style extensions are refused with false before any
                // parsing. The test is on the lower-cased extension, so "DATA.CSV" is refused too,
                // while a path with no extension gives an empty string and goes on to the XML
                // load.
                string extension = Path.GetExtension(recordingPath).ToLower();
                if (extension == ".txt" || extension == ".csv" || extension == ".asc"
                    || Path.GetExtension(recordingPath).ToLower() == ".dsp")
                {
                    return false;
                }
                // The parsed document is kept in the inherited recordingDoc field, replacing any
                // earlier one. XmlDocument.Load reads the whole file into memory; a missing file
                // or malformed XML throws, and the method returns false.
                this.recordingDoc = new XmlDocument();
                recordingDoc.Load(recordingPath);
                if (this.recordingDoc.DocumentElement.NamespaceURI == CommonConstant.odsxmlns)
                {
                    // The manager is built on the document's own name table so prefixed XPath
                    // queries against this document can resolve the prefix through it.
                    XmlNamespaceManager m = new XmlNamespaceManager(this.recordingDoc.NameTable);
                    m.AddNamespace(CommonConstant.prefixOdsWithoutColon, CommonConstant.odsxmlns);
                    // The XPath joins CommonConstant.prefixOds directly to each element name,
                    // whereas the manager registers prefixOdsWithoutColon, so both constants must
                    // name the same prefix for this lookup to match. A missing node is not an
                    // error; it only selects the unprefixed mode below.
                    XmlNode node = this.recordingDoc.DocumentElement.SelectSingleNode(string.Format("{0}{1}/{0}{2}", CommonConstant.prefixOds, CommonConstant.documentation, CommonConstant.exporter_version), m);
                    if (null != node)
                    {
                        Version oldVersion = new Version("1.0.0.0");
                        // System.Version parses the node's text. Text that is not a dotted number
                        // throws, and the whole Read returns false before any section is loaded.
                        Version newVersion = new Version(node.InnerText);
                        if (newVersion > oldVersion)
                        {
                            // NsMgr and NamespacePrefix are static members of AsamBaseEntity. This
                            // choice therefore applies to every later lookup and LoadFromXML call
                            // that uses them, including the section loads below, until another
                            // Read sets them again.
                            AsamBaseEntity.NsMgr = m;
                            AsamBaseEntity.NamespacePrefix = CommonConstant.prefixOds;
                        }
                        else
                        {
                            AsamBaseEntity.NsMgr = null;
                            AsamBaseEntity.NamespacePrefix = string.Empty;
                        }
                    }
                    else
                    {
                        AsamBaseEntity.NsMgr = null;
                        AsamBaseEntity.NamespacePrefix = string.Empty;
                    }
                }
                else
                {
                    AsamBaseEntity.NsMgr = null;
                    AsamBaseEntity.NamespacePrefix = string.Empty;
                }

                // Each top-level section is looked up with the prefix chosen above. When a section
                // is absent a default object is still assigned, so Documentation, BaseModelVersion
                // and ExternalFiles on the recording are never left null after a successful Read;
                // the frame readers dereference Documentation.DocVersion and ExternalFiles without
                // checks.
                XmlNode item = null;
                Documentation documentation = new Documentation();
                item = recordingDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + CommonConstant.documentation, AsamBaseEntity.NsMgr);
                if (item != null)
                {
                    documentation.LoadFromXML(item);
                }

                nvhATFXMLRecording.Documentation = documentation;
                BaseModelVersion baseModelVersion = new BaseModelVersion();
                item = recordingDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + CommonConstant.base_model_version, AsamBaseEntity.NsMgr);
                if (item != null)
                {
                    baseModelVersion.LoadFromXML(item);
                }

                nvhATFXMLRecording.BaseModelVersion = baseModelVersion;

                // External file entries keep only their file name and are re-rooted in the
                // directory of this.Recording.RecordingProperty.RecordingPath, not of the
                // recordingPath argument. For example, an entry "D:\old\data.bin" with a recording
                // path of "E:\rec\a.atfx" becomes "E:\rec\data.bin". The frame readers later read
                // through these same component objects.
                ExternalFiles externalFiles = new ExternalFiles();
                item = recordingDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + CommonConstant.files, AsamBaseEntity.NsMgr);
                if (item != null)
                {
                    externalFiles.LoadFromXML(item);
                    foreach (ExternalFileComponent efc in externalFiles.FileComponents)
                    {
                        string originalFileName = Path.GetFileName(efc.FileName);
                        string newFileName = Path.Combine(Path.GetDirectoryName(this.Recording.RecordingProperty.RecordingPath), originalFileName);
                        // The comparison only skips a redundant assignment; either way FileName
                        // ends up as the rebased path.
                        if (newFileName != efc.FileName)
                        {
                            efc.FileName = newFileName;
                        }
                    }
                }

                nvhATFXMLRecording.ExternalFiles = externalFiles;
                InstanceCollection instanceCollection = new InstanceCollection();
                // Instance data is parsed into the recording's existing ODSInstance object rather
                // than into a new one. If the instance_data element is missing, that object is
                // left as it was and the method still reports success.
                item = recordingDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + CommonConstant.instance_data, AsamBaseEntity.NsMgr);
                if (item != null)
                {
                    nvhATFXMLRecording.ODSInstance.LogException = null;
                    nvhATFXMLRecording.ODSInstance.LoadFromATFXML(item);
                }
                // True is returned even when some sections were missing from the XML; only an
                // exception makes the result false.
                return true;
            }
            catch (Exception)
            {
                // Any failure above lands here, including an unreadable file or an unparsable
                // version. Whatever was already assigned to the recording and to AsamBaseEntity
                // before the exception stays in place.
                return false;
            }
        }

        public override bool Read(Stream recordingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// 获取信号
        /// </summary>
        /// <typeparam name="T">信号数值的数据类型</typeparam>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="frameIndex">帧数据索引</param>
        /// <param name="format">数据展现类型</param>
        /// <param name="zQtt">Z轴类型</param>
        /// <returns>信号数值数组</returns>
        public override T[][] GetFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            // Builds one frame of a signal as [x, y] for a 2D recording or [x, y, z] for a 3D one.
            // The branch is chosen first by whether the recording is 3D, then by signal kind:
            // FRF-style frequency axes, SLM signals, readings, other frequency signals, or the
            // remaining default path. All data is gathered in a double[][] and cast to T[][] at
            // the end, so only a T whose array type that cast accepts, such as double, gets a
            // non-null result; float, for instance, yields null.
            try
            {
                ODSNVHATFXMLRecording nvhATFXMLRe = recording as ODSNVHATFXMLRecording;
                Debug.Assert(nvhATFXMLRe != null);
                // The indexer result is cast with as, so a signal that is not an NVHSignal becomes
                // null and the first member access on it throws, ending in a null return.
                NVHSignal nvhSignal = nvhATFXMLRe[signalIndex] as NVHSignal;
                int dim = (int)nvhATFXMLRe.GetSignalDimensionCount(signalIndex);
                int channelIndex = frameIndex * dim;
                // Is3DRecording belongs to the whole recording, so in a 3D recording every signal
                // is expected to be an NVH3DSignal with x, y and z submatrices; a signal of
                // another type there leaves nvhSignal3D null and the submatrix access below
                // throws.
                bool is3D = nvhATFXMLRe.Is3DRecording;
                ExternalFiles efs = nvhATFXMLRe.ExternalFiles;
                // efc starts null and is only reassigned by a matching lookup, so between lookups
                // it carries the component found for the previous column.
                ExternalFileComponent efc = null;
                double[][] result = null;
                if (is3D)//判断是否是3D录音
                {
                    NVH3DSignal nvhSignal3D = nvhSignal as NVH3DSignal;
                    bool isFRFX = false;
                    // isFRFX marks frequency signals whose properties are
                    // FrequencyDomainSignalProperties with a positive octaveType. In this 3D test
                    // no NvhType is excluded, unlike the 2D test further down.
                    if (nvhSignal.Type == SignalType.Frequency)//判断是否是FRF横坐标的特例
                    {
                        FrequencyDomainSignalProperties fp = nvhSignal.Properties as FrequencyDomainSignalProperties;
                        isFRFX = fp != null ? fp.octaveType > 0 : false;
                    }
                    AoSubmatrix xSm = nvhSignal3D.submatrix_x;
                    AoSubmatrix ySm = nvhSignal3D.submatrix_y;
                    AoSubmatrix zSm = nvhSignal3D.submatrix_z;

                    // A 3D result always has three slots: x at 0, y at 1 and z at 2, whichever
                    // branch fills them.
                    result = new double[3][];
                    int theIndex = 0;
                    // The x submatrix's row count sets the length of the default-path x array and
                    // the number of y values read there.
                    long numberOfRows = xSm.NumberOfRows;
                    //FreqX轴为频谱修正类型，此时频率轴参数位于y轴Channle（因为显示图片的源数据与实际存储的数据的位置不同）
                    if (isFRFX || nvhSignal.Properties.isSweptSineFHIS)//判断是否是FRF横坐标的特例 isFRFX属性曾经丢失
                    {
                        // Here both axes come from stored columns: the y submatrix's first column
                        // supplies the values, and, depending on the document version, the x axis
                        // is either generated from the x column's first two generation parameters
                        // or read from the x column's own component.
                        AoLocalColumn independentColumnX = xSm.LocalColumns[0];
                        AoLocalColumn independentColumnY = ySm.LocalColumns[0];
                        long frameSize = (long)nvhSignal.FrameSize;
                        //step
                        double step = independentColumnX.GenerationParameters[1];
                        //start
                        double startValue = independentColumnX.GenerationParameters[0];
                        // Both arrays are sized from FrameSize, and the copies below take exactly
                        // that many values, so a read that returns fewer values makes Array.Copy
                        // throw and the method return null.
                        result[theIndex] = new double[frameSize];
                        result[theIndex + 1] = new double[frameSize];

                        AoExternalComponent efc1 = independentColumnY.ExternalComponent;
                        Debug.Assert(efc1 != null);
                        // This lookup is repeated for every column read in this class. With more
                        // than one external file, the component whose Identifier equals the
                        // column's FilenameURL is chosen; with exactly one, that file is used
                        // without comparing. When several files exist and none matches, efc keeps
                        // the component found by the previous lookup, which on this first lookup
                        // is null, so the read throws and null is returned. An empty file list
                        // makes index 0 throw the same way.
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        Debug.Assert(efc != null);
                        float[] values;
                        // Documents whose major version is below 2 address a frame inside one data
                        // block: the block starts at StartOffset and the frame's first value sits
                        // at ValueOffset + frameIndex * frameSize, so frameSize 512 and frameIndex
                        // 3 with ValueOffset 0 begin at value 1536. From major version 2 on, each
                        // frame has its own location given by GetDataOffset(frameIndex), and
                        // ReadDatasEx reads frameSize values from there.
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(efc1.StartOffset, frameSize,
                            efc1.ValueOffset + frameIndex * frameSize, efc1.ValueType);

                        }
                        else
                        {
                            values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), frameSize,
                            efc1.ValueType);
                        }

                        if (theIndex + 1 == 1)
                        {
                            CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                        }

                        // Array.Copy widens each float to double while copying, so the float
                        // buffer read from the file fills the double result directly.
                        Array.Copy(values, 0, result[theIndex + 1], 0, frameSize);
                        // For documents older than CommonConstant.ODSDocumentVersion1202 the x
                        // values are not read but rebuilt from the x column's generation
                        // parameters; newer documents read them from the x column's external
                        // component.
                        if (nvhATFXMLRe.Documentation.DocVersion < CommonConstant.ODSDocumentVersion1202)
                        {
                            int num = 0;
                            for (int i = 0; i < frameSize; i++)
                            {
                                if (Single.IsNaN(values[i]))
                                {
                                    num++;

                                }
                                else
                                {
                                    break;
                                }
                            }
                            // The x values form a geometric series: each value is the previous one
                            // multiplied by step. With start 10 and step 1.5 the first three
                            // values are 10, 15 and 22.5. The series depends only on the two
                            // generation parameters, not on the y values read above.
                            for (int i = 0; i < frameSize; i++)
                            {
                                result[theIndex][i] = startValue;
                                startValue *= step;
                            }
                        }
                        else
                        {
                            // efc1 is switched to the x column's component. If several files exist
                            // and none matches its FilenameURL, efc still points at the file used
                            // for the y column, and that file is read.
                            efc1 = independentColumnX.ExternalComponent;
                            Debug.Assert(efc1 != null);
                            if (efs.FileComponents.Count > 1)
                            {
                                foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                {
                                    if (itemefc.Identifier == efc1.FilenameURL)
                                    {
                                        efc = itemefc;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                efc = efs.FileComponents[0];
                            }
                            Debug.Assert(efc != null);
                            if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                            {
                                values = efc.ReadDatas(efc1.StartOffset, frameSize,
                                efc1.ValueOffset + frameIndex * frameSize, efc1.ValueType);
                            }
                            else
                            {
                                values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), frameSize,
                                efc1.ValueType);
                            }
                            if (theIndex == 1)
                            {
                                CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                            }
                            // The stored x values overwrite the zero-filled x array allocated at
                            // the start of this branch, value for value.
                            Array.Copy(values, 0, result[theIndex], 0, frameSize);
                        }

                        // The z column follows the caller's zQtt: Rpm takes the second column of
                        // the z submatrix, Time the first, and any other quantity falls back to
                        // the first. The Rpm case therefore needs at least two z columns.
                        AoLocalColumn independentColumnZ = null;
                        if (zQtt == ZAxisQuantity.Rpm)
                        {
                            independentColumnZ = zSm.LocalColumns[1];
                            efc1 = independentColumnZ.ExternalComponent;
                        }
                        else if (zQtt == ZAxisQuantity.Time)
                        {
                            independentColumnZ = zSm.LocalColumns[0];
                            efc1 = independentColumnZ.ExternalComponent;
                        }

                        if (independentColumnZ == null)
                        {
                            independentColumnZ = zSm.LocalColumns[0];
                            efc1 = independentColumnZ.ExternalComponent;
                        }
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        // Only one value is read for z. In older documents it is the value at
                        // ValueOffset + frameIndex, so z is stored as one entry per frame in
                        // sequence; newer documents read the first value at the frame's data
                        // offset.
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(efc1.StartOffset, 1,
                            efc1.ValueOffset + frameIndex, efc1.ValueType);
                        }
                        else
                        {
                            values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), 1,
                            efc1.ValueType);
                        }
                        result[theIndex + 2] = new double[1];
                        result[theIndex + 2][0] = values[0];

                        // Complex data stores two numbers per point, so the frame data size passed
                        // on is twice FrameSize: FrameSize 400 gives 800. The format argument is
                        // used only here, through CalculateFrameData, which receives the whole
                        // result together with the frequency properties; the other branches return
                        // their data without it.
                        int frameDataSize = nvhSignal.IsComplexData ? (int)nvhSignal.FrameSize * 2 : (int)nvhSignal.FrameSize;
                        FrequencyDomainSignalProperties fp = nvhSignal.Properties as FrequencyDomainSignalProperties;
                        CommonRecordingReader.CalculateFrameData(result, format, fp, frameDataSize);
                    }
                    else if (nvhSignal.Properties.isSLMSignal)
                    {
                        // SLM signals in a 3D recording get an x array of FrameSize zeros, a y
                        // frame read from the y submatrix's first column, and a one-element z
                        // array that is never read into.
                        long frameSize = (long)nvhSignal.FrameSize;
                        result[theIndex] = new double[frameSize];
                        theIndex++;
                        AoExternalComponent efc1 = ySm.LocalColumns[0].ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        float[] values;
                        // This read ignores the document version and addresses the frame in bytes:
                        // 8 bytes per value for ieeefloat8 and 4 otherwise. For frameSize 100 and
                        // frameIndex 2 it starts 1600 bytes past StartOffset for ieeefloat8 and
                        // 800 bytes for other value types.
                        if (efc1.ValueType == TypeSpec.ieeefloat8)
                        {
                            values = efc.ReadDatas(efc1.StartOffset + frameIndex * frameSize * 8, frameSize, efc1.ValueOffset,
                                                   efc1.ValueType);
                        }
                        else
                        {
                            values = efc.ReadDatas(efc1.StartOffset + frameIndex * frameSize * 4, frameSize, efc1.ValueOffset,
                                                   efc1.ValueType);
                        }

                        // theIndex was advanced before the read, so scaling always runs here. The
                        // offset argument is the negated eighth generation parameter of the x
                        // column, used only when that array has more than seven entries, and 0.0
                        // otherwise; the SLM flag is passed through as the last argument.
                        if (theIndex == 1)
                        {
                            double xRef = xSm != null && xSm.LocalColumns[0].GenerationParameters != null && xSm.LocalColumns[0].GenerationParameters.Length > 7
                               ? xSm.LocalColumns[0].GenerationParameters[7] : 0.0;
                            CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, -1 * xRef,
                                nvhSignal.Properties.isSLMSignal);
                        }
                        // Histogram signals multiply every y value by the y column's first
                        // generation parameter cast to long. The cast truncates, so a parameter of
                        // 0.5 becomes 0 and leaves the values unscaled, while 4.9 becomes 4; a
                        // null or empty parameter array skips the scaling too.
                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && ySm.LocalColumns[0].GenerationParameters != null && ySm.LocalColumns[0].GenerationParameters.Length > 0)
                        {
                            long resolution = (long)ySm.LocalColumns[0].GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && values != null)
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    values[i] = resolution * values[i];
                                }
                            }
                        }
                        // The y slot is replaced by a fresh double array whose length follows what
                        // was actually read, not FrameSize.
                        result[theIndex] = new double[values.Length];
                        Array.Copy(values, result[theIndex], values.Length);
                        values = null;

                        // 20130820 add ,独立轴的SLM类型改用全局内存
                        theIndex++;
                        // The z slot keeps the three-slot layout for 3D results; nothing is read
                        // into it, so callers see a single 0.
                        result[theIndex] = new double[1];

                    }
                    //兼容老的文件 此处有个强制规定，索引列的类型必须单列，否则无法读取
                    else
                    {
                        // Default 3D path: x is taken from the x submatrix's first column when
                        // that column has an external component and the read returns exactly
                        // numberOfRows values; otherwise it is generated from parameters below.
                        result[theIndex] = new double[numberOfRows];
                        AoExternalComponent efc1 = null;
                        float[] values = null;
                        if (xSm != null && xSm.LocalColumns.Count > 0 && xSm.LocalColumns[0].ExternalComponent != null)
                        {
                            efc1 = xSm.LocalColumns[0].ExternalComponent;
                            if (efs.FileComponents.Count > 1)
                            {
                                foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                {
                                    if (itemefc.Identifier == efc1.FilenameURL)
                                    {
                                        efc = itemefc;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                efc = efs.FileComponents[0];
                            }
                            if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                            {
                                // Older documents locate the frame by value offset with
                                // numberOfRows values per frame: numberOfRows 256 and frameIndex 2
                                // begin 512 values after ValueOffset.
                                values = efc.ReadDatas(efc1.StartOffset, numberOfRows,
                                    (int)efc1.ValueOffset + frameIndex * numberOfRows, efc1.ValueType);
                            }
                            else
                            {
                                values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), (int)numberOfRows,
                                    efc1.ValueType);

                            }
                        }
                        // A read of any other length, or no read at all, is discarded and the
                        // generated axis is used instead.
                        if (values != null && values.Length == numberOfRows)
                        {
                            Array.Copy(values, 0, result[theIndex], 0, numberOfRows);
                        }
                        else
                        {
                            double start;
                            double xStep;
                            // Frequency x axes take start and step from the x column's first two
                            // generation parameters. The formula then depends on the signal's
                            // flags, checked in this order: swept-sine or isVCSSineSignal,
                            // multi-resolution, the octave-filtering spectrum type, and plain
                            // linear.
                            if (nvhSignal.Type == SignalType.Frequency)
                            {
                                start = xSm.LocalColumns[0].GenerationParameters[0];
                                xStep = xSm.LocalColumns[0].GenerationParameters[1];
                                Debug.Assert(xStep > 0.0);
                                if (nvhSignal.Properties.isSweptSineAPS || nvhSignal.Properties.isSweptSineCPS || nvhSignal.Properties.isSweptSineFRF || nvhSignal.Properties.isVCSSineSignal)
                                {
                                    // For swept-sine and isVCSSineSignal signals the third
                                    // generation parameter decides the scale: zero gives a linear
                                    // axis start + i * step, anything else a logarithmic axis
                                    // start * step^i. Both cases write xAxisLogFormat back into
                                    // the signal's properties, so reading a frame changes how the
                                    // signal reports its axis. With start 10 and step 2 the log
                                    // axis is 10, 20, 40, 80.
                                    double stepFlags = xSm.LocalColumns[0].GenerationParameters[2];
                                    if (Math.Abs(stepFlags) <= Double.Epsilon)// it is linear format
                                    {
                                        nvhSignal.Properties.xAxisLogFormat = false;
                                        for (long i = 0; i < numberOfRows; i++)
                                        {
                                            result[theIndex][i] = start + i * xStep;
                                        }
                                    }
                                    else// it is log format
                                    {
                                        nvhSignal.Properties.xAxisLogFormat = true;
                                        for (long i = 0; i < numberOfRows; i++)
                                        {
                                            result[theIndex][i] = start * Math.Pow(xStep, i);
                                        }
                                    }
                                }
                                else if (nvhSignal.Properties.isMultiResolutionSignal)
                                {
                                    // Multi-resolution frames hold two halves that both begin at
                                    // start: the first half uses the full step, the second a step
                                    // divided by the fifth generation parameter. For 8 rows, start
                                    // 0, step 10 and a divisor of 4 the axis is 0, 10, 20, 30, 0,
                                    // 2.5, 5, 7.5. With an odd row count the second half gets the
                                    // extra row.
                                    double xStepLow = xStep;
                                    double xStepHigh = xStepLow / xSm.LocalColumns[0].GenerationParameters[4];
                                    if (numberOfRows > 0)
                                    {
                                        for (long i = 0; i < numberOfRows / 2; i++)
                                        {
                                            result[theIndex][i] = start + i * xStepLow;
                                        }
                                        for (long i = numberOfRows / 2, k = 0; i < numberOfRows; i++, k++)
                                        {
                                            result[theIndex][i] = start + k * xStepHigh;
                                        }
                                    }
                                }
                                else if (nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_FREQUENCY_SPECTRUM_OCTAVE_FILTERING)
                                {
                                    // Octave-filtering spectra build x multiplicatively from
                                    // start, so start 10 and step 2 give 10, 20, 40, 80.
                                    result[theIndex][0] = start;
                                    for (long i = 1; i < numberOfRows; i++)
                                    {
                                        result[theIndex][i] = result[theIndex][i - 1] * xStep;
                                    }
                                }
                                else
                                {
                                    // linear
                                    for (long i = 0; i < numberOfRows; i++)
                                    {
                                        result[theIndex][i] = start + i * xStep;
                                    }
                                }
                            }
                            else
                            {
                                // Non-frequency signals in the default 3D path ignore the
                                // submatrix's row count and generate FrameSize points from the
                                // properties' xStart and xStep, re-allocating the x slot at that
                                // length. For xStart 0, xStep 0.01 and FrameSize 4 the axis is 0,
                                // 0.01, 0.02, 0.03.
                                long frameSize = (long)nvhSignal.FrameSize;
                                xStep = nvhSignal.Properties.xStep;
                                double xStart = nvhSignal.Properties.xStart;
                                //tracebin样机（SignalType.Time）beginTime目前有tracebin角度的存于global,但tracebin时间的存于localColumn
                                if ((nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_LEVEL_VS_ANGLE ||
                                    nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_MEASSEG)
                                    && xSm != null && xSm.LocalColumns[0].GenerationParameters != null)
                                {
                                    // Level-versus-angle and one-dimensional measurement-segment
                                    // signals take their start from the x column's first
                                    // generation parameter instead of xStart; the step still comes
                                    // from the properties.
                                    xStart = xSm.LocalColumns[0].GenerationParameters[0];

                                }
                                result[theIndex] = new double[frameSize];
                                for (long i = 0; i < frameSize; i++)
                                {
                                    result[theIndex][i] = xStart + i * xStep;
                                }
                            }
                        }

                        // y always comes from the y submatrix's first column in this path, located
                        // through the same file lookup.
                        AoLocalColumn independentColumn = ySm.LocalColumns[0];
                        efc1 = independentColumn.ExternalComponent;
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }

                        Debug.Assert(efc1 != null);
                        // Complex y data holds two floats per point, so 256 rows read 512 values,
                        // and in older documents the stride between frames uses the same doubled
                        // length.
                        long channelValueLength = nvhSignal.IsComplexData ? numberOfRows * 2 : numberOfRows;
                        theIndex++;
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(efc1.StartOffset, channelValueLength, efc1.ValueOffset + frameIndex * channelValueLength,
                                efc1.ValueType);
                        }
                        else
                        {
                            values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), channelValueLength,
                                efc1.ValueType);

                        }
                        // theIndex is 1 here, so scaling always happens. SLM time-trace signals
                        // get an offset only when the x submatrix name contains "SLA" and its
                        // first column has more than seven generation parameters; the eighth one
                        // is then negated and passed on, otherwise 0.0 is used.
                        if (theIndex == 1)
                        {
                            if (nvhSignal.Properties.isSLMTimeTrace)
                            {
                                double xRef = xSm != null && xSm.LocalColumns[0].GenerationParameters != null && xSm.LocalColumns[0].GenerationParameters.Length > 7
                                && xSm.Name.Contains("SLA") ? xSm.LocalColumns[0].GenerationParameters[7] : 0.0;
                                CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, -1 * xRef);
                            }
                            else
                            {
                                CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0);
                            }
                        }
                        // The same truncated-resolution scaling as in the SLM branch, using the
                        // first generation parameter of the y column.
                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram)
                           && independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)independentColumn.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && values != null)
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    values[i] = resolution * values[i];
                                }
                            }
                        }

                        // A null read ends the whole frame with null rather than a partial result.
                        if (values == null)
                        {
                            return null;
                        }
                        result[theIndex] = new double[values.Length];
                        Array.Copy(values, result[theIndex], values.Length);
                        values = null;

                        AoLocalColumn independentColumn1 = null;
                        // Unlike the FRF branch, Rpm takes the second z column only when one
                        // exists; Time or a signal flagged is3DSignal take the first, and every
                        // remaining case, including Rpm on a single-column z submatrix, falls back
                        // to the first.
                        if ((zQtt == ZAxisQuantity.Rpm) && (zSm.LocalColumns.Count > 1))
                        {
                            independentColumn1 = zSm.LocalColumns[1];
                            efc1 = independentColumn1.ExternalComponent;
                        }
                        else if ((zQtt == ZAxisQuantity.Time) || nvhSignal.Properties.is3DSignal)
                        {
                            independentColumn1 = zSm.LocalColumns[0];
                            efc1 = independentColumn1.ExternalComponent;
                        }

                        if (independentColumn1 == null)
                        {
                            independentColumn1 = zSm.LocalColumns[0];
                            efc1 = independentColumn1.ExternalComponent;
                        }
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        // The z read uses the same one-value-per-frame addressing as in the FRF
                        // branch.
                        theIndex++;
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(efc1.StartOffset, 1,
                                                   efc1.ValueOffset + frameIndex, efc1.ValueType);
                        }
                        else
                        {
                            values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), 1,
                                                   efc1.ValueType);
                        }

                        if (values == null)
                        {
                            return null;
                        }
                        result[theIndex] = new double[1];
                        result[theIndex][0] = values[0];

                        // A z value within 1e-6 of zero is replaced by the frame index, so frame 5
                        // with a stored 0 reports z = 5.
                        if (Math.Abs(result[theIndex][0]) < 1.0E-6)
                        {
                            result[theIndex][0] = frameIndex;
                        }

                        // For tracebin time signals, unless the global
                        // CommonSignal.IsSavedBlockSigStartFromZero flag is set or the name
                        // contains "TACH" or "DemodBlock", every x value is shifted by the raw z
                        // value read from the file. The shift uses values[0], not the substituted
                        // frame index, so a stored 0 adds nothing. With z 2.5 an x axis 0, 0.1,
                        // 0.2 becomes 2.5, 2.6, 2.7.
                        if (!CommonSignal.IsSavedBlockSigStartFromZero && nvhSignal.Properties.nvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_TRACEBIN && !(nvhSignal.Properties is FrequencyDomainSignalProperties) && !nvhSignal.Name.Contains("TACH") && !nvhSignal.Name.Contains("DemodBlock"))
                        {
                            double start = values[0];
                            for (int i = 0; i < result[0].Length; i++)
                            {
                                result[0][i] += start;
                            }
                        }

                        // For histograms the y values in result[1], already multiplied by the y
                        // column's resolution above, are multiplied again by the z column's
                        // truncated first generation parameter when that is above zero.
                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram)
                        && independentColumn1.GenerationParameters != null && independentColumn1.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)independentColumn1.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && result[1] != null)
                            {
                                for (int i = 0; i < result[1].Length; i++)
                                {
                                    result[1][i] = resolution * result[1][i];
                                }
                            }
                        }
                    }
                }
                else //判断是否是2DNVH录音
                {
                    // For a signal implementing ILiveSignal that has no related submatrix, while
                    // SoftwareModeExtension.IsPA holds for the current software mode, nothing is
                    // read from files: the signal's own latest frame is returned and frameIndex is
                    // ignored. With 4 frames that is frame 3.
                    if (nvhSignal is ILiveSignal && nvhSignal.relatedSubmatrix == null && SoftwareModeExtension.IsPA(RecordingManager.Manager.SoftwareMode)) //实时录音的行为改变
                    {
                        double[][] latestFrame = nvhSignal.GetFrame((int)nvhSignal.FrameCount - 1);
                        return latestFrame as T[][];
                    }

                    // 2D path: one related submatrix carries all axes, and the result gets as many
                    // slots as its Dimensions value, so slots no branch fills stay null. A signal
                    // without a related submatrix throws here and null is returned.
                    AoSubmatrix sm = nvhSignal.relatedSubmatrix;
                    result = new double[sm.Dimensions][];
                    int theIndex = 0;
                    bool isFRFX = false;
                    if (nvhSignal.Type == SignalType.Frequency)//判断是否是FRF横坐标的特例
                    {
                        FrequencyDomainSignalProperties fp = nvhSignal.Properties as FrequencyDomainSignalProperties;
                        // In 2D, octave data counts as FRF-style only when NvhType is neither
                        // SIGNAL_TYPE_NONE nor the OAAPTRACETACHO type.
                        isFRFX = fp != null ? (fp.octaveType > 0 && nvhSignal.Properties.NvhType != _NVHType.SIGNAL_TYPE_NONE && nvhSignal.Properties.NvhType != _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_OAAPTRACETACHO)
                          : false;
                    }
                    AoExternalComponent efc1;
                    // Without an independent column there is no x source, so the method returns
                    // null rather than a partial frame. zColumn, the signal's related column,
                    // supplies y in every branch below.
                    AoLocalColumn independentColumn = sm.GetIndependentColumn();
                    AoLocalColumn zColumn = nvhSignal.relatedColumn;
                    if (independentColumn == null)
                    {
                        return null;
                    }
                    if (nvhSignal.Properties.isSLMSignal)
                    {
                        // framecount here is the number of rows per frame: 300 rows in 3 frames
                        // give 100. A submatrix reporting 0 frames makes the integer division
                        // throw, and null is returned.
                        long framecount = sm.NumberOfRows / sm.FrameCount;
                        result[theIndex] = new double[sm.NumberOfRows];
                        theIndex++;
                        efc1 = zColumn.ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        Debug.Assert(efc != null);
                        float[] channelValue;
                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            // Newer SLM documents return every frame, not just frameIndex. For
                            // each frame i the local column header at StartOffset + i * BlockSize
                            // is read and its gp1 is repeated across that frame's rows, so with
                            // 100 rows per frame rows 0 to 99 of x carry frame 0's value, rows 100
                            // to 199 frame 1's, and so on.
                            for (int i = 0; i < sm.FrameCount; i++)
                            {
                                AoLocalColumnDSP theResult = efc.GetLocalColumn(efc1.StartOffset + i * efc1.BlockSize);
                                double start = theResult.gp1;
                                double[] valuesa = new double[framecount];
                                for (int j = 0; j < framecount; j++)
                                {
                                    valuesa[j] = start;
                                }
                                Array.Copy(valuesa, 0, result[0], i * framecount, valuesa.Length);
                            }
                            channelValue = new float[sm.NumberOfRows];
                            // y is then filled frame by frame, ValuePerBlock values each at
                            // position i * framecount, so the copies fit only while ValuePerBlock
                            // does not exceed the rows per frame.
                            for (int i = 0; i < sm.FrameCount; i++)
                            {
                                float[] newValue = efc.ReadDatasEx(efc1.GetDataOffset(i), efc1.ValuePerBlock,
                                  efc1.ValueType);
                                Array.Copy(newValue, 0, channelValue, i * framecount, newValue.Length);
                            }
                        }
                        else
                        {
                            // Older SLM documents read only the requested frame by byte offset, 8
                            // or 4 bytes per value, while x keeps the full NumberOfRows length and
                            // stays all zero.
                            if (efc1.ValueType == TypeSpec.ieeefloat8)
                            {
                                channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * framecount * 8, framecount,
                                    efc1.ValueOffset, efc1.ValueType);

                            }
                            else
                            {
                                channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * framecount * 4, framecount,
                                   efc1.ValueOffset, efc1.ValueType);
                            }
                        }

                        // theIndex is 1, so y is always scaled; the offset is the negated eighth
                        // generation parameter of the independent column when that array has more
                        // than seven entries.
                        if (theIndex == 1)
                        {
                            double xRef = independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 7
                              ? independentColumn.GenerationParameters[7] : 0.0;
                            CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, -1 * xRef,
                                nvhSignal.Properties.isSLMSignal);
                        }
                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && zColumn.GenerationParameters != null && zColumn.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)zColumn.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && channelValue != null)
                            {
                                for (int i = 0; i < channelValue.Length; i++)
                                {
                                    channelValue[i] = resolution * channelValue[i];
                                }
                            }
                        }
                        result[theIndex] = new double[channelValue.Length];
                        Array.Copy(channelValue, result[theIndex], channelValue.Length);
                        channelValue = null;
                    }
                    else if (nvhSignal.Properties.isReadings)
                    {
                        // Readings keep an x array of framecount zeros; only y is read, and only
                        // for the requested frame.
                        long framecount = sm.NumberOfRows / sm.FrameCount;
                        result[theIndex] = new double[framecount];
                        theIndex++;
                        efc1 = zColumn.ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        Debug.Assert(efc != null);
                        float[] channelValue;


                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            // Newer documents read ValuePerBlock values at the frame's data
                            // offset; older ones read framecount values by byte offset, 8 bytes
                            // per value for ieeefloat8 and 4 otherwise.
                            channelValue = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), efc1.ValuePerBlock
                         , efc1.ValueType);
                        }
                        else
                        {
                            if (efc1.ValueType == TypeSpec.ieeefloat8)
                            {
                                channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * framecount * 8, framecount,
                                    efc1.ValueOffset, efc1.ValueType);

                            }
                            else
                            {
                                channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * framecount * 4, framecount,
                                   efc1.ValueOffset, efc1.ValueType);
                            }
                        }
                        if (theIndex == 1)
                        {
                            CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, 0, false);
                        }

                        result[theIndex] = new double[channelValue.Length];
                        Array.Copy(channelValue, result[theIndex], channelValue.Length);
                        channelValue = null;
                    }
                    else if (nvhSignal.Type == SignalType.Frequency)
                    {
                        //20130329 parse Multi-frame 
                        long framecount = sm.NumberOfRows / sm.FrameCount;

                        #region X轴数据
                        // FRF-style frequency data reads y from the related column. The x axis is
                        // a geometric series from the independent column's start and step before
                        // document version 1202, and the stored values of the independent column
                        // from then on.
                        if (isFRFX)//频率轴需要经过计算才能得到
                        {
                            #region
                            long frameSize = (long)nvhSignal.FrameSize;
                            if (nvhATFXMLRe.Documentation.DocVersion < CommonConstant.ODSDocumentVersion1202)
                            {
                                //step
                                double step = independentColumn.GenerationParameters[1];
                                //start
                                double startValue = independentColumn.GenerationParameters[0];
                                result[theIndex] = new double[frameSize];
                                result[theIndex + 1] = new double[frameSize];

                                efc1 = zColumn.ExternalComponent;
                                Debug.Assert(efc1 != null);
                                if (efs.FileComponents.Count > 1)
                                {
                                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                    {
                                        if (itemefc.Identifier == efc1.FilenameURL)
                                        {
                                            efc = itemefc;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    efc = efs.FileComponents[0];
                                }
                                float[] values;
                                if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                                {
                                    values = efc.ReadDatas(efc1.StartOffset, frameSize,
                                    efc1.ValueOffset + frameIndex * frameSize, efc1.ValueType);
                                }
                                else
                                {
                                    values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), frameSize,
                                    efc1.ValueType);

                                }

                                if (theIndex + 1 == 1)
                                {
                                    CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                                }
                                Array.Copy(values, 0, result[theIndex + 1], 0, frameSize);
                                int num = 0;
                                for (int i = 0; i < frameSize; i++)
                                {
                                    if (Single.IsNaN(values[i]))
                                    {
                                        num++;
                                        continue;
                                    }
                                    break;
                                }
                                for (int i = 0; i < frameSize; i++)
                                {
                                    result[theIndex][i] = startValue;
                                    startValue *= step;
                                }
                            }
                            else
                            {
                                // Newer documents read both axes for this frame with the same
                                // frame addressing, y from the related column and x from the
                                // independent column's own component.
                                result[theIndex] = new double[frameSize];
                                result[theIndex + 1] = new double[frameSize];

                                efc1 = zColumn.ExternalComponent;
                                Debug.Assert(efc1 != null);
                                if (efs.FileComponents.Count > 1)
                                {
                                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                    {
                                        if (itemefc.Identifier == efc1.FilenameURL)
                                        {
                                            efc = itemefc;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    efc = efs.FileComponents[0];
                                }
                                float[] values;
                                if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                                {
                                    values = efc.ReadDatas(efc1.StartOffset, frameSize,
                                    efc1.ValueOffset + frameIndex * frameSize, efc1.ValueType);
                                }
                                else
                                {
                                    values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), frameSize,
                                    efc1.ValueType);

                                }

                                if (theIndex + 1 == 1)
                                {
                                    CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                                }
                                Array.Copy(values, 0, result[theIndex + 1], 0, frameSize);

                                // If several files exist and none matches the independent column's
                                // FilenameURL, efc stays on the related column's file for this
                                // read.
                                efc1 = independentColumn.ExternalComponent;
                                Debug.Assert(efc1 != null);
                                if (efs.FileComponents.Count > 1)
                                {
                                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                    {
                                        if (itemefc.Identifier == efc1.FilenameURL)
                                        {
                                            efc = itemefc;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    efc = efs.FileComponents[0];
                                }
                                if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                                {
                                    values = efc.ReadDatas(efc1.StartOffset, frameSize,
                                    efc1.ValueOffset + frameIndex * frameSize, efc1.ValueType);
                                }
                                else
                                {
                                    values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), frameSize,
                                    efc1.ValueType);

                                }
                                if (theIndex == 1)
                                {
                                    CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                                }
                                Array.Copy(values, 0, result[theIndex], 0, frameSize);
                            }
                            #endregion
                        }
                        else
                        {
                            // Regular frequency x axes are generated with one point per row of the
                            // frame, from the independent column's start and step.
                            double step = independentColumn.GenerationParameters[1];
                            Debug.Assert(step > 0.0);
                            // Octave-band comparison and pole-test comparison signals always get a
                            // linear axis here, whatever their other flags say.
                            if (nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_FREQUENCY_OCTAVE_BAND_COMPARSION ||
                                nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_POLETECT_COMPARISION)
                            {
                                result[theIndex] = new double[framecount];
                                double startValue = 0;
                                startValue = independentColumn.GenerationParameters[0];
                                for (int i = 0; i < framecount; i++)
                                {
                                    result[theIndex][i] = startValue + i * step;
                                }

                            }
                            else
                            {
                                result[theIndex] = new double[framecount];
                                double startValue = 0;
                                // The third generation parameter selects linear or log. When the
                                // array holds only start and step, double.Epsilon is substituted,
                                // which passes the test as linear. With start 20 and step 0.5 the
                                // linear axis is 20, 20.5, 21.
                                double stepFlags = independentColumn.GenerationParameters.Length > 2 ? independentColumn.GenerationParameters[2] : double.Epsilon;
                                if (Math.Abs(stepFlags) <= double.Epsilon)// it is linear format
                                {
                                    nvhSignal.Properties.xAxisLogFormat = false;
                                    startValue = independentColumn.GenerationParameters[0];
                                    for (int i = 0; i < framecount; i++)
                                    {
                                        result[theIndex][i] = startValue + i * step;
                                    }
                                }
                                else// it is log format
                                {
                                    nvhSignal.Properties.xAxisLogFormat = true; ;
                                    startValue = independentColumn.GenerationParameters[0];
                                    for (int i = 0; i < framecount; i++)
                                    {
                                        result[theIndex][i] = startValue * Math.Pow(step, i);
                                    }
                                }
                            }
                        }
                        #endregion
                        #region Y轴数据
                        // This y read runs after every x path above, including the FRF one, and
                        // assigns result[1] anew from the related column with framecount values,
                        // or twice that for complex data.
                        theIndex++;
                        efc1 = zColumn.ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        float[] channelValue;
                        long channelValueLength = nvhSignal.IsComplexData ? framecount * 2 : framecount;
                        //sPapp录音Data元素内容为空，处理异常
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            // For older documents frame frameIndex starts channelValueLength *
                            // frameIndex values after ValueOffset: with 1024 complex points per
                            // frame, each frame spans 2048 values and frame 2 starts 4096 values
                            // in.
                            channelValue = efc.ReadDatas(efc1.StartOffset, channelValueLength,
                                                     channelValueLength * frameIndex + efc1.ValueOffset,
                                                     efc1.ValueType);
                        }
                        else
                        {
                            channelValue = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex),
                                                     channelValueLength,
                                                     efc1.ValueType);

                        }

                        if (theIndex == 1)
                        {
                            CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, 0);
                        }
                        // Histogram scaling here uses the related column's first generation
                        // parameter, truncated to long and applied only when above zero.
                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && zColumn.GenerationParameters != null && zColumn.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)zColumn.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && channelValue != null)
                            {
                                for (int i = 0; i < channelValue.Length; i++)
                                {
                                    channelValue[i] = resolution * channelValue[i];
                                }
                            }
                        }
                        // While IsExportingUFF is set, a swept-sine or isVCSSineSignal spectrum
                        // whose last value is near zero (below 1e-10 in magnitude), infinite or
                        // NaN gets its invalid tail replaced by the last valid value.
                        if (nvhSignal.IsExportingUFF)
                        {
                            if (channelValue != null && (nvhSignal.Properties.isSweptSineAPS || nvhSignal.Properties.isSweptSineCPS
                                || nvhSignal.Properties.isSweptSineFRF || nvhSignal.Properties.isVCSSineSignal))
                            {
                                if (channelValue.Length > 1)
                                {
                                    float lastValue = channelValue[channelValue.Length - 1];
                                    if ((Math.Abs(lastValue) < 1.0E-10) || Double.IsInfinity(lastValue)
                                        || Double.IsNaN(lastValue))
                                    {
                                        //获取关键点
                                        //从后面第一个不为空的位置开始
                                        int theIndex0 = 2; // from   the second
                                        int num = 0;
                                        // The loop walks back from the second-to-last element
                                        // until it finds a valid value or passes the start. For
                                        // [1, 2, 3, 0, NaN], theIndex0 stops at 3 on the value 3,
                                        // and the last two entries are overwritten, giving [1, 2,
                                        // 3, 3, 3].
                                        while (true)
                                        {
                                            num = channelValue.Length - theIndex0;
                                            if (num >= 0)
                                            {
                                                lastValue = channelValue[num];
                                                if ((Math.Abs(lastValue) < 1.0E-10) || Double.IsInfinity(lastValue)
                                               || Double.IsNaN(lastValue))
                                                {
                                                    theIndex0++;
                                                    continue;
                                                }
                                            }
                                            break;
                                        }
                                        num = channelValue.Length - theIndex0;
                                        // If every value is invalid, theIndex0 grows past the
                                        // array length, num turns negative, and the data is left
                                        // as it was.
                                        if (num >= 0)
                                        {
                                            float theLastValue = channelValue[num];
                                            for (int i = 1; i < theIndex0; i++)
                                            {
                                                channelValue[channelValue.Length - i] = theLastValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        result[theIndex] = new double[channelValue.Length];
                        Array.Copy(channelValue, result[theIndex], channelValue.Length);
                        #endregion
                        channelValue = null;
                    }
                    else
                    {
                        efc1 = null;
                        float[] channelValue = null;
                        // Remaining 2D signals, mainly time data: x comes from the independent
                        // column when it has an external component and the read returns exactly
                        // framecount values; otherwise it is generated below.
                        long framecount = sm.NumberOfRows / sm.FrameCount;
                        if (independentColumn != null)
                        {
                            if (independentColumn.ExternalComponent != null)
                            {
                                efc1 = independentColumn.ExternalComponent;
                                if (efs.FileComponents.Count > 1)
                                {
                                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                    {
                                        if (itemefc.Identifier == efc1.FilenameURL)
                                        {
                                            efc = itemefc;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    efc = efs.FileComponents[0];
                                }
                                if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                                {
                                    channelValue = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), efc1.ValuePerBlock,
                                        efc1.ValueType);
                                }
                                else
                                {
                                    if (efc1.ValueType == TypeSpec.ieeefloat8)
                                    {
                                        channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * framecount * 8, framecount,
                                            efc1.ValueOffset, efc1.ValueType);
                                    }
                                    else
                                    {
                                        channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * framecount * 4, framecount,
                                           efc1.ValueOffset, efc1.ValueType);
                                    }
                                }
                            }
                        }
                        if (channelValue != null && channelValue.Length == (int)framecount)
                        {
                            result[theIndex] = new double[channelValue.Length];
                            Array.Copy(channelValue, 0, result[theIndex], 0, framecount);
                            // For explicit x data that ends in NaN, each NaN is replaced by the
                            // last non-NaN value before it, and leading NaNs become 0: [0.1, NaN,
                            // 0.3, NaN] becomes [0.1, 0.1, 0.3, 0.3]. An x array whose last value
                            // is a number is left as read.
                            if(nvhSignal.Properties.isXDataExplicit )
                            {
                                //显式时域只取前边的数据
                                if(Double.IsNaN(channelValue[result[theIndex].Length-1]))
                                { 
                                    double lastvalue=0;
                                    for (int i = 0; i < result[theIndex].Length; i++)
                                    {
                                        if (!Double.IsNaN(result[theIndex][i]))
                                            lastvalue = result[theIndex][i];
                                        else
                                            result[theIndex][i] = lastvalue;
                                    }
                                }
                            }
                        }
                        else
                        {
                            double step2;
                            // The generated step starts as the independent column's second
                            // generation parameter. For isVCSTTHOptimizedAbort signals it is
                            // divided by blockSize; a step within 1e-6 of zero falls back to 1 /
                            // samplingRate, with a rate of 0 treated as 1; and isUseTimeStamp
                            // replaces the result with the properties' xStep.
                            step2 = independentColumn.GenerationParameters[1];

                            if(nvhSignal.Properties.isVCSTTHOptimizedAbort)
                            {
                                step2 /= nvhSignal.Properties.blockSize;
                            }

                            if (Math.Abs(step2) <= 1.0E-6)//非等步长
                            {
                                step2 = 1.0 / (nvhSignal.Properties.samplingRate == 0 ? 1 : nvhSignal.Properties.samplingRate);
                            }
                            if (nvhSignal.Properties.isUseTimeStamp)
                            {
                                step2 = nvhSignal.Properties.xStep;
                            }
                            // Time signals whose axis-0 unit is milliseconds, hours or minutes
                            // have xStart divided by 1000, 3,600,000 or 60,000 respectively before
                            // use; other units leave it unchanged.
                            string theUnit = nvhSignal.GetUnit(0);
                            double theStart = nvhSignal.Properties.xStart;
                            if (nvhSignal.Type == SignalType.Time && CommonSignal.IsMilliSecondUnit(theUnit))
                            {
                                theStart /= 1000;
                            }
                            else if (nvhSignal.Type == SignalType.Time && CommonSignal.IsHourUnit(theUnit))
                            {
                                theStart /= 60 * 60 * 1000;
                            }
                            else if (nvhSignal.Type == SignalType.Time && CommonSignal.IsMinuteUnit(theUnit))
                            {
                                theStart /= 60 * 1000;
                            }

                            // Each frame continues where the previous one ended: start2 = start +
                            // frameIndex * step2 * framecount. For start 0, step 0.001 and 1024
                            // rows per frame, frame 2 starts at 2.048.
                            double start2 = theStart + frameIndex * step2 * framecount;
                            // Level-versus-angle and measurement-segment signals take the start
                            // from the independent column's first generation parameter instead,
                            // without unit conversion, but still add the frame offset.
                            if (nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_LEVEL_VS_ANGLE ||
                                nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_MEASSEG)
                                start2 = independentColumn.GenerationParameters[0] + frameIndex * step2 * framecount;

                            //增加VCS远场噪声触发点的实现 
                            if ((nvhSignal.Properties.isVCSShockSignal) 
                                && (nvhSignal.Properties.nvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_TRACEBIN))
                            {
                                // For isVCSShockSignal tracebin signals, the related column's
                                // first generation parameter gives a trigger row. When it lies
                                // inside the frame, the axis is shifted so that row falls on 0,
                                // replacing the frame offset: trigger 100 with step 0.001 starts
                                // the axis at -0.1.
                                int theTrigIndex = (int)zColumn.GenerationParameters[0];
                                if ((theTrigIndex >= 0) && (theTrigIndex < framecount))
                                {
                                    start2 = -(theTrigIndex * step2);
                                }
                            }
                            result[theIndex] = new double[framecount];
                            for (long i = 0; i < framecount; i++)
                            {
                                result[theIndex][i] = start2 + i * step2;
                            }
                            // For an isVCSTTHOptimizedAbort signal with only 2 rows per frame, x
                            // is stretched to blockSize points with the same start and step; y is
                            // expanded to match further down.
                            if (nvhSignal.Properties.isVCSTTHOptimizedAbort && framecount == 2)
                            {
                                result[theIndex] = new double[nvhSignal.Properties.blockSize];
                                for (long i = 0; i < (long)nvhSignal.Properties.blockSize; i++)
                                {
                                    result[theIndex][i] = start2 + i * step2;
                                }
                            }
                        }

                        theIndex++;
                        efc1 = zColumn.ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        Debug.Assert(efc != null);
                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            // In newer documents, frames of fewer than 3 rows are first offered to
                            // GetMinMaxExtractData over the x range just built. When it returns
                            // data, both x and y come from that buffer, y scaled here, and no file
                            // read is made for y.
                            double[][] buffer = null;
                            if (framecount < 3 && result[0] != null)
                            {
                                buffer = nvhSignal.GetMinMaxExtractData(result[0][0], result[0][result[0].Length - 1]);
                                if (buffer != null)
                                {
                                    result[0] = buffer[0];
                                    CommonRecordingReader.ScaleFrameData(buffer[1], nvhSignal.Properties.scaleFactor, 0, false);
                                    result[1] = buffer[1];
                                    channelValue = null;
                                }
                            }
                            // ReadDatasEx is asked for ValuePerBlock values, so the y length
                            // follows the component's block size rather than framecount.
                            if (buffer == null)
                                channelValue = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), efc1.ValuePerBlock,
                                                     efc1.ValueType);
                        }
                        else
                        {
                            // Older documents read framecount values by byte offset, 8 bytes per
                            // value for ieeefloat8 and 4 otherwise, starting frameIndex frames
                            // past StartOffset.
                            if (efc1.ValueType == TypeSpec.ieeefloat8)
                            {
                                channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * framecount * 8, framecount,
                                    efc1.ValueOffset, efc1.ValueType);

                            }
                            else
                            {
                                channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * framecount * 4, framecount,
                                   efc1.ValueOffset, efc1.ValueType);
                            }
                        }
                        // The optimized-abort case turns the frame's y into blockSize copies of
                        // its first value, matching the stretched x; blockSize 4 and a first value
                        // of 0.7 give 0.7, 0.7, 0.7, 0.7.
                        if(nvhSignal.Properties.isVCSTTHOptimizedAbort && framecount == 2)
                        {
                            float[] tmpChannelValue = new float[nvhSignal.Properties.blockSize];
                            for(int i=0;i<tmpChannelValue.Length;i++)
                            {
                                tmpChannelValue[i] = channelValue[0];
                            }
                            channelValue = tmpChannelValue;
                        }

                        if (theIndex == 1)
                        {
                            if (nvhSignal.Properties.isSLMTimeTrace)
                            {
                                double xRef = independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 7
                               ? independentColumn.GenerationParameters[7] : 0.0;
                                CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, -1 * xRef, false);
                            }
                            else
                            {
                                CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, 0, false);
                            }
                        }
                        // When the min/max buffer supplied y, channelValue is null and result[1]
                        // keeps the buffer's data.
                        if (channelValue != null)
                        {
                            result[theIndex] = new double[channelValue.Length];
                            Array.Copy(channelValue, result[theIndex], channelValue.Length);
                        }

                        channelValue = null;
                    }
                
                }
                //20110318 主要是解决线性谱显示时，各个波峰太平整，不容易看出差别，现只要用于显示目的，就可以进行这个变换，（目前只有线性谱）
                if (nvhSignal.Type == SignalType.Frequency && nvhSignal.Properties.IsForDisplay 
                    //屏蔽掉倍频程相关的内容
                    && !nvhSignal.Properties.isMultiResolutionSignal &&(nvhSignal.Properties.isVCSSineSignal || nvhSignal.Properties.isDSASignal))
                {
                    FrequencyDomainSignalProperties freqProp = nvhSignal.Properties as FrequencyDomainSignalProperties;
                    if (nvhSignal.NeedCutoffFreqData(_APSOctaveType.octave_none) && freqProp.octaveType == 0)   //等宽谱，才开启下面的代码
                    {
                        float middle = 0.9f;//截取频率前面的90%
                        if (nvhSignal.IsComplexData)
                        {
                            // The kept length is rounded up: 1001 points keep 901. Complex data
                            // keeps that many x points and twice as many y values, since each
                            // point has two values.
                            long length_SourceData = Convert.ToInt64(Math.Ceiling(result[0].Length * middle));
                            if (length_SourceData > 0)
                            {
                                double[] tmp_result_0 = new double[length_SourceData];
                                Array.Copy(result[0], tmp_result_0, length_SourceData);
                                result[0] = tmp_result_0;
                                length_SourceData *= 2;//X及Y中的数据，Y坐标几乎是X的两倍的点数
                                double[] tmp_result_1 = new double[length_SourceData];
                                Array.Copy(result[1], tmp_result_1, length_SourceData);
                                result[1] = tmp_result_1;
                            }
                        }
                        else
                        {
                            // Real data trims every slot to 90% of its own length; a one-element
                            // slot keeps its value because the ceiling of 0.9 is 1.
                            for (int i = 0; i < result.Length; i++)
                            {
                                long length_SourceData = Convert.ToInt64(Math.Ceiling(result[i].Length * middle));
                                if (length_SourceData <= 0)
                                {
                                    continue;
                                }
                                double[] tmp_result_0 = new double[length_SourceData];
                                Array.Copy(result[i], tmp_result_0, length_SourceData);
                                result[i] = null;
                                result[i] = tmp_result_0;
                            }
                        }
                    }
                }
                return result as T[][];
            }
            catch (Exception)
            {
                // Any exception above, including out-of-range indexes and reads shorter than a
                // copy expects, ends with null.
                return null;
            }
        }

        /// <summary>
        /// Reads frames startFrameIndex to endFrameIndex inclusive and joins them into one x array
        /// and one y array; for an NVH3DSignal a z array with one value per frame is added. Unlike
        /// the single-frame version, it takes the column layout from the signal itself, picks the z
        /// column from the 3D signal's own ZAxisQuantity, and does not use format or zQtt. The
        /// final cast to T[][] keeps the result only for a T such as double.
        /// </summary>
        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            try
            {
                ODSNVHATFXMLRecording nvhATFXMLRe = recording as ODSNVHATFXMLRecording;
                Debug.Assert(nvhATFXMLRe != null);
                NVHSignal nvhSignal = nvhATFXMLRe[signalIndex] as NVHSignal;
                ExternalFiles efs = nvhATFXMLRe.ExternalFiles;
                ExternalFileComponent efc = null;
                // The live-signal case returns the signal's own latest frame and ignores the
                // requested range.
                if (nvhSignal is ILiveSignal && nvhSignal.relatedSubmatrix == null && SoftwareModeExtension.IsPA(RecordingManager.Manager.SoftwareMode)) //实时录音的行为改变
                {
                    return nvhSignal.GetFrame((int)nvhSignal.FrameCount - 1) as T[][];
                }

                // In 2D the same related submatrix serves all three roles. For a 3D signal x, y
                // and z each come from their own submatrix, and y comes from the y submatrix's
                // first column instead of the related column.
                AoSubmatrix sm1 = nvhSignal.relatedSubmatrix;
                AoSubmatrix sm2 = nvhSignal.relatedSubmatrix;
                AoSubmatrix sm3 = nvhSignal.relatedSubmatrix;

                NVH3DSignal nvhSignal3D = nvhSignal as NVH3DSignal;
                if (nvhSignal3D != null)
                {
                    sm1 = nvhSignal3D.submatrix_x;
                    sm2 = nvhSignal3D.submatrix_y;
                    sm3 = nvhSignal3D.submatrix_z;
                }

                AoLocalColumn independentColumn = sm1.GetIndependentColumn();
                AoLocalColumn zColumn = nvhSignal.relatedColumn;


                if (nvhSignal3D != null)
                {
                    zColumn = sm2.LocalColumns[0];
                }
                // result has one slot per signal dimension; the z slot is filled only for 3D
                // signals.
                int dim = (int)nvhSignal.Dimension;
                int theIndex = 0;
                double[][] result = new double[dim][];
                float[] channelValue = null;
                // This overload refuses .txt, .csv and .dsp recording paths with null; a null or
                // empty path skips the check.
                string strFilePath = recording.RecordingProperty.RecordingPath;
                if (!string.IsNullOrEmpty(strFilePath))
                {
                    string extension = Path.GetExtension(strFilePath).ToLower();
                    if (extension == ".txt" || extension == ".csv"
                        || Path.GetExtension(strFilePath).ToLower() == ".dsp")
                    {
                        return null;
                    }
                }

                if (independentColumn == null)
                {
                    return null;
                }

                // theframeCount counts frames inclusively, so 2 to 4 gives 3. framecount here is
                // FrameSize, the values per frame, so the joined arrays hold FrameSize *
                // theframeCount values; an end before the start gives an empty or invalid size
                // and, in the latter case, null.
                int theframeCount = endFrameIndex - startFrameIndex + 1;

                long framecount = (long)nvhSignal.FrameSize;
                AoExternalComponent efc1 = null;
                if (sm1 != null && sm1.LocalColumns.Count > 0 && sm1.LocalColumns[0].ExternalComponent != null)
                {
                    efc1 = sm1.LocalColumns[0].ExternalComponent;
                    if (efs.FileComponents.Count > 1)
                    {
                        foreach (ExternalFileComponent itemefc in efs.FileComponents)
                        {
                            if (itemefc.Identifier == efc1.FilenameURL)
                            {
                                efc = itemefc;
                                break;
                            }
                        }
                    }
                    else
                    {
                        efc = efs.FileComponents[0];
                    }
                    // end is the joined value count clamped to the component's Length; only the
                    // ieeefloat8 read of older documents uses it.
                    long end = framecount * theframeCount;
                    if (end > efc1.Length)
                    {
                        end = efc1.Length;
                    }
                    // Newer documents read each frame's block separately and pack the blocks back
                    // to back; a block holding more than FrameSize values overflows the buffer and
                    // the method returns null.
                    if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                    {
                        channelValue = new float[framecount * theframeCount];
                        int index = 0;
                        for (int i = startFrameIndex; i <= endFrameIndex; i++)
                        {
                            float[] temp = efc.ReadDatasEx(efc1.GetDataOffset(i), efc1.ValuePerBlock, efc1.ValueType);
                            Array.Copy(temp, 0, channelValue, index, efc1.ValuePerBlock);
                            index += (int)efc1.ValuePerBlock;
                        }
                    }
                    else
                    {
                        if (efc1.ValueType == TypeSpec.ieeefloat8)
                        {
                            //开始位置的数据值查过实际存储数组大小时
                            if (end > efc1.Length)
                            {
                                end = efc1.Length;
                            }
                            // Older documents read one contiguous run starting startFrameIndex *
                            // FrameSize values in, at 8 bytes per value for ieeefloat8 and 4
                            // otherwise.
                            channelValue = efc.ReadDatas(efc1.StartOffset + startFrameIndex * framecount * 8, end,
                                efc1.ValueOffset, efc1.ValueType);

                        }
                        else
                        {
                            channelValue = efc.ReadDatas(efc1.StartOffset + startFrameIndex * framecount * 4, framecount * theframeCount,
                               efc1.ValueOffset, efc1.ValueType);
                        }
                    }
                }

                // A short read is padded with zeros to the full joined length. After that any
                // non-null read counts as stored x, so the generated axis is used only when there
                // was no stored column, the read returned null, or it returned more values than
                // expected.
                if (channelValue != null && channelValue.Length < framecount * theframeCount)
                {
                    Array.Resize(ref channelValue, (int)(framecount * theframeCount));
                }
                if ((channelValue != null) && (channelValue.Length == framecount * theframeCount))
                {
                    result[theIndex] = new double[framecount * theframeCount];
                    Array.Copy(channelValue, 0, result[theIndex], 0, framecount * theframeCount);
                }
                else
                {
                    double step;
                    step = independentColumn.GenerationParameters[1];
                    // A zero samplingRate here gives an infinite step, since double division does
                    // not throw.
                    if (Math.Abs(step) <= 1.0E-6)//非等步长
                    {
                        step = 1.0 / nvhSignal.Properties.samplingRate;
                    }
                    if (nvhSignal.Properties.isUseTimeStamp)
                    {
                        step = nvhSignal.Properties.xStep;
                    }
                    string theUnit = nvhSignal.GetUnit(0);
                    double theStart = nvhSignal.Properties.xStart;
                    if (nvhSignal.Type == SignalType.Time && CommonSignal.IsMilliSecondUnit(theUnit))
                    {
                        theStart /= 1000;
                    }
                    else if (nvhSignal.Type == SignalType.Time && CommonSignal.IsHourUnit(theUnit))
                    {
                        theStart /= 60 * 60 * 1000;
                    }
                    else if (nvhSignal.Type == SignalType.Time && CommonSignal.IsMinuteUnit(theUnit))
                    {
                        theStart /= 60 * 1000;
                    }

                    // The joined axis starts at the first requested frame and runs on without a
                    // break across frame boundaries: start 0, step 0.01 and FrameSize 100 with
                    // startFrameIndex 3 begin at 3.0.
                    double startY = theStart + startFrameIndex * step * framecount;

                    if (nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_LEVEL_VS_ANGLE ||
                        nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_MEASSEG)
                        startY = independentColumn.GenerationParameters[0] + startFrameIndex * step * framecount;

                    result[theIndex] = new double[framecount * theframeCount];
                    for (long i = 0; i < result[theIndex].Length; i++)
                    {
                        result[theIndex][i] = startY + i * step;
                    }
                }

                theIndex++;
                efc1 = zColumn.ExternalComponent;
                Debug.Assert(efc1 != null);
                if (efs.FileComponents.Count > 1)
                {
                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                    {
                        if (itemefc.Identifier == efc1.FilenameURL)
                        {
                            efc = itemefc;
                            break;
                        }
                    }
                }
                else
                {
                    // This lookup tolerates an empty or null file list; efc then keeps the
                    // component from the x read, or null.
                    if (efs.FileComponents != null && efs.FileComponents.Count > 0)
                    {
                        efc = efs.FileComponents[0];
                    }
                }
                Debug.Assert(efc != null);


                if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                {
                    double[][] buffer = null;
                    CommonSignal sigBuffer = nvhSignal as CommonSignal;
                    channelValue = null;
                    // Frames of fewer than 3 values may be served by GetMinMaxExtractData over the
                    // joined x range, which then replaces both x and y and skips the file read.
                    if (framecount < 3 && result[0] != null && sigBuffer != null)
                    {
                        buffer = sigBuffer.GetMinMaxExtractData(result[0][0], result[0][result[0].Length - 1]);
                        if (buffer != null)
                        {
                            result[0] = buffer[0];
                            CommonRecordingReader.ScaleFrameData(buffer[1], nvhSignal.Properties.scaleFactor, 0, false);
                            result[1] = buffer[1];
                        }
                    }
                    if (buffer == null)
                    {
                        channelValue = new float[framecount * theframeCount];
                        int index = 0;
                        // Each frame's block is copied at the running index. A frame that reads as
                        // null is skipped without advancing the index, so the following frames
                        // move forward and the zeros are left at the end.
                        for (int i = startFrameIndex; i <= endFrameIndex; i++)
                        {
                            float[] temp = efc.ReadDatasEx(efc1.GetDataOffset(i), efc1.ValuePerBlock, efc1.ValueType);
                            bool flag = true;
                            if (temp != null)
                            {
                                for (int j = 0; j < temp.Length; j++)
                                {

                                    if (!Single.IsNaN(temp[j]))
                                    {
                                        flag = false;
                                        break;
                                    }
                                }
                                // An all-NaN frame is only reported through Debug.Print; its
                                // values are still copied.
                                if (flag)
                                    Debug.Print("All value are NAN, so bad! {0}", i);
                                Array.Copy(temp, 0, channelValue, index, efc1.ValuePerBlock);
                                index += (int)efc1.ValuePerBlock;
                            }
                        }
                    }
                }
                else
                {
                    if (efc1.ValueType == TypeSpec.ieeefloat8)
                    {
                        long end = framecount * theframeCount;
                        if (end > efc1.Length)
                        {
                            end = efc1.Length;
                        }
                        channelValue = efc.ReadDatas(efc1.StartOffset + startFrameIndex * framecount * 8, end,
                            efc1.ValueOffset, efc1.ValueType);

                    }
                    else
                    {
                        channelValue = efc.ReadDatas(efc1.StartOffset + startFrameIndex * framecount * 4, framecount * theframeCount,
                           efc1.ValueOffset, efc1.ValueType);

                    }
                }

                if (channelValue != null && channelValue.Length < framecount * theframeCount)
                {
                    Array.Resize(ref channelValue, (int)(framecount * theframeCount));
                }
                // SLM and SLM time-trace signals pass the negated eighth generation parameter of
                // the independent column as offset, with isSLMSignal deciding the last argument;
                // other signals are scaled with no offset.
                if (theIndex == 1)
                {
                    if (nvhSignal.Properties.isSLMSignal || nvhSignal.Properties.isSLMTimeTrace)
                    {
                        double xRef = independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 7
                           ? independentColumn.GenerationParameters[7] : 0.0;
                        CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, -1 * xRef,
                            nvhSignal.Properties.isSLMSignal);
                    }
                    else
                    {
                        CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, 0.0, false);
                    }
                }

                if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && zColumn.GenerationParameters != null && zColumn.GenerationParameters.Length > 0)
                {
                    long resolution = (long)zColumn.GenerationParameters[0];
                    //HIS设置为log形式时，resolution可能会为0
                    if (resolution > 0 && channelValue != null)
                    {
                        for (int i = 0; i < channelValue.Length; i++)
                        {
                            channelValue[i] = resolution * channelValue[i];
                        }
                    }
                }
                if (channelValue != null)
                {
                    result[theIndex] = new double[channelValue.Length];
                    Array.Copy(channelValue, result[theIndex], channelValue.Length);
                    channelValue = null;
                }

                if (nvhSignal3D != null)
                {
                    channelValue = null;
                    AoLocalColumn independentColumn1 = null;
                    // The z column follows the 3D signal's own ZAxisQuantity. When neither
                    // condition holds, efc1 still refers to the y column's component from above,
                    // so the per-frame z values are taken from that column.
                    if ((nvhSignal3D.ZAxisQuantity == ZAxisQuantity.Rpm) && (sm3.LocalColumns.Count > 1))
                    {
                        independentColumn1 = sm3.LocalColumns[1];
                        efc1 = independentColumn1.ExternalComponent;
                    }
                    else if ((nvhSignal3D.ZAxisQuantity == ZAxisQuantity.Time) || nvhSignal3D.Properties.is3DSignal)
                    {
                        independentColumn1 = sm3.LocalColumns[0];
                        efc1 = independentColumn1.ExternalComponent;
                    }

                    if (efs.FileComponents.Count > 1)
                    {
                        foreach (ExternalFileComponent itemefc in efs.FileComponents)
                        {
                            if (itemefc.Identifier == efc1.FilenameURL)
                            {
                                efc = itemefc;
                                break;
                            }
                        }
                    }
                    else
                    {
                        efc = efs.FileComponents[0];
                    }
                    theIndex++;
                    List<double> tempRpmList = new List<double>();

                    // One z value per requested frame: older documents read at ValueOffset + i,
                    // newer ones at frame i's data offset.
                    for (int i = startFrameIndex; i <= endFrameIndex; i++)
                    {
                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            channelValue = efc.ReadDatasEx(efc1.GetDataOffset(i), 1,
                                                   efc1.ValueType);
                        }
                        else
                        {
                            channelValue = efc.ReadDatas(efc1.StartOffset, 1,
                                                   efc1.ValueOffset + i, efc1.ValueType);

                        }
                        // A null read for any single frame discards the whole result.
                        if (channelValue == null)
                        {
                            return null;
                        }
                        float temp = channelValue[0];
                        // Near-zero z values are replaced by startFrameIndex, not by the frame's
                        // own index, so frames 4 to 6 that all store 0 report 4, 4, 4.
                        if (Math.Abs(temp) < 1.0E-6)
                        {
                            temp = startFrameIndex;
                        }
                        tempRpmList.Add(temp);
                    }
                    //清除3D 图表是空的情况（时间添加 20570）
                    if (tempRpmList.Count > 0)
                    {
                        // With no frames in the range, the z slot stays null.
                        result[theIndex] = tempRpmList.ToArray();
                    }
                }
                return result as T[][];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Single-frame reader that returns double[][] directly for a given signal object. Its
        /// branches follow the generic single-frame GetFrame, with these differences: a frameIndex
        /// at or beyond FrameCount is replaced by 0, the z column comes from the 3D signal's own
        /// ZAxisQuantity, no DisplayFormat is applied, and the 3D SLM branch returns all frames at
        /// once.
        /// </summary>
        public override double[][] GetFrame(ISignal srcSignal, int frameIndex)
        {
            try
            {
                ODSNVHATFXMLRecording nvhATFXMLRe = recording as ODSNVHATFXMLRecording;
                NVHSignal nvhSignal = srcSignal as NVHSignal;
                ExternalFiles efs = nvhATFXMLRe.ExternalFiles;
                ExternalFileComponent efc = null;
                // Only the upper bound is checked: a frameIndex of 10 on a 4-frame signal reads
                // frame 0, while a negative index is passed on unchanged.
                if (frameIndex >= (int)nvhSignal.FrameCount)
                    frameIndex = 0;
                int dimension = (int)nvhSignal.Dimension;
                int channelIndex = frameIndex * dimension;
                bool is3D = nvhATFXMLRe.Is3DRecording;
                double[][] result = null;
                float[] values = null;
                if (is3D)//判断是否是3D录音
                {
                    NVH3DSignal nvhSignal3D = nvhSignal as NVH3DSignal;
                    bool isFRFX = false;
                    if (nvhSignal.Type == SignalType.Frequency)//判断是否是FRF横坐标的特例
                    {
                        FrequencyDomainSignalProperties fp = nvhSignal.Properties as FrequencyDomainSignalProperties;
                        isFRFX = fp != null ? fp.octaveType > 0 : false;
                    }
                    AoSubmatrix xSm = nvhSignal3D.submatrix_x;
                    AoSubmatrix ySm = nvhSignal3D.submatrix_y;
                    AoSubmatrix zSm = nvhSignal3D.submatrix_z;

                    result = new double[3][];
                    int theIndex = 0;
                    long numberOfRows = xSm.NumberOfRows;
                    //FreqX轴为频谱修正类型，此时频率轴参数位于y轴Channle（因为显示图片的源数据与实际存储的数据的位置不同）
                    if (isFRFX || nvhSignal.Properties.isSweptSineFHIS)//判断是否是FRF横坐标的特例 isFRFX属性曾经丢失
                    {
                        AoLocalColumn independentColumnX;
                        AoLocalColumn independentColumnY;
                        independentColumnX = xSm.LocalColumns[0];
                        independentColumnY = ySm.LocalColumns[0];

                        long frameSize = (long)nvhSignal.FrameSize;
                        //step
                        double step = independentColumnX.GenerationParameters[1];
                        //start
                        double startValue = independentColumnX.GenerationParameters[0];
                        result[theIndex] = new double[frameSize];
                        result[theIndex + 1] = new double[frameSize];

                        AoExternalComponent ef = independentColumnY.ExternalComponent;
                        Debug.Assert(ef != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == ef.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        Debug.Assert(efc != null);
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(ef.StartOffset, frameSize,
                                   ef.ValueOffset + frameIndex * frameSize, ef.ValueType);
                        }
                        else
                        {
                            values = efc.ReadDatasEx(ef.GetDataOffset(frameIndex), frameSize,
                                ef.ValueType);

                        }

                        if (theIndex + 1 == 1)
                        {
                            CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                        }

                        Array.Copy(values, 0, result[theIndex + 1], 0, frameSize);
                        if (nvhATFXMLRe.Documentation.DocVersion < CommonConstant.ODSDocumentVersion1202)
                        {
                            int num = 0;
                            for (int i = 0; i < frameSize; i++)
                            {
                                if (Single.IsNaN(values[i]))
                                {
                                    num++;

                                }
                                else
                                {
                                    break;
                                }
                            }
                            for (int i = 0; i < frameSize; i++)
                            {
                                result[theIndex][i] = startValue;
                                startValue *= step;
                            }
                        }
                        else
                        {
                            ef = independentColumnX.ExternalComponent;
                            Debug.Assert(ef != null);
                            if (efs.FileComponents.Count > 1)
                            {
                                foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                {
                                    if (itemefc.Identifier == ef.FilenameURL)
                                    {
                                        efc = itemefc;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                efc = efs.FileComponents[0];
                            }
                            Debug.Assert(efc != null);
                            if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                            {
                                values = efc.ReadDatas(ef.StartOffset, frameSize,
                                   ef.ValueOffset + frameIndex * frameSize, ef.ValueType);
                            }
                            else
                            {
                                values = efc.ReadDatasEx(ef.GetDataOffset(frameIndex), frameSize,
                                    ef.ValueType);

                            }
                            if (theIndex == 1)
                            {
                                CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                            }
                            Array.Copy(values, 0, result[theIndex], 0, frameSize);
                        }

                        AoLocalColumn independentColumnZ = null;
                        // RPM uses Z column 1 when it exists. Otherwise time, or any 3D signal,
                        // uses column 0.
                        if (nvhSignal3D.ZAxisQuantity == ZAxisQuantity.Rpm && zSm.LocalColumns.Count > 1)
                        {
                            independentColumnZ = zSm.LocalColumns[1];
                            ef = independentColumnZ.ExternalComponent;
                        }
                        else if (nvhSignal3D.ZAxisQuantity == ZAxisQuantity.Time || nvhSignal3D.Properties.is3DSignal)
                        {
                            independentColumnZ = zSm.LocalColumns[0];
                            ef = independentColumnZ.ExternalComponent;
                        }

                        if (independentColumnZ == null)
                        {
                            independentColumnZ = zSm.LocalColumns[0];
                            ef = independentColumnZ.ExternalComponent;
                        }
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == ef.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(ef.StartOffset, 1,
                                       ef.ValueOffset + frameIndex, ef.ValueType);
                        }
                        else
                        {
                            values = efc.ReadDatasEx(ef.GetDataOffset(frameIndex), 1,
                                ef.ValueType);
                        }
                        result[theIndex + 2] = new double[1];
                        result[theIndex + 2][0] = values[0];
                    }
                    else if (nvhSignal.Properties.isSLMSignal)
                    {
                        // The 3D SLM branch ignores frameIndex and returns every frame: x repeats
                        // each frame's z-column value FrameSize times, and y holds all frames of
                        // the y column.
                        long frameCount1 = (long)nvhSignal.FrameCount;
                        long frameSize = (long)nvhSignal.FrameSize;
                        AoExternalComponent efc1 = zSm.LocalColumns[0].ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        // The z buffer holds one value per frame, so the per-frame copies fit when
                        // each block holds a single value.
                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            values = new float[frameCount1];
                            int index = 0;
                            for (int i = 0; i < frameCount1; i++)
                            {
                                float[] temp = efc.ReadDatasEx(efc1.GetDataOffset(i), efc1.ValuePerBlock, efc1.ValueType);
                                Array.Copy(temp, 0, values, index, efc1.ValuePerBlock);
                                index += (int)efc1.ValuePerBlock;
                            }
                        }
                        else
                        {
                            if (efc1.ValueType == TypeSpec.ieeefloat8)
                            {
                                long end1 = frameCount1;
                                if (end1 > efc1.Length)
                                {
                                    end1 = efc1.Length;
                                }
                                values = efc.ReadDatas(efc1.StartOffset, end1,
                                    efc1.ValueOffset, efc1.ValueType);
                            }
                            else
                            {
                                values = efc.ReadDatas(efc1.StartOffset, frameCount1,
                                    efc1.ValueOffset, efc1.ValueType);
                            }
                        }
                        // A short read is zero-padded to one value per frame.
                        if (values != null && values.Length < frameCount1)
                        {
                            Array.Resize(ref values, (int)frameCount1);
                        }
                        result[theIndex] = new double[frameSize * frameCount1];
                        if (values == null)
                        {
                            // Without z values x becomes a plain linear axis over all frames from
                            // the x column's start and step; a step below 1e-6 with a nonzero
                            // sampling rate becomes 1 / samplingRate, so 1000 samples per second
                            // give 0.001.
                            double start;
                            double xStep;
                            start = xSm.LocalColumns[0].GenerationParameters[0];
                            xStep = xSm.LocalColumns[0].GenerationParameters[1];
                            // 00016497:【V10R20VC13 BUG】从NAS导入导出文件都未保存频谱类型原始波形文件，查看信息返回ERROR
                            if (Math.Abs(xStep) < 1e-6 && Math.Abs(nvhSignal.Properties.samplingRate) > 1e-6)
                            {
                                xStep = 1 / nvhSignal.Properties.samplingRate;
                            }
                            Debug.Assert(xStep > 0.0);
                            for (int i = 0; i < frameSize * frameCount1; i++)
                            {
                                result[theIndex][i] = start + i * xStep;
                            }
                        }
                        else
                        {
                            int index2 = 0;
                            // Each z value is spread across its frame: index2 advances at every
                            // multiple of FrameSize. With FrameSize 3 and values 10 and 20, x
                            // becomes 10, 10, 10, 20, 20, 20.
                            for (int i = 0; i < frameSize * frameCount1 && index2 < frameCount1; i++)
                            {
                                if (i > 0 && i % frameSize == 0)
                                    index2++;

                                result[theIndex][i] = values[index2];
                            }
                        }

                        theIndex++;
                        efc1 = ySm.LocalColumns[0].ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            values = new float[frameCount1];
                            int index = 0;
                            for (int i = 0; i < frameCount1; i++)
                            {
                                float[] temp = efc.ReadDatasEx(efc1.GetDataOffset(i), efc1.ValuePerBlock, efc1.ValueType);
                                Array.Copy(temp, 0, values, index, efc1.ValuePerBlock);
                                index += (int)efc1.ValuePerBlock;
                            }
                        }
                        else
                        {

                            // Older documents read all frames of y as one run of FrameSize *
                            // FrameCount values.
                            values = efc.ReadDatas(efc1.StartOffset, frameSize * frameCount1,
                                efc1.ValueOffset, efc1.ValueType);

                        }

                        if (theIndex == 1)
                        {
                            double xRef = xSm != null && xSm.LocalColumns[0].GenerationParameters != null && xSm.LocalColumns[0].GenerationParameters.Length > 7
                           ? xSm.LocalColumns[0].GenerationParameters[7] : 0.0;
                            CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, -1 * xRef, nvhSignal.Properties.isSLMSignal);
                        }

                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && ySm.LocalColumns[0].GenerationParameters != null && ySm.LocalColumns[0].GenerationParameters.Length > 0)
                        {
                            long resolution = (long)ySm.LocalColumns[0].GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && values != null)
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    values[i] = resolution * values[i];
                                }
                            }
                        }

                        {
                            result[theIndex] = new double[values.Length];
                            Array.Copy(values, result[theIndex], values.Length);
                        }
                        values = null;

                        // 20130820 add ,独立轴的SLM类型改用全局内存
                        theIndex++;
                        result[theIndex] = new double[1];

                    }
                    else
                    {
                        AoExternalComponent efc1;

                        result[theIndex] = new double[numberOfRows];
                        efc1 = null;
                        if (xSm != null && xSm.LocalColumns.Count > 0 && xSm.LocalColumns[0].ExternalComponent != null)
                        {
                            efc1 = xSm.LocalColumns[0].ExternalComponent;
                            if (efs.FileComponents.Count > 1)
                            {
                                foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                {
                                    if (itemefc.Identifier == efc1.FilenameURL)
                                    {
                                        efc = itemefc;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                efc = efs.FileComponents[0];
                            }
                            if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                            {
                                values = efc.ReadDatas(efc1.StartOffset, numberOfRows,
                                    (int)efc1.ValueOffset + frameIndex * numberOfRows, efc1.ValueType);
                            }
                            else
                            {
                                values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), numberOfRows,
                                    efc1.ValueType);
                            }
                        }
                        if (values != null && values.Length == numberOfRows)
                        {
                            Array.Copy(values, 0, result[theIndex], 0, numberOfRows);
                        }
                        else
                        {
                            double start;
                            double xStep;
                            if (nvhSignal.Type == SignalType.Frequency)
                            {
                                start = xSm.LocalColumns[0].GenerationParameters[0];
                                xStep = xSm.LocalColumns[0].GenerationParameters[1];

                                // 00016497:【V10R20VC13 BUG】从NAS导入导出文件都未保存频谱类型原始波形文件，查看信息返回ERROR
                                if (Math.Abs(xStep) < 1e-6 && Math.Abs(nvhSignal.Properties.samplingRate) > 1e-6)
                                {
                                    xStep = 1 / nvhSignal.Properties.samplingRate;
                                }

                                Debug.Assert(xStep > 0.0);
                                // Here only the three swept-sine flags select the linear-or-log
                                // rule; isVCSSineSignal signals fall through to the later cases.
                                if (nvhSignal.Properties.isSweptSineAPS || nvhSignal.Properties.isSweptSineCPS
                                    || nvhSignal.Properties.isSweptSineFRF)
                                {
                                    //20150227 修正为应该为linear时，显示log；应该为log时，显示为linear的错误
                                    double stepFlags = xSm.LocalColumns[0].GenerationParameters[2];
                                    if (Math.Abs(stepFlags) <= Double.Epsilon)// it is linear format
                                    {
                                        nvhSignal.Properties.xAxisLogFormat = false;
                                        for (long i = 0; i < numberOfRows; i++)
                                        {
                                            result[theIndex][i] = start + i * xStep;
                                        }
                                    }
                                    else// it is log format
                                    {
                                        nvhSignal.Properties.xAxisLogFormat = true;
                                        for (long i = 0; i < numberOfRows; i++)
                                        {
                                            result[theIndex][i] = start * Math.Pow(xStep, i);
                                        }
                                    }

                                }
                                else if (nvhSignal.Properties.isMultiResolutionSignal)
                                {
                                    double xStepLow = xStep;
                                    double xStepHigh = xStepLow / xSm.LocalColumns[0].GenerationParameters[4];
                                    for (long i = 0; i < numberOfRows / 2; i++)
                                    {
                                        result[theIndex][i] = start + i * xStepLow;
                                    }
                                    for (long i = numberOfRows / 2, k = 0; i < numberOfRows; i++, k++)
                                    {
                                        result[theIndex][i] = start + k * xStepHigh;
                                    }
                                }
                                else if (nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_FREQUENCY_OCTAVE_BAND_COMPARSION)
                                {
                                    // Octave-band comparison signals get a multiplicative axis
                                    // here: start 10 and step 2 give 10, 20, 40.
                                    result[theIndex][0] = start;
                                    for (int i = 1; i < numberOfRows; i++)
                                    {
                                        result[theIndex][i] = result[theIndex][i - 1] * xStep;
                                    }
                                }
                                else
                                {
                                    // linear
                                    if (nvhSignal.Properties.isHistogram
                                        || nvhSignal.Properties.isInputHistogramSignal
                                        || nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_SINESWEEPMEASSEG
                                        || nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_SCREEN_CROSSING_RATE)
                                    {
                                        // Histograms, input histograms, sine-sweep measurement
                                        // segments and screen-crossing-rate signals start at the
                                        // parameter start; every other frequency signal here
                                        // starts at 0 and ignores start, so start 5 with step 2
                                        // gives 0, 2, 4.
                                        for (long i = 0; i < numberOfRows; i++)
                                        {
                                            result[theIndex][i] = start + i * xStep;
                                        }
                                    }
                                    else
                                    {
                                        for (long i = 0; i < numberOfRows; i++)
                                        {
                                            result[theIndex][i] = i * xStep;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-frequency x is built as in the generic reader: FrameSize
                                // points from xStart and xStep, or from the x column's first
                                // generation parameter for level-versus-angle and
                                // measurement-segment types.
                                long frameSize = (long)nvhSignal.FrameSize;
                                xStep = nvhSignal.Properties.xStep;
                                start = nvhSignal.Properties.xStart;
                                if ((nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_LEVEL_VS_ANGLE
                                    || nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_MEASSEG)
                                    && xSm != null && xSm.LocalColumns[0].GenerationParameters != null)
                                {
                                    start = xSm.LocalColumns[0].GenerationParameters[0];

                                }
                                result[theIndex] = new double[frameSize];
                                for (long i = 0; i < frameSize; i++)
                                {
                                    result[theIndex][i] = start + i * xStep;
                                }
                            }
                        }

                        AoLocalColumn independentColumn = ySm.LocalColumns[0];
                        efc1 = independentColumn.ExternalComponent;
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }

                        Debug.Assert(efc1 != null);
                        long channelValueLength = nvhSignal.IsComplexData ? numberOfRows * 2 : numberOfRows;
                        theIndex++;
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(efc1.StartOffset, channelValueLength,
                                               channelValueLength * frameIndex + efc1.ValueOffset,
                                               efc1.ValueType);
                        }
                        else
                        {
                            values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), channelValueLength,
                                               efc1.ValueType);
                        }

                        if (theIndex == 1)
                        {
                            if (nvhSignal.Properties.isSLMTimeTrace)
                            {
                                double xRef = xSm != null && xSm.LocalColumns[0].GenerationParameters != null && xSm.LocalColumns[0].GenerationParameters.Length > 7
                                    ? xSm.LocalColumns[0].GenerationParameters[7] : 0.0;
                                CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, -1 * xRef);
                            }
                            else
                            {
                                CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0);
                            }
                        }

                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram)
                    && independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)independentColumn.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && values != null)
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    values[i] = resolution * values[i];
                                }
                            }
                        }

                        if (values == null)
                        {
                            return null;
                        }
                        result[theIndex] = new double[values.Length];
                        Array.Copy(values, result[theIndex], values.Length);
                        values = null;
                        AoLocalColumn independentColumn1 = null;
                        if (nvhSignal3D.ZAxisQuantity == ZAxisQuantity.Rpm && zSm.LocalColumns.Count > 1)
                        {
                            independentColumn1 = zSm.LocalColumns[1];
                            efc1 = independentColumn1.ExternalComponent;
                        }
                        else if ((nvhSignal3D.ZAxisQuantity == ZAxisQuantity.Time) || nvhSignal3D.Properties.is3DSignal)
                        {
                            independentColumn1 = zSm.LocalColumns[0];
                            efc1 = independentColumn1.ExternalComponent;
                        }

                        if (independentColumn1 == null)
                        {
                            independentColumn1 = zSm.LocalColumns[0];
                            efc1 = independentColumn1.ExternalComponent;
                        }

                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        theIndex++;
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(efc1.StartOffset, 1,
                                               efc1.ValueOffset + frameIndex, efc1.ValueType);
                        }
                        else
                        {
                            values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), 1,
                                               efc1.ValueType);
                        }

                        if (values == null)
                        {
                            return null;
                        }
                        result[theIndex] = new double[1];
                        result[theIndex][0] = values[0];
                        // As in the generic reader, a z value within 1e-6 of zero reports the
                        // frame index instead.
                        if (Math.Abs(result[theIndex][0]) < 1.0E-6)
                        {
                            result[theIndex][0] = frameIndex;
                        }

                        if (!CommonSignal.IsSavedBlockSigStartFromZero && nvhSignal.Properties.nvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_TRACEBIN
                            && !(nvhSignal.Properties is FrequencyDomainSignalProperties) && !nvhSignal.Name.Contains("TACH") && !nvhSignal.Name.Contains("DemodBlock"))
                        {
                            double start2 = values[0];
                            for (int j = 0; j < result[0].Length; j++)
                            {
                                result[0][j] += start2;
                            }
                        }

                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram)
                        && independentColumn1.GenerationParameters != null && independentColumn1.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)independentColumn1.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && result[1] != null)
                            {
                                for (int i = 0; i < result[1].Length; i++)
                                {
                                    result[1][i] = resolution * result[1][i];
                                }
                            }
                        }
                    }
                }
                else //判断是否是2DNVH录音
                {
                    if (srcSignal is ILiveSignal && nvhSignal.relatedSubmatrix == null && SoftwareModeExtension.IsPA(RecordingManager.Manager.SoftwareMode)) //实时录音的行为改变
                    {
                        return srcSignal.GetFrame((int)srcSignal.FrameCount - 1);
                    }
                    AoSubmatrix sm = nvhSignal.relatedSubmatrix;
                    result = new double[sm.Dimensions][];
                    AoExternalComponent efc1;
                    int theIndex = 0;
                    bool isFRFX = false;
                    if (nvhSignal.Type == SignalType.Frequency)//判断是否是FRF横坐标的特例
                    {
                        FrequencyDomainSignalProperties fp = nvhSignal.Properties as FrequencyDomainSignalProperties;
                        // Here octave-filter signals are also kept out of FRF-style handling,
                        // together with SIGNAL_TYPE_NONE and the OAAPTRACETACHO type.
                        isFRFX = fp != null ? (fp.octaveType > 0 && nvhSignal.Properties.NvhType != _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_OAAPTRACETACHO
                             && nvhSignal.Properties.NvhType != _NVHType.SIGNAL_TYPE_NONE
                             && nvhSignal.Properties.NvhType != _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_OCTAVEFILTER)
                          : false;
                    }

                    AoLocalColumn independentColumn = sm.GetIndependentColumn();
                    AoLocalColumn zColumn = nvhSignal.relatedColumn;
                    if (independentColumn == null)
                    {
                        return null;
                    }
                  

                    if (nvhSignal.Properties.isSLMSignal)
                    {
                        // numberOfRows here means rows per frame, while the x slot spans all rows
                        // of the submatrix.
                        long numberOfRows = sm.NumberOfRows / sm.FrameCount;
                        result[theIndex] = new double[sm.NumberOfRows];
                        theIndex++;
                        efc1 = zColumn.ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        Debug.Assert(efc != null);
                        // Newer documents again return all frames of an SLM signal, each frame's
                        // rows of x holding the gp1 value of its local column header; older ones
                        // read only frameIndex by byte offset and leave x zero.
                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            for (int i = 0; i < sm.FrameCount; i++)
                            {
                                AoLocalColumnDSP theResult = efc.GetLocalColumn(efc1.StartOffset + i * efc1.BlockSize);
                                double start = theResult.gp1;
                                double[] valuesa = new double[numberOfRows];
                                for (long j = 0; j < numberOfRows; j++)
                                {
                                    valuesa[j] = start;
                                }
                                Array.Copy(valuesa, 0, result[0], i * numberOfRows, valuesa.Length);
                            }
                            values = new float[sm.NumberOfRows];
                            for (int i = 0; i < sm.FrameCount; i++)
                            {

                                float[] valuesb = efc.ReadDatasEx(efc1.GetDataOffset(i), efc1.ValuePerBlock,
                                    efc1.ValueType);
                                Array.Copy(valuesb, 0, values, i * numberOfRows, valuesb.Length);
                            }
                        }
                        else
                        {
                            if (efc1.ValueType == TypeSpec.ieeefloat8)
                            {
                                values = efc.ReadDatas(efc1.StartOffset + frameIndex * numberOfRows * 8, numberOfRows,
                              efc1.ValueOffset, efc1.ValueType);

                            }
                            else
                            {
                                values = efc.ReadDatas(efc1.StartOffset + frameIndex * numberOfRows * 4, numberOfRows,
                                    efc1.ValueOffset, efc1.ValueType);
                            }

                        }

                        if (theIndex == 1)
                        {
                            double xRef = independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 7
                               ? independentColumn.GenerationParameters[7] : 0.0;
                            CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, -1 * xRef,
                                nvhSignal.Properties.isSLMSignal);
                        }

                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && zColumn.GenerationParameters != null && zColumn.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)zColumn.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && values != null)
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    values[i] = resolution * values[i];
                                }
                            }
                        }
                        result[theIndex] = new double[values.Length];
                        Array.Copy(values, result[theIndex], values.Length);
                        values = null;
                    }
                    else if (nvhSignal.Properties.isReadings)
                    {
                        // Readings mirror the generic reader: x of per-frame length left at zero,
                        // y for the requested frame only.
                        long numberOfRows = sm.NumberOfRows / sm.FrameCount;
                        result[theIndex] = new double[numberOfRows];
                        theIndex++;
                        efc1 = zColumn.ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        Debug.Assert(efc != null);
                        float[] channelValue;

                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            channelValue = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), efc1.ValuePerBlock
                       , efc1.ValueType);

                        }
                        else
                        {
                            if (efc1.ValueType == TypeSpec.ieeefloat8)
                            {
                                channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * numberOfRows * 8, numberOfRows,
                                    efc1.ValueOffset, efc1.ValueType);

                            }
                            else
                            {
                                channelValue = efc.ReadDatas(efc1.StartOffset + frameIndex * numberOfRows * 4, numberOfRows,
                                    efc1.ValueOffset, efc1.ValueType);
                            }

                        }

                        if (theIndex == 1)
                        {
                            CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, 0);
                        }

                        result[theIndex] = new double[channelValue.Length];
                        Array.Copy(channelValue, result[theIndex], channelValue.Length);
                        channelValue = null;
                    }
                    else if (nvhSignal.Type == SignalType.Frequency)
                    {
                        // framecount again means rows per frame. In the FRF case the axis
                        // parameters come from sm.LocalColumns[0]; otherwise from the independent
                        // column.
                        long numberOfRows = sm.NumberOfRows;
                        long framecount = numberOfRows / sm.FrameCount;
                        double start = 0;
                        double step;
                        AoLocalColumn independentCol = sm.LocalColumns[0];

                        if (isFRFX)//频率轴需要经过计算才能得到
                        {
                            result[theIndex] = new double[framecount];
                            long frameSize = (long)nvhSignal.FrameSize;
                            if (nvhATFXMLRe.Documentation.DocVersion < CommonConstant.ODSDocumentVersion1202)
                            {
                                //step
                                step = independentCol.GenerationParameters[1];
                                //start
                                double startValue = independentCol.GenerationParameters[0];
                                result[theIndex] = new double[frameSize];
                                result[theIndex + 1] = new double[frameSize];

                                efc1 = zColumn.ExternalComponent;
                                Debug.Assert(efc1 != null);
                                if (efs.FileComponents.Count > 1)
                                {
                                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                    {
                                        if (itemefc.Identifier == efc1.FilenameURL)
                                        {
                                            efc = itemefc;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    efc = efs.FileComponents[0];
                                }
                                Debug.Assert(efc != null);
                                if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                                {
                                    values = efc.ReadDatas(efc1.StartOffset, frameSize,
                                    efc1.ValueOffset + frameIndex * frameSize, efc1.ValueType);
                                }
                                else
                                {
                                    values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), frameSize,
                                    efc1.ValueType);
                                }

                                if (theIndex + 1 == 1)
                                {
                                    CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                                }
                                Array.Copy(values, 0, result[theIndex + 1], 0, frameSize);
                                int num = 0;
                                for (int i = 0; i < frameSize; i++)
                                {
                                    if (Single.IsNaN(values[i]))
                                    {
                                        num++;
                                        continue;
                                    }
                                    break;
                                }
                                for (int i = 0; i < frameSize; i++)
                                {
                                    result[theIndex][i] = startValue;
                                    startValue *= step;
                                }
                            }
                            else
                            {
                                result[theIndex] = new double[frameSize];
                                result[theIndex + 1] = new double[frameSize];

                                efc1 = zColumn.ExternalComponent;
                                Debug.Assert(efc1 != null);
                                if (efs.FileComponents.Count > 1)
                                {
                                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                    {
                                        if (itemefc.Identifier == efc1.FilenameURL)
                                        {
                                            efc = itemefc;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    efc = efs.FileComponents[0];
                                }
                                if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                                {
                                    values = efc.ReadDatas(efc1.StartOffset, frameSize,
                                    efc1.ValueOffset + frameIndex * frameSize, efc1.ValueType);
                                }
                                else
                                {
                                    values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), frameSize,
                                     efc1.ValueType);
                                }

                                if (theIndex + 1 == 1)
                                {
                                    CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                                }
                                Array.Copy(values, 0, result[theIndex + 1], 0, frameSize);

                                efc1 = independentCol.ExternalComponent;
                                Debug.Assert(efc1 != null);
                                if (efs.FileComponents.Count > 1)
                                {
                                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                    {
                                        if (itemefc.Identifier == efc1.FilenameURL)
                                        {
                                            efc = itemefc;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    efc = efs.FileComponents[0];
                                }
                                if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                                {
                                    values = efc.ReadDatas(efc1.StartOffset, frameSize,
                                    efc1.ValueOffset + frameIndex * frameSize, efc1.ValueType);
                                }
                                else
                                {
                                    values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex), frameSize,
                                    efc1.ValueType);
                                }
                                if (theIndex == 1)
                                {
                                    CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                                }
                                Array.Copy(values, 0, result[theIndex], 0, frameSize);
                            }
                        }
                        else
                        {
                            step = independentColumn.GenerationParameters[1];
                            Debug.Assert(step > 0.0);
                            // Octave-band and pole-test comparison signals get a multiplicative
                            // axis here, where the generic reader builds a linear one: start 10
                            // and step 2 give 10, 20, 40.
                            if (nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_FREQUENCY_OCTAVE_BAND_COMPARSION ||
                                nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_POLETECT_COMPARISION)
                            {
                                result[theIndex] = new double[framecount];
                                start = independentColumn.GenerationParameters[0];
                                //20150330 自动化xy扫描
                                result[theIndex][0] = start;
                                for (int i = 1; i < framecount; i++)
                                {
                                    result[theIndex][i] = result[theIndex][i - 1] * step;
                                }

                            }
                            else
                            {
                                result[theIndex] = new double[framecount];
                                //20130404 parse Multi-frame 
                                double startValue = 0;
                                double stepFlags = independentColumn.GenerationParameters.Length > 2 ? independentColumn.GenerationParameters[2] : double.Epsilon;
                                if (Math.Abs(stepFlags) <= double.Epsilon)// it is linear format
                                {
                                    // && binds tighter than ||, so input histograms and all types
                                    // other than replay-in time history and screen crossing rate
                                    // start at the first generation parameter; replay-in time
                                    // history and screen-crossing-rate signals that are not input
                                    // histograms start at 0, so step 0.5 gives 0, 0.5, 1.
                                    if (nvhSignal.Properties.isInputHistogramSignal
                                        || nvhSignal.Properties.NvhType != _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_REPLAYIN_TIME_HISTORY
                                        && nvhSignal.Properties.NvhType != _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_SCREEN_CROSSING_RATE)
                                    {
                                        nvhSignal.Properties.xAxisLogFormat = false;
                                        startValue = independentColumn.GenerationParameters[0];
                                        for (int i = 0; i < framecount; i++)
                                        {
                                            result[theIndex][i] = startValue + i * step;
                                        }
                                    }
                                    else
                                    {
                                        nvhSignal.Properties.xAxisLogFormat = false;
                                        for (int i = 0; i < framecount; i++)
                                        {
                                            result[theIndex][i] = i * step;
                                        }
                                    }
                                }
                                else// it is log format
                                {
                                    nvhSignal.Properties.xAxisLogFormat = true;
                                    startValue = independentColumn.GenerationParameters[0];
                                    for (int i = 0; i < framecount; i++)
                                    {
                                        result[theIndex][i] = startValue * Math.Pow(step, i);
                                    }
                                }
                            }
                        }

                        theIndex++;
                        efc1 = zColumn.ExternalComponent;
                        Debug.Assert(efc1 != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == efc1.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }
                        long channelValueLength = nvhSignal.IsComplexData ? framecount * 2 : framecount;
                        //如果有多帧保存的情况请参考上面谱类型对X轴的处理
                        //sPapp与对比录音，索引列再另外的二进制文件中，处理函数读取异常
                        if (nvhATFXMLRe.Documentation.DocVersion.Major < 2)
                        {
                            values = efc.ReadDatas(efc1.StartOffset, channelValueLength,
                                                        channelValueLength * frameIndex + efc1.ValueOffset,
                                                        efc1.ValueType);

                        }
                        else
                        {
                            values = efc.ReadDatasEx(efc1.GetDataOffset(frameIndex),
                                                  channelValueLength,
                                                  efc1.ValueType);
                        }

                        if (theIndex == 1)
                        {
                            CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                        }

                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && zColumn.GenerationParameters != null && zColumn.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)zColumn.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && values != null)
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    values[i] = resolution * values[i];
                                }
                            }
                        }

                        if (nvhSignal.IsExportingUFF)
                        {
                            if ((nvhSignal.Properties.isSweptSineAPS || nvhSignal.Properties.isSweptSineCPS
                                || nvhSignal.Properties.isSweptSineFRF) || nvhSignal.Properties.isVCSSineSignal)
                            {
                                // The same tail repair as in the generic reader: trailing
                                // near-zero, infinite or NaN values take the last valid value
                                // before them.
                                if (values.Length > 1)
                                {
                                    //先取尾点为判断End位置
                                    float lastValue = values[values.Length - 1];
                                    if ((Math.Abs(lastValue) < 1.0E-10) || Double.IsInfinity(lastValue)
                                        || Double.IsNaN(lastValue))
                                    {
                                        //获取关键点
                                        //从后面第一个不为空的位置开始
                                        int theIndex0 = 2; // from   the second
                                        while (true)
                                        {
                                            int theEndIndex = values.Length - theIndex0;
                                            if (theEndIndex >= 0)
                                            {
                                                lastValue = values[theEndIndex];
                                                if ((Math.Abs(lastValue) < 1.0E-10) || Double.IsInfinity(lastValue)
                                               || Double.IsNaN(lastValue))
                                                {
                                                    theIndex0++;
                                                    continue;
                                                }
                                            }
                                            break;
                                        }
                                        int lastTheIndex0 = values.Length - theIndex0;
                                        //防止出现负数
                                        if (lastTheIndex0 >= 0)
                                        {
                                            //后面几个位置都赋为 此非空值
                                            float theLastValue = values[lastTheIndex0];
                                            for (int i = 1; i < theIndex0; i++)
                                            {
                                                values[values.Length - i] = theLastValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        result[theIndex] = new double[values.Length];
                        Array.Copy(values, result[theIndex], values.Length);
                        values = null;
                    }
                    else
                    {
                        // Remaining 2D signals: x is read from the independent column and kept
                        // only when it returns exactly framecount values, with the same NaN fill
                        // for explicit x data.
                        long numberOfRows = sm.NumberOfRows;
                        long framecount = numberOfRows / sm.FrameCount;
                        double step;
                        double start;
                        long currentCols = framecount;

                        AoExternalComponent ef = null;
                        if (independentColumn != null && independentColumn.ExternalComponent != null)
                        {
                            ef = independentColumn.ExternalComponent;
                            if (efs.FileComponents.Count > 1)
                            {
                                foreach (ExternalFileComponent itemefc in efs.FileComponents)
                                {
                                    if (itemefc.Identifier == ef.FilenameURL)
                                    {
                                        efc = itemefc;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                efc = efs.FileComponents[0];
                            }
                            if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                            {
                                values = efc.ReadDatasEx(ef.GetDataOffset(frameIndex), ef.ValuePerBlock
                            , ef.ValueType);

                            }
                            else
                            {
                                if (ef.ValueType == TypeSpec.ieeefloat8)
                                {
                                    values = efc.ReadDatas(ef.StartOffset + frameIndex * framecount * 8, framecount,
                                        ef.ValueOffset, ef.ValueType);

                                }
                                else
                                {
                                    values = efc.ReadDatas(ef.StartOffset + frameIndex * framecount * 4, framecount,
                                       ef.ValueOffset, ef.ValueType);
                                }
                            }
                        }
                        if ((values != null) && (values.Length == currentCols))
                        {
                            result[theIndex] = new double[values.Length];
                            Array.Copy(values, 0, result[theIndex], 0, currentCols);
                            if (nvhSignal.Properties.isXDataExplicit)
                            {
                                //显式算法
                                if (Double.IsNaN(values[result[theIndex].Length - 1]))
                                {
                                    double lastvalue = 0;
                                    for (int i = 0; i < result[theIndex].Length; i++)
                                    {
                                        if (!Double.IsNaN(result[theIndex][i]))
                                            lastvalue = result[theIndex][i];
                                        else
                                            result[theIndex][i] = lastvalue;
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Generated x here uses only the independent column's start and step:
                            // no time-stamp step, sampling-rate fallback, unit conversion or
                            // per-frame offset, so every frame gets the same axis.
                            result[theIndex] = new double[currentCols];
                            step = independentColumn.GenerationParameters[1];
                            start = independentColumn.GenerationParameters[0];
                            Debug.Assert(step > 0.0);
                            if (nvhSignal.Properties.isSweptSineAPS || nvhSignal.Properties.isSweptSineCPS
                                || nvhSignal.Properties.isSweptSineFRF)
                            {
                                //20150227 修正为应该为linear时，显示log；应该为log时，显示为linear的错误
                                double stepFlags = independentColumn.GenerationParameters[2];
                                if (Math.Abs(stepFlags) <= Double.Epsilon)// it is linear format
                                {
                                    nvhSignal.Properties.xAxisLogFormat = false;
                                    for (long i = 0; i < currentCols; i++)
                                    {
                                        result[theIndex][i] = start + i * step;
                                    }
                                }
                                else// it is log format
                                {
                                    nvhSignal.Properties.xAxisLogFormat = true;
                                    for (long i = 0; i < currentCols; i++)
                                    {
                                        result[theIndex][i] = start * Math.Pow(step, i);
                                    }
                                }
                            }
                            else if (nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_SINESWEEPMEASSEG
                                || nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_SCREEN_CROSSING_RATE
                                || nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_REPLAYIN_TIME_HISTORY)
                            {
                                for (long i = 0; i < currentCols; i++)
                                {
                                    result[theIndex][i] = start + i * step;
                                }
                            }
                            else
                            {
                                // The third generation parameter, held in xStart, only picks
                                // linear or log; a two-entry parameter array counts as linear.
                                double xStart;
                                if (independentColumn.GenerationParameters.Length > 2)
                                {
                                    xStart = independentColumn.GenerationParameters[2];
                                }
                                else
                                {
                                    xStart = double.Epsilon;
                                }
                                if (Math.Abs(xStart) <= double.Epsilon)
                                {
                                    nvhSignal.Properties.xAxisLogFormat = false;
                                    for (long i = 0; i < currentCols; i++)
                                    {
                                        result[theIndex][i] = start + i * step;
                                    }
                                }
                                else
                                {
                                    nvhSignal.Properties.xAxisLogFormat = true;
                                    for (long i = 0; i < currentCols; i++)
                                    {
                                        result[theIndex][i] = start * Math.Pow(step, i);
                                    }
                                }
                            }

                        }
                        theIndex++;
                        ef = zColumn.ExternalComponent;
                        Debug.Assert(ef != null);
                        if (efs.FileComponents.Count > 1)
                        {
                            foreach (ExternalFileComponent itemefc in efs.FileComponents)
                            {
                                if (itemefc.Identifier == ef.FilenameURL)
                                {
                                    efc = itemefc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            efc = efs.FileComponents[0];
                        }

                        // y is read for the requested frame with the doubled length for complex
                        // data.
                        long channelValueLength = nvhSignal.IsComplexData ? framecount * 2 : framecount;
                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            values = efc.ReadDatasEx(ef.GetDataOffset(frameIndex), channelValueLength
                        , ef.ValueType);

                        }
                        else
                        {
                            // Older documents place frame frameIndex at ValueOffset + frameIndex *
                            // channelValueLength values within the block.
                            values = efc.ReadDatas(ef.StartOffset, channelValueLength,
                                   ef.ValueOffset + frameIndex * channelValueLength, ef.ValueType);
                        }

                        if (theIndex == 1)
                        {
                            CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0);
                        }

                        if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && zColumn.GenerationParameters != null && zColumn.GenerationParameters.Length > 0)
                        {
                            long resolution = (long)zColumn.GenerationParameters[0];
                            //HIS设置为log形式时，resolution可能会为0
                            if (resolution > 0 && values != null)
                            {
                                for (int i = 0; i < values.Length; i++)
                                {
                                    values[i] = resolution * values[i];
                                }
                            }
                        }
                        if (values != null)
                        {
                            result[theIndex] = new double[values.Length];
                            Array.Copy(values, result[theIndex], values.Length);
                        }
                        values = null;
                    }
                }
                #region   //20110318 主要是解决线性谱显示时，各个波峰太平整，不容易看出差别，现只要用于显示目的，就可以进行这个变换，（目前只有线性谱）
                // Display trimming here applies to isVCSSineSignal and isDSASignal frequency
                // signals whatever their octave type or multi-resolution flag, whenever
                // NeedCutoffFreqData accepts the signal's own octaveType; the kept length is again
                // 90% rounded up.
                if (nvhSignal.Type == SignalType.Frequency && nvhSignal.Properties.IsForDisplay 
                            && (nvhSignal.Properties.isVCSSineSignal || nvhSignal.Properties.isDSASignal))
                {
                    FrequencyDomainSignalProperties freqProp = nvhSignal.Properties as FrequencyDomainSignalProperties;
                    
                    //单个样本所，图和表格的显示范围不一致的
                    if (nvhSignal.NeedCutoffFreqData( (_APSOctaveType)freqProp.octaveType) )   //linear,log,倍频程，都开启下面的代码
                    {
                        float middle = 0.9f;//截取频率前面的90%
                        if (nvhSignal.IsComplexData)
                        {
                            long length_SourceData = Convert.ToInt64(Math.Ceiling(result[0].Length * middle));
                            if (length_SourceData > 0)
                            {
                                double[] tmp_result_0 = new double[length_SourceData];
                                Array.Copy(result[0], tmp_result_0, length_SourceData);
                                result[0] = tmp_result_0;
                                length_SourceData *= 2;//X及Y中的数据，Y坐标几乎是X的两倍的点数
                                double[] tmp_result_1 = new double[length_SourceData];
                                Array.Copy(result[1], tmp_result_1, length_SourceData);
                                result[1] = tmp_result_1;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < result.Length; i++)
                            {
                                long length_SourceData = Convert.ToInt64(Math.Ceiling(result[i].Length * middle));
                                if (length_SourceData <= 0)
                                {
                                    continue;
                                }
                                double[] tmp_result_0 = new double[length_SourceData];
                                Array.Copy(result[i], tmp_result_0, length_SourceData);
                                result[i] = null;
                                result[i] = tmp_result_0;
                            }
                        }
                    }
                }
                #endregion
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Joins frames startFrameIndex to endFrameIndex like the generic range reader and returns
        /// double[][]. The difference lies in the z part: tracebin time signals shift each frame's
        /// slice of x by that frame's z value, and a 3D signal with neither an RPM nor a time
        /// selection falls back to the first z column.
        /// </summary>
        public override double[][] GetFrame(ISignal signal, int startFrameIndex, int endFrameIndex)
        {
            try
            {
                ODSNVHATFXMLRecording nvhATFXMLRe = recording as ODSNVHATFXMLRecording;
                NVHSignal nvhSignal = signal as NVHSignal;
                ExternalFiles efs = nvhATFXMLRe.ExternalFiles;
                ExternalFileComponent efc = null;
                AoSubmatrix sm1 = nvhSignal.relatedSubmatrix;
                AoSubmatrix sm2 = nvhSignal.relatedSubmatrix;
                AoSubmatrix sm3 = nvhSignal.relatedSubmatrix;
                NVH3DSignal nvhSignal3D = signal as NVH3DSignal;
               
                // The live-signal case returns the latest frame, regardless of the range.
                if (signal is ILiveSignal && nvhSignal.relatedSubmatrix == null && SoftwareModeExtension.IsPA(RecordingManager.Manager.SoftwareMode)) //实时录音的行为改变
                {
                    return signal.GetFrame((int)signal.FrameCount - 1);
                }
                if (nvhSignal3D != null)
                {
                    sm1 = nvhSignal3D.submatrix_x;
                    sm2 = nvhSignal3D.submatrix_y;
                    sm3 = nvhSignal3D.submatrix_z;
                }

                AoLocalColumn independentColumn = sm1.GetIndependentColumn();
                AoLocalColumn zColumn = nvhSignal.relatedColumn;
                if (nvhSignal3D != null)
                {
                    // For 3D signals y comes from the y submatrix's first column rather than the
                    // related column.
                    zColumn = sm2.LocalColumns[0];
                }
                int dim = (int)nvhSignal.Dimension;
                int theIndex = 0;
                double[][] result = new double[dim][];
                float[] channelValue = null;
                // Recording paths ending in .txt, .csv or .dsp are refused with null here as well.
                string strFilePath = recording.RecordingProperty.RecordingPath;
                if (!string.IsNullOrEmpty(strFilePath))
                {
                    string extension = Path.GetExtension(strFilePath).ToLower();
                    if (extension == ".txt" || extension == ".csv"
                        || Path.GetExtension(strFilePath).ToLower() == ".dsp")
                    {
                        return null;
                    }
                }
                #region void2DX
                if (independentColumn == null)
                {
                    return null;
                }

                // The inclusive frame count times FrameSize gives the joined length; frames 0 to 1
                // with FrameSize 512 give 1024 values.
                int theframeCount = endFrameIndex - startFrameIndex + 1;

                long framecount = (long)nvhSignal.FrameSize;
                AoExternalComponent efc1 = null;
                if (sm1 != null && sm1.LocalColumns.Count > 0 && sm1.LocalColumns[0].ExternalComponent != null)
                {
                    efc1 = sm1.LocalColumns[0].ExternalComponent;
                    if (efs.FileComponents.Count > 1)
                    {
                        foreach (ExternalFileComponent itemefc in efs.FileComponents)
                        {
                            if (itemefc.Identifier == efc1.FilenameURL)
                            {
                                efc = itemefc;
                                break;
                            }
                        }
                    }
                    else
                    {
                        efc = efs.FileComponents[0];
                    }
                    long end = framecount * theframeCount;
                    if (end > efc1.Length)
                    {
                        end = efc1.Length;
                    }
                    if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                    {
                        channelValue = new float[framecount * theframeCount];
                        int index = 0;
                        for (int i = startFrameIndex; i <= endFrameIndex; i++)
                        {
                            float[] temp = efc.ReadDatasEx(efc1.GetDataOffset(i), efc1.ValuePerBlock, efc1.ValueType);
                            Array.Copy(temp, 0, channelValue, index, efc1.ValuePerBlock);
                            index += (int)efc1.ValuePerBlock;
                        }
                    }
                    else
                    {
                        if (efc1.ValueType == TypeSpec.ieeefloat8)
                        {
                            //开始位置的数据值查过实际存储数组大小时
                            if (end > efc1.Length)
                            {
                                end = efc1.Length;
                            }
                            channelValue = efc.ReadDatas(efc1.StartOffset + startFrameIndex * framecount * 8, end,
                                efc1.ValueOffset, efc1.ValueType);

                        }
                        else
                        {
                            channelValue = efc.ReadDatas(efc1.StartOffset + startFrameIndex * framecount * 4, framecount * theframeCount,
                               efc1.ValueOffset, efc1.ValueType);

                        }

                    }
                }

                if (channelValue != null && channelValue.Length < framecount * theframeCount)
                {
                    Array.Resize(ref channelValue, (int)(framecount * theframeCount));
                }
                // After the zero padding above, any non-null read is used as stored x; generation
                // happens only when nothing usable was read.
                if ((channelValue != null) && (channelValue.Length == framecount * theframeCount))
                {
                    result[theIndex] = new double[framecount * theframeCount];
                    Array.Copy(channelValue, 0, result[theIndex], 0, framecount * theframeCount);
                }
                else
                {
                    // The generated step falls back to 1 / samplingRate when the stored step is
                    // within 1e-6 of zero, and isUseTimeStamp replaces it with the properties'
                    // xStep.
                    double step;
                    step = independentColumn.GenerationParameters[1];
                    if (Math.Abs(step) <= 1.0E-6)//非等步长
                    {
                        step = 1.0 / nvhSignal.Properties.samplingRate;
                    }
                    if (nvhSignal.Properties.isUseTimeStamp)
                    {
                        step = nvhSignal.Properties.xStep;
                    }
                    string theUnit = nvhSignal.GetUnit(0);
                    double theStart = nvhSignal.Properties.xStart;
                    if (nvhSignal.Type == SignalType.Time && CommonSignal.IsMilliSecondUnit(theUnit))
                    {
                        theStart /= 1000;
                    }
                    else if (nvhSignal.Type == SignalType.Time && CommonSignal.IsHourUnit(theUnit))
                    {
                        theStart /= 60 * 60 * 1000;
                    }
                    else if (nvhSignal.Type == SignalType.Time && CommonSignal.IsMinuteUnit(theUnit))
                    {
                        theStart /= 60 * 1000;
                    }

                    // The axis starts at the first requested frame's position: start 0, step
                    // 0.001, FrameSize 1000 and startFrameIndex 2 begin at 2.0.
                    double startY = theStart + startFrameIndex * step * framecount;
                    if (nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_LEVEL_VS_ANGLE ||
                        nvhSignal.Properties.NvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_MEASSEG)
                        startY = independentColumn.GenerationParameters[0] + startFrameIndex * step * framecount;
                    result[theIndex] = new double[framecount * theframeCount];
                    for (long i = 0; i < result[theIndex].Length; i++)
                    {
                        result[theIndex][i] = startY + i * step;
                    }
                }

                #endregion

                #region void2DY
                theIndex++;
                efc1 = zColumn.ExternalComponent;
                Debug.Assert(efc1 != null);
                if (efs.FileComponents.Count > 1)
                {
                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                    {
                        if (itemefc.Identifier == efc1.FilenameURL)
                        {
                            efc = itemefc;
                            break;
                        }
                    }
                }
                else
                {
                    // Only this lookup guards against an empty or null file list; efc then keeps
                    // its earlier value.
                    if (efs.FileComponents != null && efs.FileComponents.Count > 0)
                    {
                        efc = efs.FileComponents[0];
                    }
                }
                Debug.Assert(efc != null);


                // Newer documents first try GetMinMaxExtractData when FrameSize is below 3, and
                // otherwise read and pack one block per frame.
                if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                {
                    double[][] buffer = null;
                    CommonSignal signal1 = nvhSignal as CommonSignal;
                    channelValue = null;
                    if (framecount < 3 && result[0] != null && signal1 != null)
                    {
                        buffer = signal1.GetMinMaxExtractData(result[0][0], result[0][result[0].Length - 1]);
                        if (buffer != null)
                        {
                            result[0] = buffer[0];
                            CommonRecordingReader.ScaleFrameData(buffer[1], nvhSignal.Properties.scaleFactor, 0, false);
                            result[1] = buffer[1];
                        }
                    }
                    if (buffer == null)
                    {
                        // Each frame contributes ValuePerBlock values at the running index, so
                        // frames larger than FrameSize overflow the buffer and null is returned.
                        channelValue = new float[framecount * theframeCount];
                        int index = 0;
                        for (int i = startFrameIndex; i <= endFrameIndex; i++)
                        {
                            float[] temp = efc.ReadDatasEx(efc1.GetDataOffset(i), efc1.ValuePerBlock, efc1.ValueType);
                            Array.Copy(temp, 0, channelValue, index, efc1.ValuePerBlock);
                            index += (int)efc1.ValuePerBlock;
                        }
                    }
                }
                else
                {
                    if (efc1.ValueType == TypeSpec.ieeefloat8)
                    {
                        long end = framecount * theframeCount;
                        if (end > efc1.Length)
                        {
                            end = efc1.Length;
                        }
                        channelValue = efc.ReadDatas(efc1.StartOffset + startFrameIndex * framecount * 8, end,
                            efc1.ValueOffset, efc1.ValueType);

                    }
                    else
                    {
                        channelValue = efc.ReadDatas(efc1.StartOffset + startFrameIndex * framecount * 4, framecount * theframeCount,
                           efc1.ValueOffset, efc1.ValueType);

                    }

                }

                if (channelValue != null && channelValue.Length < framecount * theframeCount)
                {
                    Array.Resize(ref channelValue, (int)(framecount * theframeCount));
                }
                // theIndex is 1 here, so y is always scaled; SLM signals and SLM time traces get
                // the negated eighth generation parameter of the independent column as offset.
                if (theIndex == 1)
                {
                    if (nvhSignal.Properties.isSLMSignal || nvhSignal.Properties.isSLMTimeTrace)
                    {
                        double xRef = independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 7
                       ? independentColumn.GenerationParameters[7] : 0.0;
                        CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, -1 * xRef,
                            nvhSignal.Properties.isSLMSignal);
                    }
                    else
                    {
                        CommonRecordingReader.ScaleFrameData(channelValue, nvhSignal.Properties.scaleFactor, 0.0, false);
                    }
                }

                if ((nvhSignal.Properties.isHistogram || nvhSignal.Properties.isSLMHistogram) && zColumn.GenerationParameters != null && zColumn.GenerationParameters.Length > 0)
                {
                    long resolution = (long)zColumn.GenerationParameters[0];
                    //HIS设置为log形式时，resolution可能会为0
                    if (resolution > 0 && channelValue != null)
                    {
                        for (int i = 0; i < channelValue.Length; i++)
                        {
                            channelValue[i] = resolution * channelValue[i];
                        }
                    }
                }
                if (channelValue != null)
                {
                    result[theIndex] = new double[channelValue.Length];
                    Array.Copy(channelValue, result[theIndex], channelValue.Length);
                    channelValue = null;
                }
                #endregion
                #region void2DZ
                // The z array gets one value per requested frame from the chosen z column.
                if (nvhSignal3D != null)
                {
                    channelValue = null;
                    AoLocalColumn independentColumn1 = null;
                    if ((nvhSignal3D.ZAxisQuantity == ZAxisQuantity.Rpm) && (sm3.LocalColumns.Count > 1))
                    {
                        independentColumn1 = sm3.LocalColumns[1];
                        efc1 = independentColumn1.ExternalComponent;
                    }
                    else if ((nvhSignal3D.ZAxisQuantity == ZAxisQuantity.Time) || nvhSignal3D.Properties.is3DSignal)
                    {
                        independentColumn1 = sm3.LocalColumns[0];
                        efc1 = independentColumn1.ExternalComponent;
                    }
                    // When neither RPM with two columns nor time nor is3DSignal applies, the first
                    // z column is used.
                    if (independentColumn1 == null)
                    {
                        independentColumn1 = sm3.LocalColumns[0];
                        efc1 = independentColumn1.ExternalComponent;
                    }

                    if (efs.FileComponents.Count > 1)
                    {
                        foreach (ExternalFileComponent itemefc in efs.FileComponents)
                        {
                            if (itemefc.Identifier == efc1.FilenameURL)
                            {
                                efc = itemefc;
                                break;
                            }
                        }
                    }
                    else
                    {
                        efc = efs.FileComponents[0];
                    }
                    theIndex++;
                    List<double> tempRpmList = new List<double>();

                    for (int i = startFrameIndex; i <= endFrameIndex; i++)
                    {
                        if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                        {
                            channelValue = efc.ReadDatasEx(efc1.GetDataOffset(i), 1,
                                                   efc1.ValueType);
                        }
                        else
                        {
                            channelValue = efc.ReadDatas(efc1.StartOffset, 1,
                                                   efc1.ValueOffset + i, efc1.ValueType);

                        }
                        if (channelValue == null)
                        {
                            return null;
                        }
                        float temp = channelValue[0];
                        if (Math.Abs(temp) < 1.0E-6)
                        {
                            temp = startFrameIndex;
                        }
                        // For tracebin time signals, each frame's part of X is shifted by that
                        // frame's raw Z value. For example, Z values 1 and 2 move the first
                        // frame by 1 and the second by 2.
                        if (!CommonSignal.IsSavedBlockSigStartFromZero && nvhSignal.Properties.nvhType == _NVHType.SIGNAL_TYPE_SOUNDANDVIBRATION_ONEDIMENSIONAL_TRACEBIN
                            && !(nvhSignal.Properties is FrequencyDomainSignalProperties) && !nvhSignal.Name.Contains("TACH") && !nvhSignal.Name.Contains("DemodBlock"))
                        {
                            double start = channelValue[0];
                            // The slice end is clamped to x's length with Math.Min, so a frame
                            // whose slice would pass the end of x is cut short.
                            for (int j = (int)((i - startFrameIndex) * framecount); j < Math.Min(result[0].Length, (i - startFrameIndex + 1) * framecount); j++)
                            {
                                result[0][j] += start;
                            }
                        }
                        tempRpmList.Add(temp);
                    }
                    //清除3D 图表是空的情况（时间添加 20570）
                    if (tempRpmList.Count > 0)
                    {
                        // With an empty range the z slot stays null.
                        result[theIndex] = tempRpmList.ToArray();
                    }
                }
                #endregion
                // The result is returned as double[][] without any display trimming.
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads blocksize consecutive samples of a 2D time signal starting at sample startOffset,
        /// crossing frame boundaries as needed, and returns [x, y]. Frequency signals and any 3D
        /// recording get null.
        /// </summary>
        public override double[][] GetArbitaryFrame(ISignal srcSignal, long startOffset, long blocksize)
        {

            try
            {
                //强制将3D录音设置为不可读状态
                ODSNVHATFXMLRecording nvhATFXMLRe = recording as ODSNVHATFXMLRecording;
                NVHSignal nvhSignal = srcSignal as NVHSignal;
                // The non-short-circuit | below evaluates both operands; with bool operands the
                // result equals that of ||.
                bool is3D = nvhATFXMLRe.Is3DRecording;
                //暂不考虑3D数据的情况
                if ((nvhSignal.Type != SignalType.Time) | is3D)
                {
                    return null;
                }
                ExternalFiles efs = nvhATFXMLRe.ExternalFiles;
                ExternalFileComponent efc = null;
                int dimension = (int)nvhSignal.Dimension;
                double[][] result = null;
                float[] values;
                //获取频谱测量信号测量提重相关信息
                AoSubmatrix sm = nvhSignal.relatedSubmatrix;
                // The result has one slot per Dimensions value of the related submatrix; only x
                // and y are filled.
                result = new double[sm.Dimensions][];
                AoLocalColumn independentColumn = sm.GetIndependentColumn();
                AoLocalColumn zColumn = nvhSignal.relatedColumn;
                if (independentColumn == null)
                {
                    return null;
                }
                int theIndex = 0;
                double step;
                double start;
                step = independentColumn.GenerationParameters[1];
                if (Math.Abs(step) <= 1.0E-6)//非等步长
                {
                    step = 1.0 / nvhSignal.Properties.samplingRate;
                }
                // x begins at startOffset * step with no xStart added: sample 2048 at step 1/1024
                // gives 2.0, and blocksize points follow.
                start = startOffset * step;

                result[theIndex] = new double[blocksize];
                for (long i = 0; i < blocksize; i++)
                {
                    result[theIndex][i] = start + i * step;
                }

                theIndex++;
                // y comes from the signal's related column through the usual file lookup.
                AoExternalComponent ef = zColumn.ExternalComponent;
                Debug.Assert(ef != null);
                if (efs.FileComponents.Count > 1)
                {
                    foreach (ExternalFileComponent itemefc in efs.FileComponents)
                    {
                        if (itemefc.Identifier == ef.FilenameURL)
                        {
                            efc = itemefc;
                            break;
                        }
                    }
                }
                else
                {
                    efc = efs.FileComponents[0];
                }
                Debug.Assert(efc != null);
                if (nvhATFXMLRe.Documentation.DocVersion.Major >= 2)
                {
                    double[][] buffer = null;
                    values = null;
                    // A FrameSize below 3 first tries GetMinMaxExtractData over the block's x
                    // range, which then supplies both axes.
                    if (nvhSignal.FrameSize < 3 && result[0] != null)
                    {
                        buffer = nvhSignal.GetMinMaxExtractData(result[0][0], result[0][result[0].Length - 1]);
                        if (buffer != null)
                        {
                            result[0] = buffer[0];
                            CommonRecordingReader.ScaleFrameData(buffer[1], nvhSignal.Properties.scaleFactor, 0, false);
                            result[1] = buffer[1];
                        }
                    }
                    if (buffer == null)
                    {
                        //需要重采样的录音
                        long byteSize = (long)nvhSignal.FrameSize;
                        // byteSize is the frame length in values. startFrameIndex is the frame
                        // holding the first sample, endFrameIndex the one holding the sample just
                        // past the block. For FrameSize 1024, startOffset 1000 and blocksize 2000,
                        // frames 0 and 2 are the ends: 24 values come from frame 0, all of frame 1
                        // follows, and 952 come from frame 2, 2000 in total.
                        long startFrameIndex = startOffset / byteSize;
                        long endFrameIndex = (startOffset + blocksize) / byteSize;
                        // When the offset is frame-aligned, this yields a whole frame of 1024, not
                        // 0, unless blocksize is smaller. The count never exceeds blocksize.
                        long channelNumBytesForPreFrame = Math.Min(byteSize - startOffset % byteSize, blocksize);
                        long channelNumBytesForCurrentFrame = endFrameIndex > startFrameIndex ? (startOffset + blocksize) % byteSize : 0;
                        // The within-frame start is converted to bytes for the first read, 8 per
                        // value for ieeefloat8 and 4 otherwise, so starting 1000 values into a
                        // 4-byte frame adds 4000 bytes to the frame's data offset.
                        long byteFactor = ef.ValueType == TypeSpec.ieeefloat8 ? 8 : 4;
                        long index = 0;
                        //创建一个容器
                        values = new float[blocksize];
                        //读取前缺数据
                        if (channelNumBytesForPreFrame > 0)
                        {
                            float[] temp1 = efc.ReadDatasEx(ef.GetDataOffset(startFrameIndex) + (startOffset % byteSize) * byteFactor,
                              channelNumBytesForPreFrame, ef.ValueType);
                            // If the whole block lies within one frame, this pre-frame copy holds
                            // the whole block.
                            Array.Copy(temp1, 0, values, index, channelNumBytesForPreFrame);
                            index += channelNumBytesForPreFrame;
                            temp1 = null;
                        }
                        //读取中部数据
                        for (long i = startFrameIndex + 1; i < endFrameIndex; i++)
                        {
                            // Each middle frame contributes ValuePerBlock values, so the pieces
                            // add up to blocksize only when ValuePerBlock equals FrameSize.
                            float[] temp = efc.ReadDatasEx(ef.GetDataOffset(i), ef.ValuePerBlock, ef.ValueType);
                            Array.Copy(temp, 0, values, index, ef.ValuePerBlock);
                            index += ef.ValuePerBlock;
                            temp = null;
                        }
                        //读取后缺数据
                        if (channelNumBytesForCurrentFrame > 0)
                        {
                            // The tail read starts at the beginning of endFrameIndex's data. When
                            // the block ends exactly on a frame boundary the remainder is 0 and no
                            // tail read happens.
                            float[] temp2 = efc.ReadDatasEx(ef.GetDataOffset(endFrameIndex),
                              channelNumBytesForCurrentFrame, ef.ValueType);
                            Array.Copy(temp2, 0, values, index, channelNumBytesForCurrentFrame);
                            temp2 = null;
                        }
                    }
                }
                else
                {
                    // Older documents read the whole block in one run by byte offset from
                    // StartOffset, without splitting it by frame.
                    if (ef.ValueType == TypeSpec.ieeefloat8)
                    {
                        //日志，20130404 录音回放结束后储存错误，下面是导致崩溃问题的解决
                        values = efc.ReadDatas(ef.StartOffset + startOffset * 8, blocksize,
                         ef.ValueOffset, ef.ValueType);
                    }
                    else
                    {
                        values = efc.ReadDatas(ef.StartOffset + startOffset * 4, blocksize,
                       ef.ValueOffset, ef.ValueType);

                    }
                }

                if (theIndex == 1)
                {
                    if (nvhSignal.Properties.isSLMSignal || nvhSignal.Properties.isSLMTimeTrace)
                    {
                        double xRef = independentColumn.GenerationParameters != null && independentColumn.GenerationParameters.Length > 7
                       ? independentColumn.GenerationParameters[7] : 0.0;
                        CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, -1 * xRef, nvhSignal.Properties.isSLMSignal);
                    }
                    else
                    {
                        CommonRecordingReader.ScaleFrameData(values, nvhSignal.Properties.scaleFactor, 0, false);
                    }
                }

                // If no values were read, the y slot stays null while x is still returned.
                if (values != null)
                {
                    result[theIndex] = new double[values.Length];
                    Array.Copy(values, result[theIndex], values.Length);
                }
                values = null;
                return result;

            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
