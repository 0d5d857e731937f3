/*
 * Reads, converts and describes NVH measurement recordings stored as ASAM ODS ATFXML, on top of
 * ODSATFXMLRecording. Read parses the file once through the reader built in InternalInitialize. It
 * then turns the submatrices into NVH3DSignal or NVHSignal objects, depending on Is3DRecording,
 * numbers them, loads annotations and fills the recording properties from the environment and
 * test. ConvertToBlockSignal rebuilds one time signal as a recording of its own with X, Y and Z
 * submatrices, streams its frames into external .dat files and prunes unused quantities before
 * writing. Convert3DBlockRecordingToTimeStream goes the other way: it writes the time waveform
 * signals of a 3D recording as continuous streams, optionally with zero-filled gaps, into a new
 * recording. The instance keeps state between calls, such as the loaded signals and the read-once
 * flag.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ASAM.ODS.NVH;
using ASAM.ODS.BaseModel;
using ASAM.ODS.ATFXML;
using EDM.RecordingInterface;


namespace EDM.Recording
{
    /// <summary>
    /// 标准NVH格式支持类， 可用来读写标准的NVH格式加速度，力和声压的测量数据.
    /// 不是线程安全的. 
    /// 建议先LoadMetaData 再 OpenRecordingForWrite， 最后 WriteData
    /// </summary>
    public class ODSNVHATFXMLRecording : ODSATFXMLRecording
    {
        #region 构造和析构
        /// <summary>
        /// 构造与 EDM.RecordingInterface.IRecording 对应的ODS文件对象
        /// </summary>
        public ODSNVHATFXMLRecording()
            : base()
        {
        }

        /// <summary>
        /// 拷贝构造函数
        /// 将数据包结构内容拷贝在皮肤文件结构对象中，不会将信号数据加载进来
        /// </summary>
        /// <param name="recording">标准数据包文件</param>
        public ODSNVHATFXMLRecording(IRecording recording)
            : base(recording)
        {
            // Runs after the base constructor has handled the same recording. CopyRecording
            // returns without changes when the argument is null or is not an ODSRecording, so for
            // other IRecording types only the base constructor's work remains.
            CopyRecording(recording);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="recordingPath">要读写的数据包路径</param>
        public ODSNVHATFXMLRecording(string recordingPath)
            : base(recordingPath)
        {
            CheckMassData(recordingPath);
        }

        /// <summary>
        /// Hands both arguments to the base constructor and adds nothing. Unlike the
        /// single-argument overloads, it calls neither CopyRecording nor CheckMassData.
        /// </summary>
        public ODSNVHATFXMLRecording(IRecording recording, string recordingPath)
            : base(recording, recordingPath)
        {
        }
        #endregion
        private bool is3DRecording = false;

        
        #region 重载函数
        /// <summary>
        /// 加载注释文件
        /// </summary>
        /// <returns>成功返回true, 否则返回false</returns>
        public override bool LoadAnnotations()
        {
            // Each signal that implements IAnnotatable loads its own annotations first. Signals
            // without that interface are passed over without error.
            foreach (ISignal signal in this.Signals)
            {
                IAnnotatable tempSignal = signal as IAnnotatable;
                if (tempSignal != null)
                {
                    tempSignal.LoadAnnotations();
                }
            }
            // The recording-level annotations are read from the Measurement object under the tag
            // "Recording", after all the per-signal ones.
            ODSSignal.LoadAnnotationFromODSObject(this.ODSInstance.Measurement, this, "Recording");
            // Returns true in every case. A failure in the calls above shows up as an exception,
            // not as a false result.
            return true;
        }

        /// <summary>
        /// 保存注释信息
        /// </summary>
        /// <returns>成功返回true, 否则返回false</returns>
        public override bool SaveAnnotations()
        {
            // Any exception from clearing, adding or saving is caught and turned into false, so
            // callers only ever see the boolean.
            try
            {
                // With no ODS instance there is nothing to store, and this counts as success.
                if (odsInstance == null)
                {
                    return true;
                }
                // 存储附加的数据包注释
                AoMeasurement measure = this.odsInstance.Measurement;
                // InternalSaveAnotations takes a list of entities, so the single measurement is
                // wrapped in a one-element list.
                List<AsamBaseEntity> measures = new List<AsamBaseEntity>();
                measures.Add(measure);
                // External references are rebuilt from scratch. Clearing first means that
                // annotations removed from Annotations also disappear from the measurement, and
                // that saving twice doesn't add each reference twice.
                measure.ExternalReference.Clear();
                foreach (AnnotationItem item in this.Annotations)
                {
                    // Each annotation becomes one external reference made of its description and
                    // its location.
                    measure.AddExternalReference(item.Description, item.Location);
                }

                ODSSignal.InternalSaveAnotations(measures, this, false);
                return true;
            }
            catch
            {
                // 保存失败，返回false
                return false;
            }
        }

        /// <summary>
        /// 拷贝对数据记录对象
        /// </summary>
        /// <param name="recording">要拷贝的数据对象</param>
        protected override void CopyRecording(IRecording recording)
        {
            // Only ODSRecording sources carry the ODS object graph read below. Anything else,
            // including null, leaves this recording exactly as it was.
            if (recording == null || !(recording is ODSRecording))
            {
                return;
            }
            ODSRecording source = recording as ODSRecording;                    
            // Environment and Measurement are taken through the source's properties, while the
            // physical dimensions, parameter sets, unit, quantity and user groups, submatrices and
            // header come straight from its odsInstance field.
            odsInstance.Environment = source.Environment;
            odsInstance.Measurement = source.Measurement;
            odsInstance.PhyDimensions = source.odsInstance.PhyDimensions;
            odsInstance.ParamSets = source.odsInstance.ParamSets;
            odsInstance.UnitGroup = source.odsInstance.UnitGroup;
            odsInstance.QuantityGroup = source.odsInstance.QuantityGroup;
            odsInstance.Submatrices = source.odsInstance.Submatrices;
            odsInstance.UserGroup = source.odsInstance.UserGroup;
            //复制文档
            odsInstance.ODSHeader = source.odsInstance.ODSHeader;

            #region 添加当前数据包的外部跳转链接
            // Called last, once the measurement has been taken over, with the source recording as
            // its argument.
            AddAnnotationIfNeccessary(recording);
            #endregion
        }

        /// <summary>
        /// 转化块信号
        /// </summary>
        /// <param name="signal">要被转化的信号</param>
        /// <returns>成功返回true  失败返回false</returns>
        protected override bool ConvertToBlockSignal(ISignal signal, string savePath)
        {
            // A fresh recording receives the converted signal. The source recording is only read
            // from.
            ODSNVHATFXMLRecording r = new ODSNVHATFXMLRecording();

            // The source document is needed as XML, so only ATFXML recordings can be converted.
            // Any other recording returns false before any file is created.
            ODSATFXMLRecording rec = signal.Recording as ODSATFXMLRecording;
            if (rec == null)
            {
                return false;
            }

            // The new recording loads its own objects from the source's document, so the changes
            // below leave the source as it was.
            r.ODSInstance.LoadFromATFXML(rec.XMLDoc.DocumentElement.SelectSingleNode(AsamBaseEntity.NamespacePrefix + Common.CommonConstant.instance_data, AsamBaseEntity.NsMgr));
            
            // The first data file is named after savePath. For a savePath ending in sig.atfx, the
            // identifier is External__sig and the data file is sig.dat in the same folder.
            ExternalFileComponent externalComponent = new ExternalFileComponent();//外部文件组件

            // Output goes to savePath, with the data file next to it.
            string targetSignalPath = savePath;
            externalComponent.Identifier = "External__" + Path.GetFileNameWithoutExtension(targetSignalPath);
            externalComponent.FileName = Path.Combine(Path.GetDirectoryName(targetSignalPath), string.Format("{0}.{1}", Path.GetFileNameWithoutExtension(targetSignalPath), "dat"));

            // Registering the component with r lets the column components written later refer to
            // the file through its identifier.
            r.AddExternalComponent(externalComponent);

            // Suffix for overflow data files. The first extra file gets _1 and the next _2, while
            // the identifier gets the bare number appended.
            int externalFileIndex = 1;
            string targetFilename = Path.GetFileNameWithoutExtension(targetSignalPath);

            // blockNodesCount holds the number of values in the latest frame's Y array. It sets
            // the Y row count and how far the write offset moves after each frame.
            long blockNodesCount = 0;
            long frameCount = 0;
            long frameSize = 0;
            // The converted recording's end time is set to the source measurement's begin time.
            r.ODSInstance.Measurement.MeasurementEnd = rec.ODSInstance.Measurement.MeasurementBegin;


            // These lists are kept separate so that the final submatrix list holds every X
            // submatrix first, then the Y, then the Z.
            List<AoSubmatrix> subMatrices = new List<AoSubmatrix>();
            List<AoSubmatrix> subMatricesX = new List<AoSubmatrix>();
            List<AoSubmatrix> subMatricesZ = new List<AoSubmatrix>();

            // Frame data arrives as double and is stored as 4-byte float to match the DT_FLOAT
            // components below, so precision beyond float is lost in the output.
            Converter<double, float> convert = (double d) => (float)d;
            // Dimension 2 takes the NVHSignal path, and a dimension-2 signal of another type
            // returns false. For any other dimension the signal must be an NVH3DSignal, or the
            // method returns false.
            if (signal.Dimension == 2)
            {
                NVHSignal nvhSignal = signal as NVHSignal;

                if (nvhSignal == null)
                {
                    return false;
                }
                // The new recording's own copies of the signal's submatrix and column
                AoSubmatrix relatedSubmatrix = r.odsInstance.Submatrices.Find(nvhSignal.relatedSubmatrix.Equals);
                // Matching relies on the source submatrix's and column's Equals recognising the
                // objects r loaded from the same XML. If Find matches nothing it returns null, and
                // the member access on the following lines throws.
                AoLocalColumn relatedColumn = relatedSubmatrix.LocalColumns.Find(nvhSignal.relatedColumn.Equals);
                long offset = 0;
                // Both counts are widened to long so that the row products below, frameCount times
                // frame length, are computed in 64 bits.
                frameCount = (long)signal.FrameCount;
                frameSize = (long)signal.FrameSize;
                // 参数转换为时间波形的nvh_type
                AoParameter param = relatedColumn.MeasurementQuantity.ParameterSet["nvh_type"];
                if (param != null)
                {
                    Common.NVHTypeList typeNameList = new Common.NVHTypeList();
                    param.SetValue(Common._DataType.DT_STRING, typeNameList.Find(Common._NVHType.TimeWaveform));
                }
                // build local columns
                AoLocalColumn independentColumn = relatedSubmatrix.GetIndependentColumn();
                // The new Y column is registered on the signal's measurement quantity, so the Y
                // data keeps that quantity's unit and parameters.
                NVHLocalColumn columnY = new NVHLocalColumn();
                columnY.Name = "Y_Data_of_" + signal.Name;
                columnY.AxisType = Common.NVHAxisType.AT_Y;
                relatedColumn.MeasurementQuantity.AddLocalColumns(columnY);
                NVHLocalColumn columnZ = new NVHLocalColumn();
                columnZ.AxisType = Common.NVHAxisType.AT_Z;
                columnZ.Name = "Time_Data_of_" + signal.Name;
                // Z columns are explicit: each value is stored, one per frame, instead of being
                // generated from parameters.
                columnZ.SequenceType = Common.seq_rep_enum.SR_explicit;

                // The rpm column is built up front but is only attached to the Z submatrix once a
                // frame brings a positive rpm.
                NVHLocalColumn columnZrpm = new NVHLocalColumn();
                columnZrpm.AxisType = Common.NVHAxisType.AT_Z;
                columnZrpm.Name = "RPM_Data_of_" + signal.Name;
                columnZrpm.SequenceType = Common.seq_rep_enum.SR_explicit;
                // build sub matrices 
                NVHSubmatrix subMatrixMetaDataX = new NVHSubmatrix();
                NVHSubmatrix subMatrixY = new NVHSubmatrix();
                NVHSubmatrix subMatrixZ = new NVHSubmatrix();// 新建一个NVHSubmatrix对象
                subMatrixMetaDataX.Name = "X_Data_Submatrix_of_" + signal.Name;
                subMatrixY.Name = "Y_Data_Submatrix_of_" + signal.Name;
                subMatrixZ.Name = "Z_Data_Submatrix_of_" + signal.Name;
                // The links from Y to X and Z are what Is3DRecording and SignalCount test when the
                // written file is read back. The result therefore opens as a 3D recording that
                // counts one signal.
                subMatrixY.XAXisForYAxis = subMatrixMetaDataX; // point to x matrix
                subMatrixY.ZAxisForYAxis = subMatrixZ; // point to z matrix
                subMatrixMetaDataX.AddLocalColumns(independentColumn);
                subMatrixY.AddLocalColumns(columnY);
                subMatrixZ.AddLocalColumns(columnZ);
                
                subMatrixMetaDataX.Measurement = r.Measurement;
                subMatrixY.Measurement = r.Measurement;
                subMatrixZ.Measurement = r.Measurement;

                // All three submatrices of the block layout are marked as three-dimensional.
                subMatrixMetaDataX.Dimensions = 3;
                subMatrixY.Dimensions = 3;
                subMatrixZ.Dimensions = 3;
                subMatricesX.Add(subMatrixMetaDataX);
                subMatrices.Add(subMatrixY);
                subMatricesZ.Add(subMatrixZ);

                float[] data = null;

                Common.NVHTypeList nvhTypeList = new Common.NVHTypeList(); 

                List<float> rpms = new List<float>();
                List<float> rpmindex = new List<float>();
                List<float> tindex = new List<float>();
                AoExternalComponent componentY = null;
                float rpm = 0.0f;
                // Minimums start at float.MaxValue and maximums at float.MinValue, so the first
                // tracked value replaces both.
                float minT = float.MaxValue, maxT = float.MinValue, minRpm = float.MaxValue, maxRpm = float.MinValue;
                bool isRpmEffective = false;
                AoMeasurementQuantity measRpms = null;
                float deltaRpm = 0.0f;

                // measRpms is taken from the signal's measurement quantity before the frame loop
                // starts.
                measRpms = relatedColumn.MeasurementQuantity;

                // Frames are read one at a time, so memory holds one frame of doubles and its
                // float copy. The rpm and time lists grow by one value per frame.
                for (int i = 0; i < frameCount; i++)
                {
                    double[][] indepYData = signal.GetFrame(i);
                    // indepYData[1] holds the frame's Y values. Their count is read again on every
                    // frame and sets the offset step.
                    blockNodesCount = indepYData[1].Length;
                    // Row counts and componentY are set from the first frame, and only where a
                    // count is still zero. With 3 frames of 1024 values, X gets 1024 rows, Y gets
                    // 3 × 1024 = 3072 and Z gets 3.
                    if (i == 0)
                    {
                        if (subMatrixMetaDataX.NumberOfRows == 0)
                        {
                            subMatrixMetaDataX.NumberOfRows = frameSize;
                            subMatrixMetaDataX.FrameCount = frameCount;
                        }
                        if (subMatrixY.NumberOfRows == 0)
                        {
                            subMatrixY.NumberOfRows = frameCount * blockNodesCount;
                            subMatrixY.FrameCount = frameCount;
                        }
                        if (subMatrixZ.NumberOfRows == 0)
                        {
                            subMatrixZ.NumberOfRows = frameCount;
                            subMatrixZ.FrameCount = frameCount;
                        }

                        // componentY describes all Y values as one run of 4-byte floats, starting
                        // where the current data file stands. Its empty FilenameURL is only
                        // replaced if an overflow file is opened.
                        componentY = new AoExternalComponent();
                        componentY.FilenameURL = "";
                        componentY.Length = blockNodesCount * frameCount;
                        componentY.ValueType = Common.TypeSpec.DT_FLOAT;
                        componentY.BlockSize = 4;
                        componentY.StartOffset = externalComponent.Offset;
                        componentY.ValuePerBlock = 1;
                        componentY.Description = string.Format("Measurement data of {0}", signal.Name);
                    }

                    // Each frame's Y values are narrowed to float through the converter defined
                    // above, giving a new array for this frame only.
                    data = Array.ConvertAll(indepYData[1], convert);

                    // rpm is reset to 0.0f for each frame. The rpm column, its minimum and its
                    // maximum are only built once a positive value arrives.
                    rpm = 0.0f;
                    // The Z time value is the frame number, so columnZ runs from 0 to frameCount -
                    // 1. With 3 frames it holds 0, 1 and 2.
                    float t = (float)i;                   

                    if (rpm > 0)
                    {
                        subMatrixZ.AddLocalColumns(columnZrpm);
                        isRpmEffective = true;
                    }

                    if (isRpmEffective)
                    {
                        if (minRpm > rpm)
                        {
                            minRpm = rpm;
                        }
                        if (maxRpm < rpm)
                        {
                            maxRpm = rpm;
                        }
                    }


                    // Time minimum and maximum are tracked for every frame, and end up as the Z
                    // column's Minimum and Maximum.
                    if (minT > t)
                    {
                        minT = t;
                    }
                    if (maxT < t)
                    {
                        maxT = t;
                    }
                    // Both lists receive one entry per frame and are written out as whole arrays
                    // after the last frame.
                    rpms.Add(rpm);
                    tindex.Add(t);

                    // When the current data file cannot take another frame of floats, a new file
                    // is started: sig_1.dat with identifier External__sig1. It is registered with
                    // r, and componentY is pointed at it by identifier, so later frames go to the
                    // new file.
                    if (!externalComponent.CanWrite(data.Length, Common.TypeSpec.DT_FLOAT))
                    {
                        externalComponent = new ExternalFileComponent();
                        externalComponent.Identifier = "External__" + Path.GetFileNameWithoutExtension(targetSignalPath) + externalFileIndex.ToString();
                        externalComponent.FileName = Path.Combine(Path.GetDirectoryName(targetSignalPath), string.Format("{0}_{2}.{1}", Path.GetFileNameWithoutExtension(targetSignalPath), "dat", externalFileIndex));
                        r.AddExternalComponent(externalComponent);
                        externalFileIndex++;
                        componentY.StartOffset = externalComponent.Offset;
                        componentY.FilenameURL = externalComponent.Identifier;
                        componentY.Length = blockNodesCount;
                        componentY.ValueType = Common.TypeSpec.DT_FLOAT;
                        componentY.BlockSize = 4;
                        componentY.StartOffset = externalComponent.Offset;
                        componentY.ValuePerBlock = 1;
                        componentY.Description = string.Format("Description {0}", signal.Name);
                    }
                    // Frames are written back to back. The offset grows by the frame length, so
                    // with 1024 values per frame the frames start at 0, 1024 and 2048.
                    externalComponent.Save(Common.TypeSpec.DT_FLOAT, offset, data);
                    offset += blockNodesCount;

                    // last iteration, we add some mandatory parameters.
                    if (i == frameCount - 1)
                    {
                        // The column metadata is completed inside the last pass of the loop, after
                        // the final Y frame has been written, so the time values are stored right
                        // behind the Y data.
                        columnY.GenerationParameters = null;
                        // xStart and xStep become the X column's generation parameters, so the X
                        // values are computed from these two numbers instead of being stored.
                        double[] generationParameters = new double[]{ signal.Properties.xStart, signal.Properties.xStep };
                        if (generationParameters != null)
                        {
                            independentColumn.GenerationParameters = generationParameters;
                        }

                        if (isRpmEffective)
                        {
                            // The rpm values would be stored in the current data file at the
                            // running offset, with a component that records where they start.
                            AoExternalComponent componentrpm = new AoExternalComponent();
                            componentrpm.FilenameURL = "";
                            componentrpm.Length = frameCount;
                            componentrpm.ValueType = Common.TypeSpec.DT_FLOAT;
                            componentrpm.BlockSize = 4;
                            componentrpm.StartOffset = externalComponent.Offset;
                            componentrpm.ValuePerBlock = 1;
                            componentrpm.Description = string.Format("Description {0}", signal.Name);
                            externalComponent.Save(Common.TypeSpec.DT_FLOAT, offset, rpms.ToArray());
                            offset += frameSize;
                            columnZrpm.ExternalComponent = componentrpm;
                            columnZrpm.RawDataType = Common._DataType.DT_FLOAT;
                            columnZrpm.GenerationParameters = null;
                            columnZrpm.Minimum = minRpm;
                            columnZrpm.Maximum = maxRpm;

                            // AssignSpecialMQ is given the rpm column, r's measurement quantity
                            // list and the rpm constant, so the column gets a quantity from r.
                            ODSRecordingReader.AssignSpecialMQ(columnZrpm, r.odsInstance.MeasQuantities, Common.CommonConstant.rpm);
                            if (deltaRpm > 0)
                            {
                                NVHParameter prampd = new NVHParameter("_CI_delta rpm", deltaRpm);
                                columnZrpm.MeasurementQuantity.ParameterSet.AddParameter(prampd);
                            }
                        }
                        // Time values go into the same current file after the Y data. With 3
                        // frames of 1024 values written from offset 0, the values 0, 1 and 2 are
                        // stored at offset 3072.
                        AoExternalComponent component = new AoExternalComponent();
                        component.FilenameURL = "";
                        component.Length = frameCount;
                        component.ValueType = Common.TypeSpec.DT_FLOAT;
                        component.BlockSize = 4;
                        component.StartOffset = externalComponent.Offset;
                        component.ValuePerBlock = 1;
                        component.Description = string.Format("Description {0}", signal.Name);
                        externalComponent.Save(Common.TypeSpec.DT_FLOAT, offset, tindex.ToArray());
                        columnZ.ExternalComponent = component;
                        columnZ.RawDataType = Common._DataType.DT_FLOAT;
                        columnZ.GenerationParameters = null;
                        columnZ.Minimum = minT;
                        columnZ.Maximum = maxT;
                        // The time column gets its quantity from r's list through AssignSpecialMQ
                        // with the time constant, as the rpm column does with its own constant.
                        ODSRecordingReader.AssignSpecialMQ(columnZ, r.odsInstance.MeasQuantities, Common.CommonConstant.time);
                    }

                    data = null;
                }
                // componentY is attached only after the loop, because an overflow file may point
                // it elsewhere while frames are still being written.
                columnY.ExternalComponent = componentY;

                // From here r's measurement lists only the new submatrices, in X, Y, Z order.
                // Those loaded from the source document are dropped from the list.
                r.Measurement.Submatrices.Clear();
                r.Measurement.Submatrices.AddRange(subMatricesX);
                r.Measurement.Submatrices.AddRange(subMatrices);
                r.Measurement.Submatrices.AddRange(subMatricesZ);

                // Only the independent column's quantity and the signal's quantity are kept. Every
                // other quantity is removed together with its parameter set.
                List<AoMeasurementQuantity> meaquanValid = new List<AoMeasurementQuantity>();
                meaquanValid.Add(relatedSubmatrix.GetIndependentColumn().MeasurementQuantity);
                meaquanValid.Add(relatedColumn.MeasurementQuantity);
                List<AoMeasurementQuantity> meaquanInvalid = new List<AoMeasurementQuantity>();
                // Removals are collected first and applied after the loop, so the collection being
                // enumerated doesn't change during the enumeration.
                foreach (AoMeasurementQuantity item in r.MeasQuantities)
                {
                    if (!meaquanValid.Contains(item))
                    {
                        meaquanInvalid.Add(item);
                    }
                }
                foreach (AoMeasurementQuantity item in meaquanInvalid)
                {
                    r.odsInstance.ParamSets.Remove(item.ParameterSet);
                    r.MeasQuantities.Remove(item);
                }
                // A parameter set survives only if one of the kept quantities owns it. Sets owned
                // by nothing, or by removed quantities, are removed.
                List<AoParameterSet> paramsetremove = new List<AoParameterSet>();
                foreach (AoParameterSet item in r.ParamSets)
                {
                    bool isvalidparam = false;
                    foreach (AoMeasurementQuantity item2 in meaquanValid)
                    {
                        if (item2.ParameterSet == null)
                            continue;
                        if (item2.ParameterSet == item)
                        {
                            isvalidparam = true;
                            break;
                        }
                    }
                    if (!isvalidparam)
                    {
                        paramsetremove.Add(item);
                    }
                }
                foreach (AoParameterSet item in paramsetremove)
                {
                    r.odsInstance.ParamSets.Remove(item);
                }

                // The result is whatever r.Write reports for savePath. The data files themselves
                // were already written during the frame loop.
                return r.Write(targetSignalPath);

            }
            else if (signal is NVH3DSignal)
            {
                // This branch is only reached when the is test succeeded, so the cast here yields
                // a non-null signal.
                NVH3DSignal signal3d = signal as NVH3DSignal;
                // The new recording's own copies of the signal's submatrices
                AoSubmatrix submatrix_x = r.odsInstance.Submatrices.Find(signal3d.submatrix_x.Equals);
                AoSubmatrix submatrix_y = r.odsInstance.Submatrices.Find(signal3d.submatrix_y.Equals);
                AoSubmatrix submatrix_z = r.odsInstance.Submatrices.Find(signal3d.submatrix_z.Equals);

                long offset = 0;
                frameCount = (long)signal.FrameCount;
                frameSize = (long)signal.FrameSize;

                // In the 3D layout the Y submatrix's first column carries the signal's quantity,
                // so its nvh_type parameter is the one marked as time waveform.
                AoParameter param = submatrix_y.LocalColumns[0].MeasurementQuantity.ParameterSet["nvh_type"];
                if (param != null)
                {
                    Common.NVHTypeList typeNameList = new Common.NVHTypeList();
                    param.SetValue(Common._DataType.DT_STRING, typeNameList.Find(Common._NVHType.TimeWaveform));
                }
                // build local columns
                AoLocalColumn independentColumn = submatrix_x.LocalColumns[0];
                NVHLocalColumn columnY = new NVHLocalColumn();
                columnY.Name = "Y_Data_of_" + signal.Name;
                columnY.AxisType = Common.NVHAxisType.AT_Y;
                // The new Y column is registered on the quantity of the source Y column, so the
                // converted data keeps that unit and its parameters.
                submatrix_y.LocalColumns[0].MeasurementQuantity.AddLocalColumns(columnY);
                NVHLocalColumn columnZ = new NVHLocalColumn();
                columnZ.AxisType = Common.NVHAxisType.AT_Z;
                columnZ.Name = "Time_Data_of_" + signal.Name;
                columnZ.SequenceType = Common.seq_rep_enum.SR_explicit;

                NVHLocalColumn columnZrpm = new NVHLocalColumn();
                columnZrpm.AxisType = Common.NVHAxisType.AT_Z;
                columnZrpm.Name = "RPM_Data_of_" + signal.Name;
                columnZrpm.SequenceType = Common.seq_rep_enum.SR_explicit;

                // build sub matrices 
                NVHSubmatrix subMatrixMetaDataX = new NVHSubmatrix();
                NVHSubmatrix subMatrixY = new NVHSubmatrix();
                NVHSubmatrix subMatrixZ = new NVHSubmatrix();// 新建一个NVHSubmatrix对象
                subMatrixMetaDataX.Name = "X_Data_Submatrix_of_" + signal.Name;
                subMatrixY.Name = "Y_Data_Submatrix_of_" + signal.Name;
                subMatrixZ.Name = "Z_Data_Submatrix_of_" + signal.Name;
                subMatrixY.XAXisForYAxis = subMatrixMetaDataX; // point to x matrix
                subMatrixY.ZAxisForYAxis = subMatrixZ; // point to z matrix
                subMatrixMetaDataX.AddLocalColumns(independentColumn);
                subMatrixY.AddLocalColumns(columnY);
                subMatrixZ.AddLocalColumns(columnZ);

                subMatrixMetaDataX.Measurement = r.Measurement;
                subMatrixY.Measurement = r.Measurement;
                subMatrixZ.Measurement = r.Measurement;

                subMatrixMetaDataX.Dimensions = 3;
                subMatrixY.Dimensions = 3;
                subMatrixZ.Dimensions = 3;
                subMatricesX.Add(subMatrixMetaDataX);
                subMatrices.Add(subMatrixY);
                subMatricesZ.Add(subMatrixZ);

                float[] data = null;


                Common.NVHTypeList nvhTypeList = new Common.NVHTypeList();

                List<float> rpms = new List<float>();
                List<float> rpmindex = new List<float>();
                List<float> tindex = new List<float>();
                AoExternalComponent componentY = null;
                float rpm = 0.0f;
                float minT = float.MaxValue, maxT = float.MinValue, minRpm = float.MaxValue, maxRpm = float.MinValue;
                bool isValidRpmData = false;
                float deltaRpm = 0.0f;

                // Frame handling follows the 2D path. Each pass writes one float frame and spills
                // over into numbered .dat files when the current one is full, and the time index
                // goes behind the data after the last frame.
                for (int i = 0; i < frameCount; i++)
                {
                    // GetFrame returns the frame's arrays, and element 1 holds its Y values, whose
                    // length sets the row count and the offset step.
                    double[][] indepYData = signal.GetFrame(i);
                    blockNodesCount = indepYData[1].Length;
                    if (i == 0)
                    {
                        if (subMatrixMetaDataX.NumberOfRows == 0)
                        {
                            subMatrixMetaDataX.NumberOfRows = frameSize;
                            subMatrixMetaDataX.FrameCount = frameCount;
                        }
                        if (subMatrixY.NumberOfRows == 0)
                        {
                            subMatrixY.NumberOfRows = frameCount * blockNodesCount;
                            subMatrixY.FrameCount = frameCount;
                        }
                        if (subMatrixZ.NumberOfRows == 0)
                        {
                            subMatrixZ.NumberOfRows = frameCount;
                            subMatrixZ.FrameCount = frameCount;
                        }
                        componentY = new AoExternalComponent();
                        componentY.FilenameURL = "";
                        componentY.Length = blockNodesCount * frameCount;
                        componentY.ValueType = Common.TypeSpec.DT_FLOAT;
                        componentY.BlockSize = 4;
                        componentY.StartOffset = externalComponent.Offset;
                        componentY.ValuePerBlock = 1;
                        componentY.Description = string.Format("Description {0}", signal.Name);
                    }
                    data = Array.ConvertAll(indepYData[1], convert);

                    // rpm is reset to zero on each frame, so the rpm column is only built if a
                    // positive value arrives.
                    rpm = 0.0f;
                    float t = (float)i;

                    if (rpm > 0)
                    {
                        subMatrixZ.AddLocalColumns(columnZrpm);
                        isValidRpmData = true;
                    }

                    if (isValidRpmData)
                    {
                        if (minRpm > rpm)
                        {
                            minRpm = rpm;
                        }
                        if (maxRpm < rpm)
                        {
                            maxRpm = rpm;
                        }
                    }

                    if (minT > t)
                    {
                        minT = t;
                    }
                    if (maxT < t)
                    {
                        maxT = t;
                    }
                    rpms.Add(rpm);
                    tindex.Add(t);


                    // Opening an overflow file re-points componentY at the new identifier. The
                    // offset keeps running instead of starting over.
                    if (!externalComponent.CanWrite(data.Length, Common.TypeSpec.DT_FLOAT))
                    {
                        externalComponent = new ExternalFileComponent();
                        externalComponent.Identifier = "External__" + Path.GetFileNameWithoutExtension(targetSignalPath) + externalFileIndex.ToString();
                        externalComponent.FileName = Path.Combine(Path.GetDirectoryName(targetSignalPath), string.Format("{0}_{2}.{1}", Path.GetFileNameWithoutExtension(targetSignalPath), "dat", externalFileIndex));
                        r.AddExternalComponent(externalComponent);
                        externalFileIndex++;
                        componentY.StartOffset = externalComponent.Offset;
                        componentY.FilenameURL = externalComponent.Identifier;
                        componentY.Length = blockNodesCount;
                        componentY.ValueType = Common.TypeSpec.DT_FLOAT;
                        componentY.BlockSize = 4;
                        componentY.StartOffset = externalComponent.Offset;
                        componentY.ValuePerBlock = 1;
                        componentY.Description = string.Format("Description {0}", signal.Name);
                    }
                    // Each frame lands right after the previous one, so the offset after n frames
                    // of 1024 values is n × 1024.
                    externalComponent.Save(Common.TypeSpec.DT_FLOAT, offset, data);
                    offset += blockNodesCount;

                    // last iteration, we add some mandatory parameters.
                    if (i == frameCount - 1)
                    {
                        columnY.GenerationParameters = null;
                        // xStart and xStep from the signal's properties become the independent
                        // column's generation parameters.
                        double[] generationParameters = new double[]{ signal.Properties.xStart, signal.Properties.xStep };
                        if (generationParameters != null)
                        {
                            independentColumn.GenerationParameters = generationParameters;
                        }

                        if (isValidRpmData)
                        {
                            AoExternalComponent componentrpm = new AoExternalComponent();
                            componentrpm.FilenameURL = "";
                            componentrpm.Length = frameCount;
                            componentrpm.ValueType = Common.TypeSpec.DT_FLOAT;
                            componentrpm.BlockSize = 4;
                            componentrpm.StartOffset = externalComponent.Offset;
                            componentrpm.ValuePerBlock = 1;
                            componentrpm.Description = string.Format("Description {0}", signal.Name);
                            externalComponent.Save(Common.TypeSpec.DT_FLOAT, offset, rpms.ToArray());
                            offset += frameSize;
                            columnZrpm.ExternalComponent = componentrpm;
                            columnZrpm.RawDataType = Common._DataType.DT_FLOAT;
                            columnZrpm.GenerationParameters = null;
                            columnZrpm.Minimum = minRpm;
                            columnZrpm.Maximum = maxRpm;
                            ODSRecordingReader.AssignSpecialMQ(columnZrpm, r.odsInstance.MeasQuantities, Common.CommonConstant.rpm);
                            if (deltaRpm > 0)
                            {
                                NVHParameter rampd = new NVHParameter("_CI_delta rpm", deltaRpm);
                                columnZrpm.MeasurementQuantity.ParameterSet.AddParameter(rampd);
                            }
                        }
                        AoExternalComponent component = new AoExternalComponent();
                        component.FilenameURL = "";
                        component.Length = frameCount;
                        component.ValueType = Common.TypeSpec.DT_FLOAT;
                        component.BlockSize = 4;
                        component.StartOffset = externalComponent.Offset;
                        component.ValuePerBlock = 1;
                        component.Description = string.Format("Description {0}", signal.Name);
                        // The time indices 0 to frameCount - 1 go directly after the last Y frame
                        // in the current data file.
                        externalComponent.Save(Common.TypeSpec.DT_FLOAT, offset, tindex.ToArray());
                        columnZ.ExternalComponent = component;
                        columnZ.RawDataType = Common._DataType.DT_FLOAT;
                        columnZ.GenerationParameters = null;
                        columnZ.Minimum = minT;
                        columnZ.Maximum = maxT;
                        ODSRecordingReader.AssignSpecialMQ(columnZ, r.odsInstance.MeasQuantities, Common.CommonConstant.time);
                    }

                    data = null;
                }
                columnY.ExternalComponent = componentY;

                // The destination measurement keeps only the new X, Y and Z submatrices, in that
                // order.
                r.Measurement.Submatrices.Clear();
                r.Measurement.Submatrices.AddRange(subMatricesX);
                r.Measurement.Submatrices.AddRange(subMatrices);
                r.Measurement.Submatrices.AddRange(subMatricesZ);


                // The first-column quantities of all three source submatrices are kept. Unlike the
                // 2D path, this keeps the Z quantity as well.
                List<AoMeasurementQuantity> meaquanValid = new List<AoMeasurementQuantity>();
                meaquanValid.Add(submatrix_x.LocalColumns[0].MeasurementQuantity);
                meaquanValid.Add(submatrix_y.LocalColumns[0].MeasurementQuantity);
                meaquanValid.Add(submatrix_z.LocalColumns[0].MeasurementQuantity);
                List<AoMeasurementQuantity> meaquanInvalid = new List<AoMeasurementQuantity>();
                // Removals are gathered first and applied after the loop, so the enumerated
                // collection doesn't change during the loop.
                foreach (AoMeasurementQuantity item in r.MeasQuantities)
                {
                    if (!meaquanValid.Contains(item))
                    {
                        meaquanInvalid.Add(item);
                    }
                }
                foreach (AoMeasurementQuantity item in meaquanInvalid)
                {
                    r.odsInstance.ParamSets.Remove(item.ParameterSet);
                    r.MeasQuantities.Remove(item);
                }
                List<AoParameterSet> paramsetremove = new List<AoParameterSet>();
                // A parameter set is kept only if one of the three kept quantities owns it.
                foreach (AoParameterSet item in r.ParamSets)
                {
                    bool isvalidparam = false;
                    foreach (AoMeasurementQuantity item2 in meaquanValid)
                    {
                        if (item2.ParameterSet == null)
                            continue;
                        if (item2.ParameterSet == item)
                        {
                            isvalidparam = true;
                            break;
                        }
                    }
                    if (!isvalidparam)
                    {
                        paramsetremove.Add(item);
                    }
                }
                foreach (AoParameterSet item in paramsetremove)
                {
                    r.odsInstance.ParamSets.Remove(item);
                }



                // Returns r.Write's result. All data files were written during the frame loop.
                return r.Write(targetSignalPath);
            }
       
            else
            {
                // A signal that is neither dimension 2 nor an NVH3DSignal cannot be converted.
                // False is returned without creating a file.
                return false;
            }
        }

        /// <summary>
        /// 初始化内部对象
        /// </summary>
        protected override void InternalInitialize()
        {
            //初始化
            odsInstance = new NVHODSInstance();
            // Documentation, base model version and external files are each created and then
            // initialised. The ODS instance is the NVH variant, so reading produces NVH objects.
            documentation = new Documentation();
            documentation.Initialize();
            baseModelVersion = new BaseModelVersion();
            baseModelVersion.Initialize();
            externalFiles = new ExternalFiles();
            externalFiles.Initialize();

            // Marks the recording's type as ODS ATF XML in its properties.
            RecordingProperty.RecordingType = RecordingType.ODS_ATF_XML;
            // Reader and writer get a back reference to this recording. Read depends on that link
            // when it calls reader.Read.
            reader = new ODSNVHATFXMLRecordingReader();
            writer = new ODSNVHATFXMLRecordingWriter();
            reader.Recording = this;
            writer.Recording = this;

        }
        #endregion

        #region 属性
        /// <summary>
        /// 是否是3维信号，是为true； 否则为 false
        /// </summary>
        public bool Is3DRecording
        {
            get
            {
                // A missing submatrix list means the recording is not 3D.
                if (Submatrices != null)
                {
                    foreach (AoSubmatrix submatrix in Submatrices)
                    {
                        // Each submatrix is read as an NVHSubmatrix. A single axis link in either
                        // direction between Y and X, or between Y and Z, makes the whole recording
                        // 3D, and the scan stops there.
                        NVHSubmatrix nvhSubmatrix = submatrix as NVHSubmatrix;
                        if (nvhSubmatrix.XAXisForYAxis != null || nvhSubmatrix.YAxisForXAxis != null ||
                            nvhSubmatrix.YAxisForZAxis != null || nvhSubmatrix.ZAxisForYAxis != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 是否是模态分析数据文件
        /// </summary>
        public bool IsModalRecording
        {
            get
            {
                string tempKey = null;
                // Finding any one of these six parameters in any parameter set is enough to mark
                // the recording as modal.
                string[] keysOfModal = new string[]
            {
                "_CI_ModalAnalysis_ReferenceDirection",
                "_CI_ModalAnalysis_ReferenceEntity",
                "_CI_ModalAnalysis_ReferenceID",
                "_CI_ModalAnalysis_ResponseDirection",
                "_CI_ModalAnalysis_ResponseEntity",
                "_CI_ModalAnalysis_ResponseID"
            };
                bool isModalRecording = false;
                foreach (AoParameterSet paramSet in this.ParamSets)
                {
                    for (int i = 0; i < keysOfModal.Length; ++i)
                    {
                        tempKey = keysOfModal[i];
                        AoParameter param = paramSet[tempKey];
                        if (param != null)
                        {
                            isModalRecording = true;
                            // A hit ends the key loop. The check after it then ends the scan over
                            // the parameter sets.
                            break;
                        }
                    }

                    if (isModalRecording)
                    {
                        break;
                    }
                }
                return isModalRecording;
            }
        }

        /// <summary>
        /// 信号的个数
        /// </summary>
        public override int SignalCount
        {
            get
            {
               
                // Once signals are loaded, their count is returned. After Read this counts only
                // the valid signals, not the result of the submatrix arithmetic below.
                if (signals != null)
                {
                    return this.signals.Count;
                }
                int iSignalCount = 0;

                // check whether the atfx file is a 3d recording
                if (this.Is3DRecording)
                {
                    // 3d recording: one signal per X, Y, Z triple, counted by its Y submatrix;
                    // submatrices outside the triples follow them and make no signal
                    foreach (AoSubmatrix item in Submatrices)
                    {
                        NVHSubmatrix nvhSubmatrix = item as NVHSubmatrix;
                        if (nvhSubmatrix.XAXisForYAxis != null && nvhSubmatrix.ZAxisForYAxis != null)
                        {
                            iSignalCount++;
                        }
                    }
                }
                else
                {
                    // For 2D, each submatrix adds its local column count minus one for the
                    // independent column. Submatrices with 3 and 2 columns give 2 + 1 = 3 signals,
                    // and a one-column submatrix adds nothing.
                    if (Submatrices != null)
                    {
                        foreach (AoSubmatrix item in Submatrices)
                        {
                            //不是三维信号每一个自矩阵都应该有两个以上的子块
                            iSignalCount += item.LocalColumns.Count - 1;
                        }
                    }
                }
                return iSignalCount;
            }
        }
        #endregion

        #region 公共函数
        /// <summary>
        ///  刷新数据包属性，例如创建时间, 操作人员， 仪器名称
        /// </summary>
        protected override void RefreshRecordingProperty()
        {
         
            // Everything taken from the environment is skipped when it is not an NVHEnvironment.
            // The version and documentation fields at the end are set in both cases.
            NVHEnvironment nvhEnvironment = this.Environment as NVHEnvironment;
            if (nvhEnvironment != null)
            {
                // The default test may be missing, so each use of nvhTest below is guarded by a
                // null check.
                NVHTest nvhTest = nvhEnvironment.DefaultTest as NVHTest;
                // if file without instruments name, use the instrument of the test
                if (string.IsNullOrEmpty(nvhEnvironment.Name) || nvhEnvironment.Name.Contains("NVHEnvironment"))
                {
                    // The test's instrument name is used first. Without one, the name depends on
                    // the software mode: it is cleared for CoCoDSA, VDC and Spider, set to Unknown
                    // for PA and WFE, and left as it is for any other mode.
                    if (nvhTest != null && !string.IsNullOrEmpty(nvhTest.InstrumentUsed))
                    {
                        nvhEnvironment.Name = nvhTest.InstrumentUsed;
                    }
                    else if (Common.SoftwareModeExtension.IsCoCoDSA(RecordingManager.Manager.SoftwareMode)
                        || Common.SoftwareModeExtension.IsVDC(RecordingManager.Manager.SoftwareMode))
                    {
                        nvhEnvironment.Name = string.Empty;
                    }
                    else if (Common.SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode))
                    {
                        nvhEnvironment.Name = string.Empty;
                    }
                    else if (Common.SoftwareModeExtension.IsPA(RecordingManager.Manager.SoftwareMode) || Common.SoftwareModeExtension.IsWFE(RecordingManager.Manager.SoftwareMode))
                    {
                        nvhEnvironment.Name = "Unknown";
                    }
                }
               
                // The environment name, after the adjustment above, becomes the Instruments
                // property.
                property.Instruments = nvhEnvironment.Name;

                // An empty name still ends up as Unknown in the properties. So CoCoDSA, VDC and
                // Spider recordings without an instrument show Unknown here as well.
                if (string.IsNullOrEmpty(property.Instruments))
                {
                    property.Instruments = "Unknown";
                }

                 // TestNote is only overwritten when the environment has a note, so an earlier
                 // value survives an empty one.
                 if (!string.IsNullOrEmpty(nvhEnvironment.TestNote))
                {
                    property.TestNote = nvhEnvironment.TestNote;
                }
                // The first user in the user group is the default. A non-empty operator on the
                // test replaces it.
                if (this.UserGroup != null && this.UserGroup.Users != null && this.UserGroup.Users.Count > 0)
                {
                    property.User = this.UserGroup.Users[0].Name;
                }
                if (nvhTest != null && !string.IsNullOrEmpty(nvhTest.Operator))
                {
                    property.User = nvhTest.Operator;
                }

                // The creation time is the begin time of the environment's default measurement,
                // when there is one.
                if (nvhEnvironment.DefaultMeasurement != null)
                {
                    property.CreateTime = nvhEnvironment.DefaultMeasurement.MeasurementBegin;
                }

                if (nvhTest != null)
                {
                    // Barcode fields come from the test only. Without a test they keep their
                    // previous values.
                    BarCodeProperty.PartNum = nvhTest.PartNum;
                    BarCodeProperty.SerialNum = nvhTest.SerialNum;
                    BarCodeProperty.UserNum = nvhTest.UserNum;
                    BarCodeProperty.FileName = nvhTest.FileName;
                }
            }
            else
            {
                
            }

            Version version;
            if (Version.TryParse(Documentation.EDMVersion, out version))
            {
                property.SavingVersion = version;
            }
            else
            {
                property.SavingVersion = RecordingProperty.UnknownVersion;

            }
            // The annotation, measurement type and GUID are copied from Documentation as they are.
            property.UserAnnotation = Documentation.UserAnnotation;
            property.MeasurementType = Documentation.MeasurementType;
            property.FileGUID = Documentation.FileGUID;
        }

        /// <summary>
        /// 源文件是数据包时只读取元数据
        /// </summary>
        /// <remarks>成功返回true  否则返回false</remarks>
        /// <param name="recordingPath">数据包路径</param>
        /// <returns></returns>
        public override bool Read(string recordingPath)
        {
          
            // Extensions are compared in lower case, so .TXT or .Csv are refused as well. These
            // formats return false without reading and without setting onReading.
            if (Path.GetExtension(recordingPath).ToLower() == ".txt"
            || Path.GetExtension(recordingPath).ToLower() == ".csv"
            || Path.GetExtension(recordingPath).ToLower() == ".asc"
            || Path.GetExtension(recordingPath).ToLower() == ".dsp")
            {
                return false;
            }
            //开启读取刷新属性
            onReading = true;

           
            // The file is parsed only once per instance. After a success, later calls skip
            // parsing, ignore recordingPath and return true. After a failure bReadOnce stays
            // false, so the next call tries again.
            if (!bReadOnce)
            {

                // reader was bound to this recording in InternalInitialize, so reading fills this
                // object's ODS instance.
                bool isRead = reader.Read(recordingPath);

                if (isRead)
                {
                    // If no signals are loaded yet, this count comes from the submatrix rules in
                    // SignalCount. It sets how many candidate indexes are tried below.
                    int iSignalCount = this.SignalCount;
                    // 3D recording, there are 3 local columns in each submatrix containing header, could not use the 2D recording rules
                    // for creating the channel
                    if (this.Is3DRecording)
                    {
                        // Each 3D index becomes an NVH3DSignal. Invalid ones are dropped without
                        // renumbering, and this path sets no SignalIndex.
                        for (int iCount = 0; iCount < iSignalCount; iCount++)
                        {
                            ISignal tempSignal = new NVH3DSignal(this, (uint)iCount);
                            if ((tempSignal as CommonSignal).isValidSignal)
                            {
                                this.AddSignal(tempSignal);
                            }
                        }
                    }
                    else
                    {
                        // coupleChnIndexList records every candidate index already tried, so no
                        // index is built twice.
                        List<int> coupleChnIndexList = new List<int>();
                        bool isDiscontinuous = false;
                        int signalIndex = 0;
                        for (int iCount = 0; iCount < iSignalCount; iCount++)
                        {
                            isDiscontinuous = false;
                            // Each pass covers the not-yet-tried indexes from iCount to 2 × iCount
                            // + 1. With a count of 3, pass 0 tries 0 and 1, pass 1 tries 2 and 3,
                            // and pass 2 tries 4 and 5. Every index below twice the count is tried
                            // once, in ascending order.
                            int maxChnIndex = iCount * 2 + 1; //当前系列子矩阵所包含最大下标变量
                            // Only pass 0 comes here. Every later iCount was already tried by the
                            // pass before it, so those passes take the else branch.
                            if (!coupleChnIndexList.Contains(iCount))
                            {
                                for (int ichn = iCount; ichn <= maxChnIndex; ichn++)
                                {
                                    try
                                    {
                                        // A signal that fails to build is swallowed, but its index
                                        // is still recorded as tried. Only valid signals take the
                                        // next SignalIndex, so numbering stays dense: if candidate
                                        // 1 is invalid, candidates 0 and 2 get SignalIndex 0 and
                                        // 1.
                                        ISignal tempSignal = new NVHSignal(this, (uint)ichn);
                                        if ((tempSignal as CommonSignal).isValidSignal)
                                        {
                                            (tempSignal as CommonSignal).SignalIndex = (ulong)signalIndex++;
                                            this.AddSignal(tempSignal);
                                        }
                                        else
                                        {
                                            // The flag is set for an invalid candidate, and the
                                            // next pass resets it at its start.
                                            isDiscontinuous = true;
                                        }
                                    }
                                    catch
                                    {
                                        // ignored
                                    }
                                    coupleChnIndexList.Add(ichn); //添加以便在主循环中检查该下标已经检查过了
                                }
                            }
                            else
                            {
                                // isDiscontinuous is reset at the start of every pass and is only
                                // set in the other branch, so here it is always false and this
                                // branch never runs.
                                if (isDiscontinuous) //如果不连续的，从后向前添加外键
                                {
                                    for (int ichn = maxChnIndex; ichn > iCount; ichn--)
                                    {
                                        if (coupleChnIndexList.Contains(ichn))
                                        {
                                        }
                                        else
                                        {
                                            try
                                            {
                                                ISignal tempSignal = new NVHSignal(this, (uint)ichn);
                                                if ((tempSignal as CommonSignal).isValidSignal)
                                                {
                                                    (tempSignal as CommonSignal).SignalIndex = (ulong)signalIndex++;
                                                    this.AddSignal(tempSignal);
                                                }
                                            }
                                            catch
                                            {
                                                // ignored
                                            }
                                            coupleChnIndexList.Add(ichn);//添加以便在主循环中检查该下标已经检查过了
                                        }
                                    }
                                }
                                else //正常添加
                                {
                                    // Later passes land here and add the untried indexes of their
                                    // range in ascending order. Valid ones are numbered after the
                                    // signals already added.
                                    for (int ichn = iCount; ichn <= maxChnIndex; ichn++)
                                    {
                                        if (coupleChnIndexList.Contains(ichn))
                                        {
                                        }
                                        else
                                        {
                                            try
                                            {
                                                ISignal tempSignal = new NVHSignal(this, (uint)ichn);
                                                if ((tempSignal as CommonSignal).isValidSignal)
                                                {
                                                    (tempSignal as CommonSignal).SignalIndex = (ulong)signalIndex++;
                                                    this.AddSignal(tempSignal);
                                                }
                                            }
                                            catch
                                            {
                                                // ignored
                                            }
                                            coupleChnIndexList.Add(ichn);//添加以便在主循环中检查该下标已经检查过了
                                        }
                                    }
                                }
                            }
                        }
                        // Min/max indexes are assigned per data file once all 2D signals exist.
                        // The 3D path skips this step.
                        AssignMinMaxIndex();
                    }

                    // 加载注释信息
                    if (signals != null && signals.Count > 0)
                    {
                        // Annotations are loaded only when at least one signal was created.
                        // Recording-level annotations are skipped for an empty recording.
                        LoadAnnotations();
                    }
                    
                    // 刷新数据包属性
                    this.RefreshRecordingProperty();
                }
                else
                {
                    Type csvNvhRecord = typeof(ODSNVHATFXMLRecording);
                }
                // Remembers whether this read succeeded. That decides whether the next call parses
                // again.
                bReadOnce = isRead;
            }
            //关闭读取刷新属性
            onReading = false;

          
            // Returns the stored flag, so a repeated call after a success reports true without
            // reading again.
            return bReadOnce;
        }

        private void AssignMinMaxIndex()
        {
            if (this.signals != null && this.signals.Count > 0)
            {
                List<string> isfileids = new List<string>(this.ExternalFiles.FileComponents.Count);
                int minMaxIndex = 0;
                // For each external file, the signals whose Y column component refers to that file
                // by identifier, and that still have MinMaxIndex -1, are numbered 0, 1, 2 in
                // signal order. The counter restarts for each file: with A and C in one file and B
                // in another, A and C get 0 and 1 and B gets 0.
                this.ExternalFiles.FileComponents.ForEach((efc) =>
                {
                    foreach (ISignal sig in this.signals)
                    {
                        // The -1 test stops a signal numbered for an earlier file from being
                        // numbered again. The cast assumes every signal here is an NVHSignal.
                        if ((sig.Properties.MinMaxIndex == -1)
                            && (sig as NVHSignal).relatedColumn.ExternalComponent.FilenameURL == efc.Identifier)
                        {
                            sig.Properties.MinMaxIndex = minMaxIndex++;
                        }
                    }
                    minMaxIndex = 0;
                });
            }
        }
        

        /// <summary>
        /// 获取信号的第几帧的长度
        /// </summary>
        /// <param name="signalIndex">信号的索引</param>
        /// <returns>帧长度</returns>
        public override ulong GetSignalFrameCount(int signalIndex)
        {
          
            // The indexer supplies the signal, and a null result gives a frame count of 0.
            ISignal signal = this[signalIndex];
            if (signal != null)
            {
                return signal.FrameCount;
            }
            return 0;
            
        }

        /// <summary>
        /// 获取信号名
        /// </summary>
        /// <param name="signalIndex">信号的索引</param>
        /// <returns>名称</returns>
        public override string GetSignalName(int signalIndex)
        {
          
            ISignal signal = this[signalIndex];
            if (signal != null)
            {
                return signal.Name;
            }
            // Fallback names count from 1, so index 0 gives "UntitledSignal 1".
            return string.Format("UntitledSignal {0}", signalIndex + 1);
          
        }

        /// <summary>
        /// 信号的每帧长度
        /// </summary>
        /// <param name="signalIndex">信号的索引</param>
        /// <returns>长度</returns>
        public override ulong GetSignalFrameSize(int signalIndex)
        {


            ISignal signal = this[signalIndex];
            if (signal != null)
            {
                // The frame size comes from the signal itself. An index with no signal gives 0.
                return signal.FrameSize;
            }
            return 0;
            
        }

        /// <summary>
        /// 信号的维数
        /// </summary>
        /// <param name="signalIndex">信号的索引</param>
        /// <returns>返回信号的维数  0&lt;dimensions&lt;4</returns>
        public override ulong GetSignalDimensionCount(int signalIndex)
        {

          
            ISignal signal = this[signalIndex];
            if (signal != null)
            {
                // The dimension comes from the signal. An index with no signal gives 0, below the
                // documented range.
                return signal.Dimension;
            }
            return 0;
         
        }

        /// <summary>
        /// 获取信号单位
        /// </summary>
        /// <param name="signalIndex">信号的索引</param>
        /// <param name="dimensionIndex">维数的索引 both begin with 0</param>
        /// <returns></returns>
        public override string GetSignalUnit(int signalIndex, int dimensionIndex)
        {
          
            ISignal signal = this[signalIndex];
            if (signal != null)
            {
                // dimensionIndex is passed through to the signal's GetUnit. An index with no
                // signal gives an empty string.
                return signal.GetUnit(dimensionIndex);
            }
            return string.Empty;
           
        }

        #endregion

        #region 公共方法
        public void Write(byte[] dataBuffer, int readSize)
        {
        }

        public void Convert3DBlockRecordingToTimeStream( string destRecordingPath)
        {
            try
            {
                // If the recording is not 3D or no target path is given, the method returns
                // without writing anything.
                if (!Is3DRecording || string.IsNullOrEmpty(destRecordingPath))
                {
                    return;
                }

                string folderPath = Path.GetDirectoryName(destRecordingPath);
                // The target folder is created when missing, so FileStream below can create the
                // data file.
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                //新建的数据包文件
                ODSNVHATFXMLRecording destRecording = new ODSNVHATFXMLRecording();
                ODSNVHATFXMLRecording sourceRecording = this;
                NVHTestEquipment testEquipment = sourceRecording.Measurement.Equipments[0] as NVHTestEquipment;

                // The end time is the destination's begin time plus the source's duration, so a
                // ten-minute source gives a ten-minute destination.
                destRecording.Measurement.MeasurementBegin = sourceRecording.Measurement.MeasurementBegin;
                TimeSpan duration = sourceRecording.Measurement.MeasurementEnd - sourceRecording.Measurement.MeasurementBegin;
                destRecording.Measurement.MeasurementEnd = destRecording.Measurement.MeasurementBegin + duration;

                #region build 源信号
                // Every test equipment of the source is added to the destination measurement in
                // its original order.
                foreach (AoTestEquipmentAbstract ate in sourceRecording.Measurement.Equipments)
                {
                    destRecording.Measurement.AddTestEquipment(ate);
                }

                string airfileName = Path.GetFileNameWithoutExtension(destRecordingPath);
                ExternalFileComponent externalcomponent = new ExternalFileComponent();
                // The identifier External__<name> matches the FilenameURL each stream component
                // gets below. Both take the destination file name without its extension.
                externalcomponent.Identifier = @"External__" + airfileName;
                externalcomponent.FileName = Path.Combine(folderPath, string.Format("{0}.{1}", airfileName, "dat"));
                destRecording.AddExternalComponent(externalcomponent);

                //一个数据包只有一个ODSInstance
                NVHODSInstance airOdsInstance = new NVHODSInstance();
                // From here the destination uses airOdsInstance. Dimensions, units, quantities and
                // submatrices are added to it directly.
                destRecording.ODSInstance = airOdsInstance;
                airOdsInstance.Measurement.MeasurementBegin = this.ODSInstance.Measurement.MeasurementBegin;
                NVHEnvironment nvhEnv = destRecording.Environment as NVHEnvironment;
                // Users are re-created field by field. When the source has no user list, one
                // placeholder user is added instead.
                if (this.ODSInstance.UserGroup.Users != null)
                {
                    foreach (NVHUser nvhUser in this.ODSInstance.UserGroup.Users)
                    {
                        NVHUser user = new NVHUser();
                        user.Name = nvhUser.Name;
                        user.Password = nvhUser.Password;
                        user.MimeType = nvhUser.MimeType;
                        user.Version = nvhUser.Version;
                        user.VersionDate = nvhUser.VersionDate;
                        airOdsInstance.AddUser(user);
                    }
                }
                else
                {
                    NVHUser user = new NVHUser();
                    user.Name = "Unknown User";
                    user.Password = "(N/A)";
                    airOdsInstance.AddUser(user);
                }
                // The test note is carried over from the source environment to the destination's
                // NVH environment.
                nvhEnv.TestNote = (this.Environment as NVHEnvironment).TestNote;
                #region 只导出部分必要的信号与参数信息
                // Source objects are rebuilt through their DSP structs. Each dictionary maps a
                // source Id to the position of its copy, and the units, quantities and measurement
                // quantities find their copies through these maps.
                Dictionary<ulong, int> indexOfPhyDim = new Dictionary<ulong, int>();
                List<AoPhysicalDimension> airphyDims = new List<AoPhysicalDimension>();
                int indexOfOdsInstance = 0;
                foreach (AoPhysicalDimension dim in this.PhyDimensions)
                {

                    AoPhysicalDimension nvhObj = new NVHPhysicalDimension();
                    Common.AoPhysicalDimensionDSP structpd = new Common.AoPhysicalDimensionDSP();
                    dim.ExportToDSPStruct(ref structpd);
                    nvhObj.ImportFormDSPStruct(structpd);
                    airphyDims.Add(nvhObj);
                    indexOfPhyDim[dim.Id] = indexOfOdsInstance;
                    indexOfOdsInstance++;
                }

                Dictionary<ulong, int> indexOfUnit = new Dictionary<ulong, int>();
                List<AoUnit> airunits = new List<AoUnit>();
                bool isSecondUnit = false;
                ulong idOfSecondUnit = 0;
                indexOfOdsInstance = 0;
                foreach (AoUnit unit in this.UnitGroup.Units)
                {
                    AoUnit nvhUnit = new NVHUnit();
                    Common.AoUnitDSP structu = new Common.AoUnitDSP();
                    unit.ExportToDSPStruct(ref structu);
                    nvhUnit.ImportFormDSPStruct(structu);
                    indexOfUnit[unit.Id] = indexOfOdsInstance; //单位在ODS原文件的UnitGroup中的索引
                    // The unit's dimension is pointed by index into the copied dimension list. A
                    // dimension Id missing from the map throws KeyNotFoundException.
                    nvhUnit.PhyDimentionIndex = indexOfPhyDim[unit.PhyDimentionId];
                    airunits.Add(nvhUnit);
                    // Among the time units, the last one in the group sets isSecondUnit and
                    // idOfSecondUnit.
                    if (CommonSignal.IsTimeUnit(nvhUnit.Name))
                    {
                        isSecondUnit = CommonSignal.IsSecondUnit(nvhUnit.Name);
                        idOfSecondUnit = unit.Id;
                    }

                    indexOfOdsInstance++;
                }

                Dictionary<ulong, int> indexOfQuantity = new Dictionary<ulong, int>();
                List<AoQuantity> airquantities = new List<AoQuantity>();
                indexOfOdsInstance = 0;
                foreach (AoQuantity quantity in this.QuantityGroup.Quantities)
                {
                    AoQuantity nvhQuantity = new NVHQuantity();
                    Common.AoQuantityDSP structq = new Common.AoQuantityDSP();
                    quantity.ExportToDSPStruct(ref structq);
                    nvhQuantity.ImportFormDSPStruct(structq);
                    airquantities.Add(nvhQuantity);
                    indexOfQuantity[quantity.Id] = indexOfOdsInstance;

                    indexOfOdsInstance++;
                }

                // When that time unit is not seconds, the well-known time unit replaces it at the
                // same position. The parsed physical dimension replaces its dimension, so the
                // indexes built above still point to the right slots.
                if (!isSecondUnit)
                {
                    AoUnit newSecondUnit = SensitivityController.GetUnit(Common.CommonConstant.WellKnownTime, 0);

                    AoQuantity newSecondQuantity = new NVHQuantity();
                    AoPhysicalDimension newSecondPhyDim = new NVHPhysicalDimension();

                    string quantityName = @"Time";
                    double factor = 1.0;
                    double offset = 0.0;
                    string secondUnitName = newSecondUnit.Name;

                    SensitivityController.ParseUnit(ref secondUnitName, out quantityName, out newSecondPhyDim, out factor, out offset);
                    AoUnit originalSecondUnit = airunits[indexOfUnit[idOfSecondUnit]];
                    airphyDims[originalSecondUnit.PhyDimentionIndex] = newSecondPhyDim;
                    newSecondUnit.PhyDimentionIndex = originalSecondUnit.PhyDimentionIndex;
                    airunits[indexOfUnit[idOfSecondUnit]] = newSecondUnit;

                }

                // Dimensions, units and quantities are added in list order, which keeps the
                // positions stored in the index maps valid in airOdsInstance.
                foreach (AoPhysicalDimension physicalDimension in airphyDims)
                {
                    airOdsInstance.AddPhysicalDimension(physicalDimension);
                }
                foreach (AoUnit unit in airunits)
                {
                    airOdsInstance.AddUnit(unit);
                }
                foreach (AoQuantity quantity in airquantities)
                {
                    airOdsInstance.AddQuantity(quantity);
                }

                Dictionary<string, int> indexOfMeaQuan = new Dictionary<string, int>();
                // Measurement quantities are renamed with the TimeStream_ prefix. Each one is
                // keyed by its source ToString text to its position in the new instance, and a
                // repeated text keeps the later position.
                foreach (AoMeasurementQuantity meaQuantity in this.MeasQuantities)
                {
                    AoMeasurementQuantity nvhMeaQuan = new NVHMeasurementQuantity();
                    Common.AoMesurementQuantityDSP structmeaq = new Common.AoMesurementQuantityDSP();
                    meaQuantity.ExportToDSPStruct(ref structmeaq);
                    nvhMeaQuan.ImportFormDSPStruct(structmeaq);
                    nvhMeaQuan.DataType = meaQuantity.DataType;
                    nvhMeaQuan.UnitIndex = indexOfUnit[meaQuantity.UnitId];
                    nvhMeaQuan.QuantityIndex = indexOfQuantity[meaQuantity.QuantityId];
                    nvhMeaQuan.Name = "TimeStream_" + meaQuantity.Name;
                    airOdsInstance.AddMeasurementQuantity(nvhMeaQuan);
                    indexOfMeaQuan[meaQuantity.ToString()] = airOdsInstance.MeasQuantities.Count - 1;
                }

                Dictionary<string, int> indexOfSubmatrix = new Dictionary<string, int>();
                // Submatrices are copied and keyed by name to their new position. A repeated name
                // keeps the later position.
                foreach (AoSubmatrix submatrix in this.Submatrices)
                {
                    AoSubmatrix nvhSubmatrix = new NVHSubmatrix();
                    Common.AoSubmatrixDSP structm = new Common.AoSubmatrixDSP();
                    submatrix.ExportToDSPStruct(ref structm);
                    nvhSubmatrix.ImportFormDSPStruct(structm);
                    nvhSubmatrix.Measurement = destRecording.Measurement;
                    airOdsInstance.AddSubmatrix(nvhSubmatrix);
                    indexOfSubmatrix[nvhSubmatrix.Name] = airOdsInstance.Submatrices.Count - 1;
                }
                #endregion
                #endregion

                Dictionary<ISignal, AoExternalComponent> signalCmpDic = new Dictionary<ISignal, AoExternalComponent>();
                List<ISignal> validSignalList = new List<ISignal>();
                //创建目标文件
                string timeStreamPath = Path.ChangeExtension(destRecordingPath, Common.CommonConstant.atfxFileDataExt);
                // FileMode.Create truncates an existing file, and FileShare.None keeps other
                // handles out while streaming. Both writers are closed when the using blocks end,
                // also on an exception.
                using (FileStream fileStream = new FileStream(timeStreamPath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (BinaryWriter timeStreamWriter = new BinaryWriter(fileStream))
                {
                    // Counts values written, one per Write call, across all signals. It is only
                    // scaled by the value size when component offsets and lengths are computed.
                    ulong airWronglyWrittenByte = 0;
                    SigExportTemplate template = RecordingManager.Manager.SignalExportTemplate;
                    // The export template decides whether gaps between blocks are filled with
                    // zeros.
                    bool isFill0BetweenBlocks = template.isFill0BetweenBlocksValue;

                    foreach (ISignal signal in Signals)
                    {
                        // Only NVH3DSignal time waveforms are streamed. Every other signal adds
                        // nothing to the destination data.
                        if (!(signal is NVH3DSignal))
                        {
                            continue;
                        }

                        if (!(signal.Type == SignalType.Time && signal.Properties.NvhType == Common._NVHType.TimeWaveform))
                        {
                            continue;
                        }

                        // Marks where this signal's values start in the shared stream, counted in
                        // values.
                        ulong beginByteIndex = airWronglyWrittenByte;
                        Common.TypeSpec type = Common.TypeSpec.DT_FLOAT;
                        AoSubmatrix submatrixx = (signal as NVH3DSignal).submatrix_x;
                        AoSubmatrix submatrixy = (signal as NVH3DSignal).submatrix_y;
                        // Values are written as double only when the source Y column is stored as
                        // double. Otherwise they are written as float.
                        if (submatrixy != null && submatrixy.LocalColumns != null && submatrixy.LocalColumns.Count > 0)
                        {
                            AoExternalComponent component = submatrixy.LocalColumns[0].ExternalComponent;
                            if (component != null && component.ValueType == Common.TypeSpec.DT_DOUBLE)
                            {
                                type = Common.TypeSpec.DT_DOUBLE;
                            }
                        }

                        int frameCount = (int)signal.FrameCount;
                        // sensitivity is the factor of the selected engineering unit for the
                        // signal's first quantity. It scales the x gap before the gap is divided
                        // by xStep.
                        NVHUnit sensitivityEU = SensitivityController.GetSelectedEU(signal.GetQuantity(0));
                        double sensitivity = sensitivityEU.Factor;
                        // lastXOfEnd starts at 0 for each signal. With gap filling on, the first
                        // frame is therefore preceded by zeros covering the span from x = 0 to its
                        // first x.
                        double lastXOfEnd = 0;
                        //计算每一个通道数据长度（如果需要填充空白数据）
                        for (int i = 0; i < frameCount; i++)
                        {
                            // 读取信号数据
                            double[][] frameData = signal.GetFrame(i);
                            // Frames without x or y arrays are skipped, and lastXOfEnd stays
                            // unchanged for them.
                            if (frameData == null || frameData[1] == null || frameData[0] == null)
                                continue;
                            // origin offset in data
                            //判断数据包是否需要填充0

                            double xofBeg = frameData[0][0];
                            //当前所指需要填充的空白数据长
                            if (isFill0BetweenBlocks)
                            {
                                // The gap in samples is the scaled x distance over xStep, minus
                                // one, rounded by adding 0.5 before the cast. With lastXOfEnd 0.5,
                                // xofBeg 1.0, sensitivity 1 and xStep 0.1: 0.5 / 0.1 - 1 + 0.5 =
                                // 4.5, cast to 4 zeros. A result of zero or below writes no zeros.
                                long zeroLength = (long)(((xofBeg - lastXOfEnd) * sensitivity / signal.Properties.xStep) - 1+0.5);
                                if (type == Common.TypeSpec.DT_DOUBLE)
                                {
                                    for (int j = 0; j < zeroLength; j++)
                                    {
                                        timeStreamWriter.Write(0.0);
                                        airWronglyWrittenByte++;
                                    }
                                    for (int j = 0; j < frameData[1].Length; j++)
                                    {
                                        timeStreamWriter.Write(frameData[1][j]);
                                        airWronglyWrittenByte++;
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < zeroLength; j++)
                                    {
                                        timeStreamWriter.Write((float)0.0);
                                        airWronglyWrittenByte++;
                                    }
                                    for (int j = 0; j < frameData[1].Length; j++)
                                    {
                                        timeStreamWriter.Write((float)frameData[1][j]);
                                        airWronglyWrittenByte++;
                                    }
                                }
                            }
                            else
                            {
                                if (type == Common.TypeSpec.DT_DOUBLE)
                                {
                                    for (int j = 0; j < frameData[1].Length; j++)
                                    {
                                        timeStreamWriter.Write(frameData[1][j]);
                                        airWronglyWrittenByte++;
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < frameData[1].Length; j++)
                                    {
                                        timeStreamWriter.Write((float)frameData[1][j]);
                                        airWronglyWrittenByte++;
                                    }
                                }
                            }
                            // The frame's end x is read at the position of the last y value, so
                            // the x array must hold at least as many entries as the y array.
                            lastXOfEnd = frameData[0][frameData[1].Length - 1];
                        }
                        //确保每通道长度与帧长度整除
                        ulong remainder = (airWronglyWrittenByte - beginByteIndex) % signal.FrameSize;
                        if (airWronglyWrittenByte > beginByteIndex && remainder != 0)
                        {
                            for (ulong i = 0, j = signal.FrameSize - remainder; i < j; i++)
                            {
                                if (type == Common.TypeSpec.DT_DOUBLE)
                                {
                                    timeStreamWriter.Write(0.0);
                                }
                                else
                                {
                                    timeStreamWriter.Write((float)(0.0));
                                }
                                airWronglyWrittenByte++;
                            }
                        }

                        AoExternalComponent component0 = new AoExternalComponent();
                        // Offsets and lengths are converted from values to bytes here. 3072 floats
                        // from value 0 give Length 12288 and StartOffset 0, and a second signal
                        // starting at value 3072 gets StartOffset 12288.
                        long sizeOfType = (type == Common.TypeSpec.DT_FLOAT) ? sizeof(float) : sizeof(double);
                        component0.FilenameURL = string.Format(@"External__{0}", Path.GetFileNameWithoutExtension(timeStreamPath));
                        component0.Length = (long)(airWronglyWrittenByte - beginByteIndex) * sizeOfType;
                        component0.ValueType = type;
                        component0.BlockSize = sizeOfType;
                        component0.StartOffset = (long)beginByteIndex * sizeOfType;
                        component0.ValuePerBlock = 1;
                        component0.Description = string.Format("Data of {0}", "timestream_" + signal.Name);
                        // Each streamed signal is paired with its component and joins
                        // validSignalList, in the same order as its data in the stream.
                        signalCmpDic.Add(signal, component0);

                        validSignalList.Add(signal);
                    }
                }

          

                // Two parallel lists hold copies of each signal's X independent column and of its
                // Y dependent column, in validSignalList order.
                List<AoLocalColumn> airLocalColumns0 = new List<AoLocalColumn>(validSignalList.Count);
                List<AoLocalColumn> airLocalColumns1 = new List<AoLocalColumn>(validSignalList.Count);
                foreach (ISignal signal in validSignalList)
                {
                    NVH3DSignal signal3d = signal as NVH3DSignal;
                    AoLocalColumn lc_0_0 = signal3d.submatrix_x.GetIndependentColumn();
                    AoLocalColumn lc_0_1 = new NVHLocalColumn();
                    if (lc_0_0 != null)
                    {
                        Common.AoLocalColumnDSP tempStruct = new Common.AoLocalColumnDSP();
                        double[] GenerationParameters = lc_0_0.GenerationParameters;
                        // Generation parameters shorter than the struct's array are padded with
                        // zeros for the export. The original array is put back on the source
                        // column right after.
                        if (lc_0_0.GenerationParameters.Length < tempStruct.GenerationParameters.Length)
                        {
                            double[] newGenerationParameters = new double[tempStruct.GenerationParameters.Length];
                            lc_0_0.GenerationParameters.CopyTo(newGenerationParameters, 0);
                            lc_0_0.GenerationParameters = newGenerationParameters;
                        }
                        lc_0_0.ExportToDSPStruct(ref tempStruct);
                        lc_0_0.GenerationParameters = GenerationParameters;
                        lc_0_1.ImportFormDSPStruct(tempStruct);

                        // The copy finds its submatrix and quantity through the name and ToString
                        // maps built above, not through object references.
                        lc_0_1.SubmatrixIndex = indexOfSubmatrix[lc_0_0.Submatrix.Name];
                        lc_0_1.MeasurementQuantityIndex = indexOfMeaQuan[lc_0_0.MeasurementQuantity.ToString()];
                        lc_0_1.GenerationParameters = lc_0_0.GenerationParameters;
                        (lc_0_1 as ASAM.ODS.NVH.NVHLocalColumn).AxisType = Common.NVHAxisType.AT_None;
                        airLocalColumns0.Add(lc_0_1);
                    }
                    AoLocalColumn lc_1_0 = signal3d.submatrix_y.GetAnyDependentColumn();
                    AoLocalColumn lc_1_1 = new NVHLocalColumn();
                    if (lc_1_0 != null)
                    {
                        Common.AoLocalColumnDSP tempStruct = new Common.AoLocalColumnDSP();
                        lc_1_0.ExportToDSPStruct(ref tempStruct);
                        lc_1_1.ImportFormDSPStruct(tempStruct);

                        lc_1_1.SubmatrixIndex = indexOfSubmatrix[lc_1_0.Submatrix.Name];
                        lc_1_1.MeasurementQuantityIndex = indexOfMeaQuan[lc_1_0.MeasurementQuantity.ToString()];
                        lc_1_1.GenerationParameters = lc_1_0.GenerationParameters;
                        (lc_1_1 as ASAM.ODS.NVH.NVHLocalColumn).AxisType = Common.NVHAxisType.AT_Y;
                        airLocalColumns1.Add(lc_1_1);
                    }

                    // The copied X and Y submatrices are looked up by the indexes just assigned to
                    // the columns.
                    AoSubmatrix airSubMatrix = airOdsInstance.Submatrices[lc_0_1.SubmatrixIndex];
                    AoSubmatrix airSubMatrix1 = airOdsInstance.Submatrices[lc_1_1.SubmatrixIndex];
                    AoMeasurementQuantity airMeaQuan = airOdsInstance.MeasQuantities[lc_1_1.MeasurementQuantityIndex];
                    airMeaQuan.Name = "TimeStream_" + signal3d.Name;

                    lc_0_1.MeasurementQuantity = airOdsInstance.MeasQuantities[lc_0_1.MeasurementQuantityIndex];
                    // Quantity data types are aligned with the columns' raw data types, so each
                    // quantity matches the values actually stored.
                    if (lc_0_1.MeasurementQuantity.DataType != lc_0_1.RawDataType)
                    {
                        lc_0_1.MeasurementQuantity.DataType = lc_0_1.RawDataType;
                    }
                    if (airMeaQuan.DataType != lc_1_1.RawDataType)
                    {
                        airMeaQuan.DataType = lc_1_1.RawDataType;
                    }

                    lc_1_1.Name = "Data_of_" + airSubMatrix1.Name;
                    lc_1_1.MeasurementQuantity = airMeaQuan;
                    lc_1_1.ExternalComponent = signalCmpDic[signal];
                    airSubMatrix1.AddLocalColumns(lc_1_1);
                    // FrameCount and NumberOfRows are derived from the component, in values.
                    // Length 12288 / BlockSize 4 gives 3072 rows, and / FrameSize 1024 gives 3
                    // frames; a FrameSize of 0 counts as 1. The X submatrix takes the same counts.
                    airSubMatrix1.FrameCount = signalCmpDic[signal].Length / signalCmpDic[signal].BlockSize / (long)(signal3d.FrameSize == 0 ? 1 : signal3d.FrameSize);
                    airSubMatrix1.NumberOfRows = signalCmpDic[signal].Length / signalCmpDic[signal].BlockSize;
                    airSubMatrix.FrameCount = airSubMatrix1.FrameCount;
                    airSubMatrix.NumberOfRows = airSubMatrix1.NumberOfRows;

                    Common._NVHType airStreamType = Common._NVHType.unknown;
                    // With type unknown, octave 0 and is3D false, the quantity's MimeType becomes
                    // the 2D streamed type.
                    AssignMeaQuanMimeTypeString(airMeaQuan, airStreamType, 0, false);

                    // The source Y quantity's parameter set is copied through its DSP struct and
                    // attached to the renamed quantity.
                    NVHParameterSet nvhPattern = new NVHParameterSet();
                    AoParameterSet sourcePattern = signal3d.submatrix_y.LocalColumns[0].MeasurementQuantity.ParameterSet;
                    Common.AoParamSetDSP tempP = new Common.AoParamSetDSP();
                    sourcePattern.ExportToDSPStruct(ref tempP);
                    nvhPattern.ImportFormDSPStruct(tempP);
                    airOdsInstance.AddParameterSet(nvhPattern);
                    nvhPattern.MeaQuantity = airMeaQuan;
                }

                Dictionary<string, AoLocalColumn> airLC = new Dictionary<string, AoLocalColumn>();
                Dictionary<string, AoSubmatrix> airNewSubmatrix = new Dictionary<string, AoSubmatrix>();
                int index = 0;
                List<ISignal> tempList = new List<ISignal>();
                // Signals are grouped by rows per frame and X quantity index, with key text such
                // as "1024,5". The first signal of each key supplies the independent column and is
                // stored in tempList. Submatrices with no frames are skipped before the division.
                foreach (AoLocalColumn lc in airLocalColumns0)
                {
                    int submatrixIndex = lc.SubmatrixIndex;
                    int meaquanIndex = lc.MeasurementQuantityIndex;
                    AoSubmatrix submatrix = airOdsInstance.Submatrices[submatrixIndex];
                    if (submatrix.FrameCount == 0)
                    {
                        index++;
                        continue;
                    }
                    string key = string.Format("{0},{1}", submatrix.NumberOfRows / submatrix.FrameCount, meaquanIndex);
                    if (!airLC.ContainsKey(key))
                    {
                        airLC[key] = lc;
                        tempList.Add(validSignalList[index]);
                    }
                    index++;
                }

                index = 0;
                // For each group a new submatrix gets the group's X column. It then takes every Y
                // column from a submatrix with frames whose signal type equals the type of the
                // group's first signal.
                foreach (string key in airLC.Keys)
                {
                    AoLocalColumn lc = airLC[key];
                    AoSubmatrix airOldSubMatrix = airOdsInstance.Submatrices[lc.SubmatrixIndex];

                    NVHSubmatrix nvhNewSubmatrix = new NVHSubmatrix();
                    nvhNewSubmatrix.Measurement = destRecording.Measurement;
                    nvhNewSubmatrix.NumberOfRows = airOldSubMatrix.NumberOfRows;
                    nvhNewSubmatrix.FrameCount = airOldSubMatrix.FrameCount;
                    nvhNewSubmatrix.AddLocalColumns(lc); //add independent lc

                    ISignal signal = tempList[index];
                    index++;
                    int lc_1Index = 0;
                    foreach (AoLocalColumn lc1 in airLocalColumns1)
                    {
                        int submatrixIndex = lc1.SubmatrixIndex;
                        AoSubmatrix submatrix = airOdsInstance.Submatrices[submatrixIndex];
                        if (submatrix.FrameCount == 0)
                        {
                            lc_1Index++;
                            continue;
                        }

                        // When frame lengths differ, the old X submatrix's counts are overwritten
                        // with the Y submatrix's. The new submatrix has already copied the earlier
                        // counts.
                        if (airOldSubMatrix.NumberOfRows / airOldSubMatrix.FrameCount != submatrix.NumberOfRows / submatrix.FrameCount)
                        {
                            airOldSubMatrix.NumberOfRows = submatrix.NumberOfRows;
                            airOldSubMatrix.FrameCount = submatrix.FrameCount;
                        }

                        ISignal signal1 = validSignalList[lc_1Index];
                        if (signal1.Type == signal.Type)
                            nvhNewSubmatrix.AddLocalColumns(lc1);

                        lc_1Index++;


                    }
                    airNewSubmatrix[key] = nvhNewSubmatrix;
                }

                // Only groups with at least one Y column become submatrices of the destination
                // measurement. A group left with only its X column is dropped, and its quantity is
                // listed in validMQ as one to leave out.
                destRecording.Measurement.Submatrices.Clear();
                List<AoMeasurementQuantity> validMQ = new List<AoMeasurementQuantity>();
                foreach (AoSubmatrix item in airNewSubmatrix.Values)
                {
                    if (item.LocalColumns.Count > 1)
                    {
                        destRecording.Measurement.Submatrices.Add(item);
                    }
                    else if (item.LocalColumns.Count == 1)
                    {
                        validMQ.Add(item.LocalColumns[0].MeasurementQuantity);
                    }
                }
                List<AoMeasurementQuantity> validMQ2 = new List<AoMeasurementQuantity>();
                // validMQ2 collects the quantities to keep: first the X quantities of the kept
                // groups, then every quantity referenced by a column of a kept submatrix.
                foreach (string key in airLC.Keys)
                {
                    AoLocalColumn lc = airLC[key];
                    AoMeasurementQuantity quantity = destRecording.Measurement.MeasurementQuantities[lc.MeasurementQuantityIndex];
                    if (!validMQ.Contains(quantity))
                    {
                        validMQ2.Add(quantity);
                    }
                }

                // link the local columns of submatrices holding more than one channel to their measurement quantities
                foreach (string key in airNewSubmatrix.Keys)
                {
                    AoSubmatrix submatrix = airNewSubmatrix[key];
                    if (submatrix.LocalColumns.Count == 1)
                    {
                        continue;
                    }

                    foreach (AoLocalColumn independentColumn in submatrix.LocalColumns)
                    {
                        AoMeasurementQuantity meaQuantity = independentColumn.MeasurementQuantity;
                        if (meaQuantity == null)
                        {
                            continue;
                        }
                      
                        // Each column of a kept submatrix is registered on its quantity, which
                        // connects quantity and column in both directions.
                        meaQuantity.AddLocalColumns(independentColumn);
                        if (!validMQ2.Contains(meaQuantity))
                        {
                            validMQ2.Add(meaQuantity);
                        }
                    }

                }

                List<AoMeasurementQuantity> invalidMeasurementQuantities = new List<AoMeasurementQuantity>();
                // Quantities not listed in validMQ2 are removed together with their parameter
                // sets, after the enumeration has finished.
                foreach (AoMeasurementQuantity AoMeasurementQuantity in destRecording.MeasQuantities)
                {
                    if (!validMQ2.Contains(AoMeasurementQuantity))
                    {
                        invalidMeasurementQuantities.Add(AoMeasurementQuantity);
                    }
                }
                foreach (AoMeasurementQuantity AoMeasurementQuantity in invalidMeasurementQuantities)
                {
                    airOdsInstance.ParamSets.Remove(AoMeasurementQuantity.ParameterSet);
                    destRecording.MeasQuantities.Remove(AoMeasurementQuantity);
                }

                List<AoParameterSet> paramsetremove = new List<AoParameterSet>();
                // Any parameter set not owned by a kept quantity is removed, including sets copied
                // for signals whose group was dropped.
                foreach (AoParameterSet item in destRecording.ParamSets)
                {
                    bool isvalidparam = false;
                    foreach (AoMeasurementQuantity item2 in validMQ2)
                    {
                        if (item2.ParameterSet == null)
                            continue;
                        if (item2.ParameterSet == item)
                        {
                            isvalidparam = true;
                            break;
                        }
                    }
                    if (!isvalidparam)
                    {
                        paramsetremove.Add(item);
                    }
                }
                foreach (AoParameterSet item in paramsetremove)
                {
                    airOdsInstance.ParamSets.Remove(item);
                }

                List<AoPhysicalDimension> invalidPhyDims = new List<AoPhysicalDimension>();
                // A physical dimension without units either adopts the first unit that points to
                // it or is removed. Dimensions that no unit references therefore don't reach the
                // written file.
                foreach (AoPhysicalDimension dim in airOdsInstance.PhyDimensions)
                {
                    if (dim.Units.Count == 0)
                    {
                        // isFound stays true when no unit refers to the dimension, and that is the
                        // case that marks the dimension for removal.
                        bool isFound = true;
                        foreach (AoUnit unit in airOdsInstance.UnitGroup.Units)
                        {
                            if (unit.PhysDimention.Id == dim.Id)
                            {
                                dim.AddUnits(unit);
                                isFound = false;
                                break;
                            }
                        }
                        if (isFound)
                        {
                            invalidPhyDims.Add(dim);
                        }
                    }
                }

                foreach (AoPhysicalDimension dim in invalidPhyDims)
                {
                    airOdsInstance.PhyDimensions.Remove(dim);
                }
                invalidPhyDims.Clear();
                // Writes the destination recording. The stream data file was completed and closed
                // before this point.
                destRecording.Write(destRecordingPath);
                destRecording = null;
            }
            catch (Exception ex)
            {
                // Exceptions reach the caller unchanged, with their stack trace. The data file may
                // already be partly written at that point.
                throw;
            }
        }

        /// <summary>
        /// 根据度量通道的一些名称添加MimeType
        /// </summary>
        /// <param name="meaq">测量通道</param>
        /// <param name="type">信号类型</param>
        /// <param name="octaveType">倍频程类型</param>
        /// <param name="is3D">是否三维信号</param>
        private void AssignMeaQuanMimeTypeString(AoMeasurementQuantity meaq, Common._NVHType type, int octaveType, bool is3D)
        {
            // An octave type above zero takes precedence over the NVH type. is3D then only chooses
            // between the 2D and 3D octave strings.
            if (octaveType > 0)
            {
                if (is3D)
                {
                    meaq.MimeType = "application/x-asam.aomeasurementquantity.octavespectrum3D";
                }
                else
                {
                    meaq.MimeType = "application/x-asam.aomeasurementquantity.octavespectrum";
                }
                return;
            }
            #region 为不一样的MeaQuan分配不一样字符串
            // Types not listed in this switch leave MimeType as it was.
            switch (type)
            {
                // unknown has no body of its own and falls through to TimeWaveform, so both map to
                // the streamed types.
                case Common._NVHType.unknown:

                case Common._NVHType.TimeWaveform:
                    if (is3D)
                    {
                        meaq.MimeType = "application/x-asam.aomeasurementquantity.streamed3D";
                    }
                    else
                    {
                        meaq.MimeType = "application/x-asam.aomeasurementquantity.streamed";
                    }
                    break;
                // Spectrum, FFT, order, SPL and 2D CPB types map to the plain spectrum MIME types.
                case Common._NVHType.Spectrum:
                case Common._NVHType.FFT:
                case Common._NVHType.RPMOrder:
                case Common._NVHType.ARPMOrder:
                case Common._NVHType.SPL:
                case Common._NVHType.CPB2D:
                    
                        if (is3D)
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.spectrum3D";
                        }
                        else
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.spectrum";
                        }
                    break;
                // The cross, transfer, coherence, filter, correlation, 3D CPB, moving source and
                // GD types map to the referenced spectrum MIME types.
                case Common._NVHType.CrossPower:
                case Common._NVHType.FrequencyResponseFunction:
                case Common._NVHType.TransferPath:
                case Common._NVHType.Coherence:
                case Common._NVHType.Filter:
                case Common._NVHType.IOTF:
                case Common._NVHType.Correlation:
                case Common._NVHType.CPB3D:
                case Common._NVHType.MovingSource:
                case Common._NVHType.GD:
                        if (is3D)
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.referencedspectrum3D";
                        }
                        else
                        {
                            meaq.MimeType = "application/x-asam.aomeasurementquantity.referencedspectrum";
                        }
                    break;
            }
            #endregion
        }

        #endregion
    }
}
