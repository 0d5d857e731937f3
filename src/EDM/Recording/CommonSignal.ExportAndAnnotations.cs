/*
 * Writes one signal's frames into a binary .dat file and then an ATFX description through the ODS
 * NVH model, with progress and cancellation passed through a caller-supplied status object. The
 * signal's pieces share state: Export stores the status delegate and object in fields for the
 * frame loop, annotationItems is created on first use, and frame requests from subclasses are
 * scaled in place by Properties.scaleFactor. Other parts build two-row complex arrays from pairs
 * of component arrays and raise name, property, frame-request and disposal events. Octave-band
 * frequencies are mapped between the parallel 80-entry tables OctaveDataBase24 and OctaveRealFreq,
 * with each value scaled by a power-of-ten multiplier.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using ASAM.ODS;
using ASAM.ODS.ATFXML;
using ASAM.ODS.BaseModel;
using ASAM.ODS.NVH;
using EDM.RecordingInterface;


namespace EDM.Recording
{
    public abstract partial class CommonSignal : ISignal, IDisplayName, IAnnotatable, IDisposable
    {

        #region CommonSignal Objects members

        /// <summary>
        /// Called by exporter when export specific recording
        /// </summary>
        /// <param name="type">Destination file type</param>
        /// <param name="savePath">Exported file path</param>
        /// <returns>Export successed except exceptions or false</returns>
        public abstract bool Export(RecordingType type, string savePath); 
        
        
        /// <summary>
        /// Called by exporter when export specific recording
        /// </summary>
        /// <param name="type">The file type that the data will be save as</param>
        /// <param name="savePath">Exported file path</param>
        /// <param name="delStatus"></param>
        /// <param name="status"></param>
        /// <returns>导出成功为true，否则为false</returns>
        public virtual bool Export(RecordingType type, string savePath,Action<ExportStatus> delStatus,ExportStatus status)
        {
            // Only ATFX is handled here; any other type returns false before anything is written.
            // The delegate and status are kept in fields so the frame loop below can report
            // progress through them.
            if (type != RecordingType.ATFX) return false;
            delExportStatus = delStatus;
            exportStatus = status;
            //Create file
            string directoryName = Path.GetDirectoryName(savePath);
            string fileName = Path.GetFileNameWithoutExtension(savePath);
            // The binary data goes beside the ATFX file under the same name, so a save path ending
            // in run.atfx writes run.dat in that folder.
            string datFilePath = Path.ChangeExtension(savePath, "dat");
            //初始化ODSNVHATFXMLRecording对象，并填充属性
            ODSNVHATFXMLRecording sampleModel = new ODSNVHATFXMLRecording();
            ODSNVHATFXMLRecording trBase=this.Recording as ODSNVHATFXMLRecording;
            // A signal with no ATFX source recording takes its start from the signal properties
            // and its end from the duration. For example, a duration of 12.5 gives an end 12.5
            // seconds after GeneratedTime, and a fresh empty test equipment is added.
            if (trBase == null)
            {
                sampleModel.Measurement.MeasurementBegin = (DateTime)this.Properties.GeneratedTime;
                TimeSpan span = TimeSpan.FromSeconds(this.Properties.duration);
                sampleModel.Measurement.MeasurementEnd = sampleModel.Measurement.MeasurementBegin + span;
                NVHTestEquipment testEquipment=new NVHTestEquipment();
                sampleModel.Measurement.AddTestEquipment(testEquipment);
            }
            else
            {
                NVHTestEquipment equipment=trBase.Measurement.Equipments[0] as NVHTestEquipment;
                sampleModel.Measurement.MeasurementBegin = trBase.Measurement.MeasurementBegin;
                // The span between the source begin and end is reused, so the exported measurement
                // keeps the source length.
                TimeSpan span = trBase.Measurement.MeasurementEnd-trBase.Measurement.MeasurementBegin;
                sampleModel.Measurement.MeasurementEnd = sampleModel.Measurement.MeasurementBegin + span;
                // Every equipment entry of the source measurement is attached to the new model in
                // its original order.
                foreach (AoTestEquipmentAbstract item in trBase.Measurement.Equipments)
                {
                    sampleModel.Measurement.AddTestEquipment(item);
                }
            }
            bool bFlag = false;
            //开写主数据
            using (FileStream fileStream = new FileStream(datFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // FileMode.Create truncates any existing .dat file. The nested using blocks close
                // the writer and stream on every exit, including the early return on cancel.
                using (BinaryWriter bw = new BinaryWriter(fileStream))
                {
                    //对ODSNVHATFXMLRecording进行填充
                    //--add external component
                    ExternalFileComponent efc = new ExternalFileComponent();
                    efc.Identifier = "External__" + fileName;
                    // The external component names the same .dat path that the stream above is
                    // writing, so the ATFX output refers to this data file.
                    efc.FileName = Path.Combine(directoryName, string.Format("{0}.{1}", fileName, "dat"));
                    sampleModel.AddExternalComponent(efc);
                    //--add instance
                    NVHODSInstance odsInstance = new NVHODSInstance();
                    sampleModel.ODSInstance = odsInstance;
                    // The instance begin is stamped with the current clock at export time,
                    // separate from the measurement begin set above.
                    odsInstance.Measurement.MeasurementBegin = System.DateTime.Now;
                    //--add user
                    NVHEnvironment env = sampleModel.Environment as NVHEnvironment;
                    NVHUser user = new NVHUser();
                    user.Name = "Unknown User";
                    user.Password = "(N/A)";
                    odsInstance.AddUser(user);
                    env.TestNote = "From "+"Unknown User";
                    //写主数据
                    long offset = 0;
                    int num = (int)FrameCount;
                    bw.Seek((int)offset, SeekOrigin.Begin);
                    
                    // FrameSize is the number of measurement points in one frame. It advances
                    // offset once per written frame.
                    int memberCount = (int)FrameSize;//一帧里面的测量点数

                    for (int i = 0; i < num; i++)
                    {

                        // Only row 1 of each frame is written; row 0 of the returned array is not
                        // stored in the .dat file.
                        double[][] frame = GetFrame(i);

                        if (frame != null)
                        {
                            foreach (double value in frame[1])
                            {
                                // BinaryWriter writes each double as 8 bytes, so a 1024-value row
                                // adds 8192 bytes to the file.
                                bw.Write(value);
                            }
                            // Null frames add nothing to the file and do not advance offset. With
                            // 3 non-null frames and FrameSize 1024, offset ends at 3072. That
                            // equals the number of values written only while every row 1 holds
                            // FrameSize entries.
                            offset += memberCount;
                        }
                        frame = null;
                        
                        if (exportStatus!=null)
                        {
                            // A cancel returns false at once. The .dat file written so far is
                            // closed and left in place, and the ATFX file is not written.
                            if (exportStatus.IsCancelRequired)
                            {
                                return false;
                            }
                            exportStatus.CurrentExportDestFileName = savePath;
                            exportStatus.ExportInformation = string.Format(
                                "ExportRecordingData {0}-{1}", i + 1, num);
                            // The percent counts completed frames, so frame index 0 of 4 reports
                            // 25 and the last frame reports 100.
                            exportStatus.Percent = (int)((i + 1) * 100.0f / num);
                            delExportStatus(exportStatus);
                        }
                    }

                    // A fresh NVHSignal gets this signal's frame size, a copy of its properties
                    // and its complex flag, with isComplexDataChecked set so it is not probed
                    // again. That object, not this one, is handed to AddODSElementsFromSignal.
                    NVHSignal dupNVHSignal=new NVHSignal();
                    dupNVHSignal.FrameSize = this.FrameSize;
                    dupNVHSignal.CopyProperties(this.sigProperties);
                    dupNVHSignal.isComplexDataChecked = true;
                    dupNVHSignal.isComplexData = this.IsComplexData;
                    long orgRelation = 0;
                    // Channel sensitivities are passed on only when the owning recording is an
                    // ODSRecording; otherwise null goes through.
                    List<ChannelSensitivity> sensitivities =
                        this.Recording != null && this.Recording is ODSRecording
                            ? (this.Recording as ODSRecording).ChnSensitivities
                            : null;
                    // This call runs while the .dat stream is still open. It receives offset as
                    // the count of measurement points written, and orgRelation is passed by
                    // reference for it to update.
                    AddODSElementsFromSignal(sampleModel,odsInstance,dupNVHSignal, sensitivities, offset, ref orgRelation);//add odsElements
                }


            }
            // The ATFX description is written only after the .dat file has been closed. The value
            // returned by Export is the result of this write.
            bool bRet = sampleModel.Write(savePath);
            // The final status report goes out once, after the ATFX write, through the same
            // delegate used for progress.
            if (exportStatus != null)
            {
                exportStatus.IsExportSuccessed = !bFlag;
                exportStatus.ExportInformation = "Recording_ExportSuccess";
                delExportStatus(exportStatus);
            }
            
            
            return bRet;
        }
        

        #region 当子通道为某一特殊子通道时，需要特殊处理 如 压缩信号，复合信号的内存信号，表格，特征。。。

        /// <summary>
        /// 将特殊通道的信息作为node 追加到node节点后面
        /// 子通道必须重写此方法
        /// </summary>
        /// <param name="node">需要添加信息的xmlNode</param>
        public virtual void SaveSignalInfoToXML(XmlNode node)
        {
            
        }
        #endregion

        #endregion
        
        #region ISignal Members

        /// <summary>
        /// 把两个泛型成分合成一个复数的double矩阵
        /// </summary>
        /// <typeparam name="T">泛型成分类型（无所谓）</typeparam>
        /// <param name="memA">泛型成分列A</param>
        /// <param name="memB">泛型成分列B</param>
        /// <param name="comb">两个成分的组合方式</param>
        /// <param name="Punit">如果输出的两个成分均为复数，设置复数成分的相位单位，否则不考虑</param>
        /// <returns>out[0][·]为真实值，out[1][·]为虚值</returns>
        public T[][] ProduceComplexMember<T>(T[] memA, T[] memB, ComplexDataCombination comb, PhaseUnit Punit)
        {
            // Each combination goes to its own helper. An unknown combination returns null, and so
            // does any helper on failure.
            switch (comb)
            {
                case ComplexDataCombination.RealImage: return ComplexFromRealImage<T>(memA, memB, Punit);
                case ComplexDataCombination.AmplitudePhase: return ComplexFromAmplitudePhase<T>(memA, memB, Punit);
                case ComplexDataCombination.RealAmplitude: return ComplexFromRealAmplitude<T>(memA, memB, Punit);
                case ComplexDataCombination.RealPhase: return ComplexFromRealPhase<T>(memA, memB, Punit);
                case ComplexDataCombination.ImageAmplitude: return ComplexFromImageAmplitude<T>(memA, memB, Punit);
                case ComplexDataCombination.ImagePhase: return ComplexFromImagePhase<T>(memA, memB, Punit);
                default: return null;
            }
        }
        /// <summary>
        /// 通过实数和虚数合成一个复数成分矩阵
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reals"></param>
        /// <param name="images"></param>
        /// <param name="outPhaseUnit"></param>
        /// <returns></returns>
        private T[][] ComplexFromRealImage<T>(T[] reals, T[] images, PhaseUnit outPhaseUnit)
        {
            // A length mismatch returns null. A null array throws from .Length, because that check
            // sits outside the try.
            if (reals.Length != images.Length) return null;
            int len = reals.Length;
            double[][] outD = new double[2][] { new double[len], new double[len] };
            double aFactor = 1;
            // The phase is computed in radians and multiplied by 180/π only when degrees are
            // requested.
            if (outPhaseUnit == PhaseUnit.Degree) aFactor = 180.0 / Math.PI;
            double real = 0;
            double image = 0;
            try
            {
                for (int i = 0; i < len; i++)
                {
                    real = (double)Convert.ChangeType(reals[i], typeof(double), CultureInfo.InvariantCulture);
                    image = (double)Convert.ChangeType(images[i], typeof(double), CultureInfo.InvariantCulture);
                    // Row 0 receives the magnitude and row 1 the angle. For example, real 3 and
                    // imaginary 4 give 5 and Atan2(4, 3) = 0.9273 rad, or 53.13 degrees.
                    outD[0][i] = Math.Sqrt(Math.Pow(real, 2) + Math.Pow(image, 2));
                    outD[1][i] = Math.Atan2(image, real) * aFactor;
                }
            }
            catch (Exception)
            {
                // Any element that Convert.ChangeType cannot turn into a double discards the whole
                // result.
                return null;
            }
            // The rows are built as double[][], so the cast yields the array only when T is
            // double; for any other T the method returns null.
            return outD as T[][];
        }
        /// <summary>
        /// 通过复合极坐标得到复数矩阵
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="amplitudes"></param>
        /// <param name="phases"></param>
        /// <param name="inPhaseUnit"></param>
        /// <returns></returns>
        private T[][] ComplexFromAmplitudePhase<T>(T[] amplitudes, T[] phases, PhaseUnit inPhaseUnit)
        {
            if (amplitudes.Length != phases.Length) return null;
            int len = amplitudes.Length;
            double[][] outD = new double[2][] { new double[len], new double[len] };
            double aFactor = 1;
            // Here the phase unit describes the input, so degree inputs are converted to radians
            // before Cos and Sin.
            if (inPhaseUnit == PhaseUnit.Degree) aFactor = Math.PI / 180.0;
            double amp = 0;
            double pha = 0;
            try
            {
                for (int i = 0; i < len; i++)
                {
                    amp = (double)Convert.ChangeType(amplitudes[i], typeof(double), CultureInfo.InvariantCulture);
                    pha = (double)Convert.ChangeType(phases[i], typeof(double), CultureInfo.InvariantCulture) * aFactor;
                    // Row 0 receives the real part and row 1 the imaginary part. For example,
                    // amplitude 2 at 60 degrees gives 1 and 1.732.
                    outD[0][i] = Math.Cos(pha) * amp;
                    outD[1][i] = Math.Sin(pha) * amp;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return outD as T[][];
        }
        /// <summary>
        /// 通过实数和幅值形成复数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reals"></param>
        /// <param name="amplitudes"></param>
        /// <param name="outPhaseUnit"></param>
        /// <returns></returns>
        private T[][] ComplexFromRealAmplitude<T>(T[] reals, T[] amplitudes, PhaseUnit outPhaseUnit)
        {
            if (reals.Length != amplitudes.Length) return null;
            int len = reals.Length;
            double[][] outD = new double[2][] { new double[len], new double[len] };
            double aFactor = 1;
            if (outPhaseUnit == PhaseUnit.Degree) aFactor = 180.0 / Math.PI;
            double real = 0;
            double amp = 0;
            try
            {
                for (int i = 0; i < len; i++)
                {
                    real = (double)Convert.ChangeType(reals[i], typeof(double), CultureInfo.InvariantCulture);
                    amp = (double)Convert.ChangeType(amplitudes[i], typeof(double), CultureInfo.InvariantCulture);
                    // Math.Acos returns an angle in [0, π], so the imaginary result is never
                    // negative. A ratio outside [-1, 1], including one divided by a zero
                    // amplitude, yields NaN rather than an exception. For example, real 3 and
                    // amplitude 5 give an angle of 0.9273 rad in row 0 and 4 in row 1.
                    double angle = Math.Acos(real / amp);
                    outD[0][i] = angle * aFactor;
                    outD[1][i] = amp * Math.Sin(angle);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return outD as T[][];
        }
        /// <summary>
        /// 通过实数和相角合成复数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reals"></param>
        /// <param name="phases"></param>
        /// <param name="inPhaseUnit"></param>
        /// <returns></returns>
        private T[][] ComplexFromRealPhase<T>(T[] reals, T[] phases, PhaseUnit inPhaseUnit)
        {
            if (reals.Length != phases.Length) return null;
            int len = reals.Length;
            double[][] outD = new double[2][] { new double[len], new double[len] };
            double aFactor = 1;
            if (inPhaseUnit == PhaseUnit.Degree) aFactor = Math.PI / 180.0;
            double real = 0;
            double pha = 0;
            try
            {
                for (int i = 0; i < len; i++)
                {
                    real = (double)Convert.ChangeType(reals[i], typeof(double), CultureInfo.InvariantCulture);
                    pha = (double)Convert.ChangeType(phases[i], typeof(double), CultureInfo.InvariantCulture) * aFactor;
                    // Row 0 receives real·tan(phase), which is the imaginary part, and row 1
                    // receives real/cos(phase), which is the amplitude. For example, real 3 at
                    // 53.13 degrees gives 4 and 5. A phase of 90 degrees gives huge values, not an
                    // exception.
                    outD[0][i] = real * Math.Tan(pha);
                    outD[1][i] = real / Math.Cos(pha);
                }
            }
            catch (Exception)
            {
                return null;
            }

            return outD as T[][];
        }
        /// <summary>
        /// 通过虚数和幅值合成复数矩阵
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="images"></param>
        /// <param name="amplitudes"></param>
        /// <param name="outPhaseUnit"></param>
        /// <returns></returns>
        private T[][] ComplexFromImageAmplitude<T>(T[] images, T[] amplitudes, PhaseUnit outPhaseUnit)
        {
            if (images.Length != amplitudes.Length) return null;
            int len = images.Length;
            double[][] outD = new double[2][] { new double[len], new double[len] };
            double aFactor = 1;
            if (outPhaseUnit == PhaseUnit.Degree) aFactor = 180.0 / Math.PI;
            double image = 0;
            double amp = 0;
            try
            {
                for (int i = 0; i < len; i++)
                {
                    image = (double)Convert.ChangeType(images[i], typeof(double), CultureInfo.InvariantCulture);
                    amp = (double)Convert.ChangeType(amplitudes[i], typeof(double), CultureInfo.InvariantCulture);
                    // Math.Asin limits the angle to [-π/2, π/2], so the real result in row 1 is
                    // never negative. For example, imaginary 4 and amplitude 5 give 0.9273 rad and
                    // 3.
                    double angle = Math.Asin(image / amp);
                    outD[0][i] = angle * aFactor;
                    outD[1][i] = amp * Math.Cos(angle);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return outD as T[][];
        }

        /// <summary>
        /// Takes an imaginary part and a phase, with the phase in inPhaseUnit. Row 0 receives the
        /// real part and row 1 the amplitude.
        /// </summary>
        private T[][] ComplexFromImagePhase<T>(T[] images, T[] phases, PhaseUnit inPhaseUnit)
        {
            if (images.Length != phases.Length) return null;
            int len = images.Length;
            double[][] outD = new double[2][] { new double[len], new double[len] };
            double aFactor = 1;
            if (inPhaseUnit == PhaseUnit.Degree) aFactor = Math.PI / 180.0;
            double image = 0;
            double pha = 0;
            try
            {
                for (int i = 0; i < len; i++)
                {
                    image = (double)Convert.ChangeType(images[i], typeof(double), CultureInfo.InvariantCulture);
                    pha = (double)Convert.ChangeType(phases[i], typeof(double), CultureInfo.InvariantCulture) * aFactor;
                    // For example, imaginary 4 at 53.13 degrees gives 4/1.3333 = 3 and 4/0.8 = 5.
                    // A zero phase divides by zero in floating point and gives infinities instead
                    // of throwing.
                    outD[0][i] = image / Math.Tan(pha);
                    outD[1][i] = image / Math.Sin(pha);
                }
            }
            catch (Exception)
            {
                return null;
            }

            return outD as T[][];
        }

        #endregion

        #region 信号属性改变事件定义

        /// <summary>
        ///当名称被改变时发生
        /// </summary>
        public event SignalRenameEventHandler signalNameChanged;

        /// <summary>
        /// 通知代理，确认已经改变了
        /// </summary>
        /// <param name="e"></param>
        protected void OnSignalNameChanged(SignalRenameArgs e)
        {
            // The event is raised only when a handler is attached; with none, the call does
            // nothing.
            if (null != signalNameChanged)
            {
                signalNameChanged(e);
            }
        }

        /// <summary>
        /// 当信号属性改变时发生
        /// </summary>
        public event SignalPropertyChangedEventHandler signalPropertyChanged;

        /// <summary>
        /// 通知代理，确认已经改变了
        /// </summary>
        /// <param name="sender">触发该事件的对象</param>
        /// <param name="e">事件参数</param>
        protected virtual void OnSignalPropertyChanged(object sender, SignalPropertyChangeArgs e)
        {
            if (null != signalPropertyChanged)
            {
                // This method is virtual, so a subclass override also controls what
                // FirePropertyChangedEvent raises.
                signalPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// 使属性变化事件在外界调用！慎重
        /// </summary>
        /// <param name="whoChanged">更改的属性</param>
        /// <param name="oldValue">旧值</param>
        /// <param name="newValue">新值</param>
        public void FirePropertyChangedEvent(SignalPropertyMembers whoChanged,object oldValue,object newValue)
        {
            // Outside callers can raise the change event with this signal as sender. No check is
            // made that the property actually changed.
            SignalPropertyChangeArgs args=new SignalPropertyChangeArgs(whoChanged,oldValue,newValue);
            OnSignalPropertyChanged(this,args);
        }
        #endregion

        #region 注释管理
        /// <summary>
        /// 保存着改信号所属的注释项列表，通过添加删除注释项，可以管理注释。
        /// </summary>
        public IList<AnnotationItem> Annotations
        {
            get 
            {
                // The list is created on first read, so callers can add to it directly and never
                // receive null.
                if (annotationItems == null)
                {
                    annotationItems = new List<AnnotationItem>();
                }
                return annotationItems;
            }
        }
        /// <summary>
        /// 查询满足特定模式的注释
        /// </summary>
        /// <param name="searchPattern"></param>
        /// <returns></returns>
        public IList<AnnotationItem> SearchAnnotation(string searchPattern)
        {
            List<AnnotationItem> items = new List<AnnotationItem>();
            foreach (AnnotationItem item in this.Annotations)
            {
                // String.IndexOf(string) is a case-sensitive, culture-aware substring match. An
                // empty pattern matches every item, and a null pattern throws
                // ArgumentNullException.
                if (item.Name.IndexOf(searchPattern) > -1)
                {
                    items.Add(item);
                }
            }
            return items;
        }
        
        /// <summary>
        /// 根据注释类型选取具有相同类型的注释
        /// </summary>
        /// <param name="type">注释类型</param>
        /// <returns>符合类型的注释列表</returns>
        public List<AnnotationItem> GetAnnotationByType(AnnotationType type)
        {
            List<AnnotationItem> items=new List<AnnotationItem>();
            foreach (AnnotationItem item in this.Annotations)
            {
                // Matches are returned in list order in a new list; changing that list does not
                // change the annotations.
                if (item.AnnotationType == type)
                {
                    items.Add(item);
                }
            }
            return items;
        }
        /// <summary>
        /// 根据注释名称选取注释
        /// </summary>
        /// <param name="name">注释名称</param>
        /// <returns>找到的旧注释，未找到返回null</returns>
        public AnnotationItem GetAnnotationByName(string name)
        {
            AnnotationItem returnVal = null;
            foreach (AnnotationItem item in this.Annotations)
            {
                // The == comparison is exact and case-sensitive, and the loop stops at the first
                // match, so only the earliest of several same-named items is returned.
                if (item.Name==name)
                {
                    returnVal = item;
                    break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// 根据注释类型和identity选取注释
        /// </summary>
        /// <param name="type"></param>
        /// <param name="idendity"></param>
        /// <returns></returns>
        public List<AnnotationItem> GetAnnotationByTypeAndIdentity(AnnotationType type, string idendity)
        {
            List<AnnotationItem> returnVal=new List<AnnotationItem>();
            foreach (AnnotationItem item in this.Annotations)
            {
                // The type and the identity must both match; identity uses exact string equality.
                if (item.AnnotationType==type && item.Identity==idendity)
                {
                    returnVal.Add(item);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// 添加一个注释，返回true表示该注释添加成功，如果false表示失败。
        /// </summary>
        /// <param name="item">添加的注释项</param>
        /// <returns>注释添加成功与否</returns>
        public bool AddAnnotation(AnnotationItem item)
        {
            if (annotationItems == null)
            {
                annotationItems = new List<AnnotationItem>();
            }
            // Contains uses the item's Equals, so an item equal to one already held is rejected
            // and false is returned.
            if (!annotationItems.Contains(item))
            {
                annotationItems.Add(item);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 删除指定的注释项。
        /// </summary>
        /// <param name="item">需要从注释列表中删除的项。</param>
        /// <returns>删除成功与否。</returns>
        public bool RemoveAnnotation(AnnotationItem item)
        {
            // False is returned when the list is missing or empty as well as when the item is not
            // found.
            if (annotationItems == null || annotationItems.Count==0)
            {
                return false;
            }
            return annotationItems.Remove(item);
        }
        /// <summary>
        /// 删除所有的注释。
        /// </summary>
        /// <returns>成功返回TRUE，否则返回FALSE。</returns>
        public bool ClearAnnotation()
        {
            // Clearing an empty or never-created list returns false, so false here means there was
            // nothing to clear.
            if (annotationItems==null || annotationItems.Count==0)
            {
                return false;
            }
            annotationItems.Clear();
            return true;
        }
        /// <summary>
        /// 保存注释到文件。
        /// </summary>
        /// <returns>成功返回true,失败返回false。</returns>
        public virtual bool SaveAnnotations()
        {
            // The base class saves nothing and always reports false; subclasses override this to
            // persist annotations.
            return false;
        }
        /// <summary>
        /// 从文件装载注释。
        /// </summary>
        /// <returns>成功返回true,失败返回false。</returns>
        public virtual bool LoadAnnotations()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// 根据给定的键名,获取参数数值
        /// </summary>
        /// <typeparam name="T">参数类型</typeparam>
        /// <param name="parameterKey">参数键名</param>
        /// <returns>键名对应的参数数值</returns>
        public virtual T GetParameter<T>(string parameterKey)
        {
            // The base class has no parameters and returns default(T), which is null for reference
            // types and zero for numeric types.
            return default(T);
        }
        /// <summary>
        /// 根据给定的键名,获取参数类型
        /// </summary>
        /// <param name="parameterKey">参数键名</param>
        /// <returns>键名对应的参数类型</returns>
        public virtual string GetParameterType(string parameterKey)
        {
            return "";
        }
        /// <summary>
        /// 在不需要此对象的时候，销毁前调用
        /// 暂时只有内存中的信号调用此方法
        /// </summary>
        public virtual void Dispose()
        {
            // The steps release the min/max cache, then the extractor, then each peripheral
            // signal, and only after that raise Disposed. A second call skips the cache and
            // peripheral steps because those fields are null by then, but it still reaches
            // internalExtractor and raises Disposed again.
            if (minmaxDataCache != null)
            {
                minmaxDataCache.Clear();
                minmaxDataCache = null;

            }
            if (internalExtractor != null)
            {
                internalExtractor.Dispose();
            }
            if (peripheralSignals != null)
            {
                foreach (ISignal signal in peripheralSignals)
                {
                    // Peripheral signals that do not implement IDisposable are skipped but still
                    // dropped from the list.
                    var disposable = signal as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }

                }
                peripheralSignals.Clear();
                peripheralSignals = null;
            }
            OnDisposed();
        }

        public void CopyProperties(SignalProperties property)
        {
            // A null argument leaves everything unchanged. Otherwise the signal keeps a clone and
            // takes its name and signal type from it, so the name and type fields stay in step
            // with the stored properties.
            if (property != null)
            {
                sigProperties = property.Clone() as SignalProperties;
                name = sigProperties.SignalName;
                signalType = sigProperties.SignalType;
            }
        }
#region 数据请求事件

    /// <summary>
    /// 一个帧数据请求事件
    /// </summary>
    public event FrameDataRequiredHandler FrameDataRequired;

    /// <summary>
    /// 一个数组的帧数据请求事件
    /// </summary>
    public event FramesDataRequiredHandler FramesDataRequired;

    /// <summary>
    /// 激发帧数据请求事件的函数
    /// </summary>
    /// <param name="frame">请求数据帧号</param>
    /// <returns>得到相应的数据结果</returns>
    protected double[][] OnFrameDataRequired(int frame)
    {
        if (null != FrameDataRequired)
        {
            // The handler receives the frame size and frame index. With several subscribers, only
            // the last handler's return value is kept.
            double[][] returnVal = FrameDataRequired((int)this.FrameSize, frame);
            if (returnVal!=null && Properties!=null)
            {
                // Row 1 of the returned frame is scaled in place, so the caller receives values
                // already multiplied by scaleFactor.
                ScaleFrameData(returnVal[1], Properties.scaleFactor);
            }
            return returnVal;
        }
        return null;
    }
    /// <summary>
    /// 激发帧数据数组请求事件的函数
    /// </summary>
    /// <param name="frame1">数组开始的帧号</param>
    /// <param name="frame2">数组结束的帧号</param>
    /// <returns>得到相应的数据结果</returns>
    protected double[][] OnFramesDataRequired(int frame1, int frame2)
    {
        if (null != FramesDataRequired)
        {
            // Same contract as the single-frame request, for the span from frame1 to frame2, and
            // row 1 is scaled in place here too.
            double[][] returnVal = FramesDataRequired((int)this.FrameSize,frame1, frame2);
            if (returnVal != null && Properties != null)
            {
                ScaleFrameData(returnVal[1], Properties.scaleFactor);
            }
            return returnVal;
        }
        return null;
    }

    /// <summary>
    /// 放缩数据，注意本函数有副作用(用于子类自动放缩获取到的帧数据)
    /// </summary>
    /// <param name="value">需要被修改的数据，数据经过此函数后乘以了因子</param>
    /// <param name="scaleFactor">放缩因子</param>
    /// <returns>放缩成功或失败</returns>
    public static bool ScaleFrameData(double[] value, double scaleFactor)
    {
        // Only a non-negative factor other than 1 scales the array. For example, {1, 2} with
        // factor 2.5 becomes {2.5, 5} and the method returns true. A factor of 1 or a negative
        // factor returns false, and so does a null array. A factor of 0 sets every value to zero.
        if (scaleFactor >= 0.0 && scaleFactor != 1.0 && !double.IsNaN(scaleFactor) && value != null)
        {
            for (int i = 0; i < value.Length; i++)
            {
                value[i] = value[i] * scaleFactor;
            }
            return true;
        }
        return false;
    }
#endregion
        public event EventHandler Disposed;
        protected void OnDisposed()
        {
            if (null != Disposed)
            {
                var sigArgs = new SigDisposedEventArgs();
                // RecordingFile stays null when the signal has no recording or no recording
                // properties.
                if (this.Recording!=null && this.Recording.RecordingProperty!=null)
                {
                    sigArgs.RecordingFile = Recording.RecordingProperty.RecordingPath;
                }
                Disposed(this, sigArgs);
            }
        }
        /// <summary>
        /// 根据倍频程类型获取倍频程频率值
        /// </summary>
        /// <param name="octaveType">倍频类型</param>
        /// <param name="realValue">真实频率</param>
        /// <returns></returns>
        public double? GetOctaveFreqValue(int octaveType, double realValue)
        {
            double? freqValue = null;
            // Only the sign of octaveType matters here. Zero or negative returns the input
            // unchanged, and any positive type uses the same full-table search.
            if (octaveType>0)
            {
                int indexVal = 0;
                // The multiplier is 10 raised to the digit count of the integer part, so 1250
                // gives 10000 and a ratio of 0.125. Values below 1, including negative ones, use
                // 1.
                int multip = realValue < 1 ? 1 : (int)Math.Pow(10, ((int)realValue).ToString().Length);
                foreach (double dVal in OctaveRealFreq)
                {
                    // The test is one-sided, so the first ascending entry with ratio/dVal below
                    // 1.001 wins. For 1250, 0.12232 fails at 1.0219 and 0.125893 passes at
                    // -0.0071, which gives index 8 and OctaveDataBase24[8] × 10000 = 1250. A
                    // negative input matches index 0 and gives 0.1.
                    double dDistance = realValue / multip / dVal - 1;
                    if (dDistance<0.001)
                    {
                        freqValue = OctaveDataBase24[indexVal] * multip;
                        break;
                    }
                    indexVal++;
                }
                // When no entry passes, for example 9900 with ratio 0.99 against 0.971624 at
                // 1.0189, the value is rounded to the nearest integer. A positive type therefore
                // never yields null.
                if (freqValue == null)
                {
                    freqValue = Math.Round(realValue);
                }
            }
            else
            {
                return realValue;
            }
            return freqValue;
        }

        public static double GetOctaveFreqValueEx(int octaveType, double realValue)
        {
            // Negative values and non-positive types return unchanged, and anything in [0, 0.1) is
            // raised to 0.1.
            if (octaveType <= 0 || realValue < 0)
                return realValue;
            if (realValue<0.1)
            {
                return 0.1;
            }
            // Types 1, 3, 6 and 12 visit every 24th, 8th, 4th or 2nd table entry. Any other type,
            // including 24, scans all 80 entries from index 0.
            int startVal = 0, stepInc = 1,multip=realValue<1?1:(int)Math.Pow(10,((int)realValue).ToString().Length);
            switch (octaveType)
            {
                case 1:
                    // For type 1 the start index cycles with the multiplier: 1 gives 4, 10 gives
                    // 24, 100 gives 20, 1000 gives 16 and 10000 gives 24 again.
                    startVal = multip == 1 ? 4 : 24 - (((multip.ToString().Length - 1) * 40) - 4) % 12; ;
                    stepInc = 24;
                    break;
                case 3:
                    startVal = 0;
                    stepInc = 8;
                    break;
                case 6:
                    startVal = 0;
                    stepInc = 4;
                    break;
                case 12:
                    startVal = 0;
                    stepInc = 2;
                    break;
            }
            double freqValue = 0;
            double minOctaveDis = double.MaxValue;
            int i = startVal;
            // This finds the nearest exact band by absolute distance and returns its nominal
            // partner. For type 3 and 950, the multiplier is 1000, and the candidates 100, 125.9
            // up to 794.3 leave 794.3 closest at a distance of 155.7.
            for (; i < OctaveRealFreq.Length; i += stepInc)
            {
                double dDistance = realValue - OctaveRealFreq[i] * multip;
                if (Math.Abs(dDistance) < minOctaveDis)
                {
                    minOctaveDis = System.Math.Abs(dDistance);
                    freqValue = OctaveDataBase24[i] * multip;
                }
            }

            // The loop ends with i at exactly 80 for step sizes 1, 2, 4 and 8, and then the first
            // band of the next decade is also tried. In the 950 example, 1000 is only 50 away, so
            // 1000 is returned. Type 1 never lands on 80, so it skips this check.
            if (i == 80)
            {
                double dDistance = realValue - OctaveRealFreq[0] * (multip * 10);
                if (Math.Abs(dDistance) < minOctaveDis)
                {
                    minOctaveDis = System.Math.Abs(dDistance);
                    freqValue = OctaveDataBase24[0] * multip *10;
                }
            }
            return freqValue;
        }

        public double[] GetOctaveRealFreqValueArray(int octaveType, double[] nominalVals)
        {
            // Null input and types other than 1, 3, 6, 12 and 24 are returned as the same array,
            // not a copy.
            if (nominalVals == null || octaveType != 1 && octaveType != 3 && octaveType != 6 && octaveType != 12 && octaveType != 24)
                return nominalVals;
            // Conversion happens only when every value is an exact nominal band, so an array that
            // already holds exact values comes back unchanged.
            if (!IsMidFreq(nominalVals))  //不是一个完整的1/3倍频程数组，已经是实际值
            {
                return nominalVals;
            }
            double[] outputVals = new double[nominalVals.Length];
            for (int i = 0; i < nominalVals.Length; i++)
            {
                // The multiplier comes from truncating log10 + 1, so 1000 and 1250 both get 10000.
                // 1250 matches OctaveDataBase24[8] = 0.125 and maps to 0.125893 × 10000 = 1258.93.
                double multip = Math.Pow(10, ((int)(Math.Log10(nominalVals[i]) + 1)));
                int indexVal = 0;
                bool bHasData = false;
                foreach (double dVal in OctaveDataBase24)
                {
                    double dDistance = nominalVals[i] / multip / dVal - 1;
                    if (dDistance < 0.001)
                    {
                        bHasData = true;
                        break;
                    }
                    indexVal++;
                }
                // An entry left without a match stays 0 in the output.
                if (bHasData)
                {
                    outputVals[i] = OctaveRealFreq[indexVal] * multip;
                }
            }
            return outputVals;
        }
        public double[] GetOctaveNominalFreqValueArray(int octaveType, double[] realVals)
        {
            if (realVals == null || octaveType != 1 && octaveType != 3 && octaveType != 6 && octaveType != 12 && octaveType != 24)
                return realVals;
            double[] outputVals = new double[realVals.Length];
            for (int i = 0; i < realVals.Length; i++)
            {
                // .Value cannot fail here, because octaveType has already been checked to be
                // positive and GetOctaveFreqValue then falls back to rounding instead of returning
                // null.
                outputVals[i] = GetOctaveFreqValue(octaveType, realVals[i]).Value;
            }
            return outputVals;
        }
        internal bool IsMidFreq(double[] values)
        {
            // An empty or null array is never treated as nominal.
            if (values==null || values.Length==0)
                return false;
            bool isMidFreq = true;
            foreach (double value in values)
            {
                double multip = Math.Pow(10, ((int)(Math.Log10(value) + 1)));
                bool bHasData = false;
                foreach (double dVal in OctaveDataBase24)
                {
                    // Rounding the quotient to float absorbs tiny double errors, so
                    // 1250/(0.125×10000) counts as an exact 1.0. A single value such as 1258.93
                    // matching no entry makes the whole array false.
                    float dDistance = (float)(value / (dVal * multip));
                    if (dDistance == 1.0f)
                    {
                        bHasData = true;
                        break;
                    }
                }
                if (!bHasData)
                {
                    isMidFreq = false;
                    break;
                }
            }
            return isMidFreq;
        }

        #region 全局缓冲区
        /// <summary>
        /// 带时间戳的全局缓冲区，用于保存信号多测量点的缓存数据。
        /// </summary>
        protected class GlobalCache
        {
            /// <summary>
            /// 缓冲数据
            /// </summary>
            public double[][] cacheData;
            /// <summary>
            /// 索引信息
            /// </summary>
            public int[] indexInfo;
            /// <summary>
            ///缓冲数据的开始时间 
            /// </summary>
            public double start;
            /// <summary>
            ///缓冲数据的结束时间 
            /// </summary>
            public double end;

        }
        /// <summary>
        ///线通道均方根值缓冲数据集合
        /// </summary>
        private static ConcurrentDictionary<CommonSignal, double[][]> rmsDic = new ConcurrentDictionary<CommonSignal, double[][]>();

        #endregion

        #region 主观响度因子

        /// <summary>
        /// LoudnessFreq holds 29 ascending values, and each of the three tables below also holds 29
        /// entries.
        /// </summary>
        private static readonly double[] LoudnessFreq = { 19.95, 25.11, 31.62, 39.81, 50.11, 63.09, 79.43, 99.99, 125.89, 158.48, 199.52, 251.18, 316.22, 398.1, 501.18, 630.95, 794.32, 999.99, 1258.92, 1584.89, 1995.26, 2511.88, 3162.27, 3981.07, 5011.87, 6309.57, 7943.28, 9999.99, 12589.25 };
        private static readonly double[] LoudnessAlphaf = { 0.532, 0.506, 0.480, 0.455, 0.432, 0.409, 0.387, 0.367, 0.349, 0.330, 0.315, 0.301, 0.288, 0.276, 0.267, 0.259, 0.253, 0.250, 0.246, 0.244, 0.243, 0.243, 0.243, 0.242, 0.242, 0.245, 0.254, 0.271, 0.301 };
        private static readonly double[] LoudnessLu = { -31.6, -27.2, -23, -19.1, -15.9, -13, -10.3, -8.1, -6.2, -4.5, -3.1, -2, -1.1, -0.4, -0, 0.3, 0.5, 0, -2.7, -4.1, -1, 1.7, 2.5, 1.2, -2.1, -7.1, -11.2, -10.7, -3.1 };
        private static readonly double[] LoudnessTf = { 78.5, 68.7, 59.5, 51.1, 44, 37.5, 31.5, 26.5, 22.1, 17.9, 14.4, 11.4, 8.6, 6.2, 4.4, 3.0, 2.2, 2.4, 2.5, 1.7, -1.3, -4.2, -6.0, -5.4, -1.5, 6.0, 12.6, 13.9, 12.3 };
        #endregion
        #region 倍频程

        /// <summary>
        /// Holds 80 ascending values, index-matched to OctaveRealFreq by the octave methods above.
        /// </summary>
        protected static double[] OctaveDataBase24 = { 0.1, 0.103, 0.106, 0.109, 0.112, 0.115, 0.118, 0.122, 0.125, 0.128, 0.132, 0.136, 0.14, 0.145, 0.15, 0.155, 0.16, 0.165, 0.17, 0.175, 0.18, 0.185, 0.19, 0.195, 0.2, 0.206, 0.212, 0.218, 0.224, 0.23, 0.236, 0.243, 0.25, 0.258, 0.265, 0.272, 0.28, 0.29, 0.3, 0.307, 0.315, 0.325, 0.335, 0.345, 0.355, 0.365, 0.375, 0.387, 0.4, 0.412, 0.425, 0.437, 0.45, 0.462, 0.475, 0.487, 0.5, 0.515, 0.53, 0.545, 0.56, 0.58, 0.6, 0.615, 0.63, 0.65, 0.67, 0.69, 0.71, 0.73, 0.75, 0.775, 0.8, 0.825, 0.85, 0.875, 0.9, 0.925, 0.95, 0.975 };
        /// <summary>
        /// Holds 80 ascending values. The lookup methods pair index i here with index i in
        /// OctaveDataBase24, and the i == 80 check relies on this length.
        /// </summary>
        protected static double[] OctaveRealFreq = { 0.1, 0.10292, 0.105925, 0.109018, 0.112202, 0.115478, 0.11885, 0.12232, 0.125893, 0.129568, 0.133352, 0.137246, 0.141254, 0.145378, 0.149623, 0.153992, 0.158489, 0.163117, 0.16788, 0.172782, 0.177828, 0.18302, 0.188365, 0.193865, 0.199526, 0.205352, 0.211349, 0.21752, 0.223872, 0.230409, 0.237137, 0.244061, 0.251189, 0.258523, 0.266072, 0.273841, 0.281838, 0.290067, 0.298538, 0.307255, 0.316228, 0.325461, 0.334965, 0.344746, 0.354813, 0.365173, 0.375837, 0.386811, 0.398107, 0.409731, 0.421696, 0.434009, 0.446683, 0.459726, 0.473151, 0.486966, 0.501187, 0.515821, 0.530884, 0.546385, 0.56234, 0.57876, 0.595661, 0.613054, 0.630957, 0.649379, 0.668343, 0.687858, 0.707945, 0.728616, 0.749893, 0.771789, 0.794328, 0.81752, 0.841394, 0.865961, 0.891249, 0.917273, 0.944059, 0.971624 };
        /// <summary>
        /// Holds 40 values, each equal to the OctaveDataBase24 entry at twice its index.
        /// </summary>
        protected static double[] OctaveDataBase12 = new double[] { 0.1, 0.106, 0.112, 0.118, 0.125, 0.132, 0.14, 0.15, 0.16, 0.17, 0.18, 0.19, 0.2, 0.212, 0.224, 0.236, 0.25, 0.265, 0.28, 0.3, 0.315, 0.335, 0.355, 0.375, 0.4, 0.425, 0.45, 0.475, 0.5, 0.53, 0.56, 0.6, 0.63, 0.67, 0.71, 0.75, 0.8, 0.85, 0.9, 0.95 };
        #endregion

        /// <summary>
        /// Passed through the plain EventHandler Disposed, so handlers receive it typed as
        /// EventArgs.
        /// </summary>
        protected class SigDisposedEventArgs : EventArgs
        {
            public string RecordingFile { get; set; }
        }
    }
}
