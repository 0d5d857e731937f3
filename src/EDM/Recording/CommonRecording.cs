/*
 * Abstract base for recordings. It holds the recording and barcode properties, a signal list that
 * is read lazily, a reader, a writer and a list of annotations, and leaves format-specific
 * reading, writing and import to subclasses. Per-signal queries find signals by their SignalIndex
 * through the Signals property, which calls Read on the stored path the first time the list is
 * missing; frame requests go straight to the reader. For an ODS ATF XML file, closing saves
 * annotations and, if the file size changed, renames min/max cache files keyed by the old size;
 * the reader and writer are then closed. Static helpers pick a concrete recording class from the
 * file name, merge a folder of NAS .ods files into one ATFX recording, apply engineering-unit
 * selections to signals, and run exports while reporting progress through an ExportStatus
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using EDM.RecordingInterface;
using EDM.Utils;
using Common;
using ASAM.ODS.NVH;
using ASAM.ODS.BaseModel;
using ASAM.ODS;
using ASAM.ODS.ATFXML;
using System.Xml;
using System.Runtime;

namespace EDM.Recording
{
    /// <summary>
    /// 录音抽象实现基类
    /// </summary>
    public abstract class CommonRecording : IRecording, IAnnotatable
    {
        #region fields

        /// <summary>
        /// 挂起读取过数据，默认为false，如果为true,则不再读取信号数据
        /// 该属性用于优化性能，当主调程序只需读取文件头而跳过数据部分的操作
        /// 固将此属性设置为true，避免读取数据
        /// 这样可以极大地节约IO运算时间
        /// 主调程序如果不了解这个属性的目的则不要设置此属性
        /// 从而避免读取数据失败
        /// </summary>
        public bool bReadOnce;
        public bool onReading;
        /// <summary>
        /// 是否对信号进行整序
        /// </summary>
        protected bool sequenceProcess;
        /// <summary>
        /// 录音属性
        /// </summary>
        protected RecordingProperty property;
        /// <summary>
        /// 条码属性
        /// </summary>
        protected BarCodeProperty barcodeProp;
        /// <summary>
        /// 录音读写器
        /// </summary>
        protected IRecordingReader reader;
        /// <summary>
        /// 信号集合
        /// </summary>
        protected List<ISignal> signals;
        /// <summary>
        /// 录音写入器
        /// </summary>
        protected IRecordingWriter writer;
        
        protected bool bDisableExportation;

        protected SigExportTemplate exportTemplate = null;

        /// <summary>
        /// 当前的导出状态
        /// </summary>
        public Action<ExportStatus> delExportStatus;

        public ExportStatus exportStatus;

        protected ExtractStep extractStep;

        #endregion

        #region abstract members
        
        /// <summary>
        /// 读取录音
        /// </summary>
        /// <param name="recordingPath">录音路径</param>
        /// <returns></returns>
        public abstract bool Read(string recordingPath);
        /// <summary>
        /// 读取录音
        /// </summary>
        /// <param name="recordingStream">录音流</param>
        /// <returns></returns>
        public abstract bool Read(System.IO.Stream recordingStream);
        /// <summary>
        /// 写入录音
        /// </summary>
        /// <param name="recordingPath"></param>
        public abstract bool Write(String recordingPath);

        /// <summary>
        /// 写录音
        /// </summary>
        /// <param name="recordingStream"></param>
        /// <returns></returns>
        public abstract bool Write(System.IO.Stream recodingStream);

        /// <summary>
        /// 写录音
        /// </summary>
        /// <param name="srcRecording">原始录音</param>
        /// <returns></returns>
        public abstract bool Write(IRecording srcRecording);
        /// <summary>
        /// 导入录音
        /// </summary>
        /// <param name="recording">录音</param>
        /// <returns></returns>
        public abstract bool Import(IRecording recording);
        /// <summary>
        /// 是否能导出某一录音类型
        /// </summary>
        /// <param name="type">录音类型</param>
        /// <returns></returns>
        public abstract bool CanExport(RecordingType type);

        /// <summary>
        /// 内部初始化
        /// </summary>
        protected abstract void InternalInitialize();

       /// <summary>
        /// 准备阅读数据
       /// </summary>
        protected abstract void PrepareRead();

        /// <summary>
        /// 刷新录音属性
        /// </summary>
        protected abstract void RefreshRecordingProperty();

        #endregion

        #region construction

        /// <summary>
        /// 构造函数
        /// </summary>
        protected CommonRecording()
        {
            Assembly assemblyInfo = Assembly.GetCallingAssembly();
            if (assemblyInfo?.GetName()?.Version != null)
            {
                property = new RecordingProperty(assemblyInfo.GetName().Version);
            }
            else
            {
                Version version = new Version(0,0,0,0);
                property = new RecordingProperty(version);
            }
            this.barcodeProp = new BarCodeProperty();  
            // Defaults that make a new instance read signal data and leave signals in file order.
            // Callers that only need the header set bReadOnce (or NeedRead) afterwards.
            this.bReadOnce = false;
            this.sequenceProcess = false;

            // InternalInitialize is a virtual call made from the base constructor. A subclass
            // override therefore runs before that subclass's own constructor body. In the path
            // constructor it also runs before RecordingPath, CreateTime, RecordingName and
            // RecordingType are assigned below, so an override cannot depend on them.
            InternalInitialize();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="recordingPath">录音路径</param>
        protected CommonRecording(string recordingPath)
            : this()
        {
            
            // this() has already run at this point, so property exists and only needs the
            // path-derived fields filled in. For an existing file, CreateTime is the file system
            // creation time. For a path that does not exist yet, it is the moment this constructor
            // runs.
            this.property.RecordingPath = recordingPath;

            if (File.Exists(recordingPath))
            {
                FileInfo fileInfo = new FileInfo(recordingPath);
                this.property.CreateTime = fileInfo.CreationTime;
            }
            else
                this.property.CreateTime = DateTime.Now;
            // The name drops folder and extension, e.g. "run1.atfx" gives "run1". The type is
            // resolved by RecordingManager from the same file name, so a wrong extension gives a
            // wrong RecordingType even if the content is valid.
            this.property.RecordingName = Path.GetFileNameWithoutExtension(recordingPath);
            this.property.RecordingType = RecordingManager.Manager.GetRecordingTypeByFileName(recordingPath);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="recording">录音</param>
        protected CommonRecording(IRecording recording)
            : this()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="recording">录音</param>
        /// <param name="recordingPath">录音路径</param>
        protected CommonRecording(IRecording recording, string recordingPath)
            : this(recordingPath)
        {
        }

        public SigExportTemplate ExportTemplate
        {
            get { return exportTemplate; }
            set { exportTemplate = value; }
        }

        public bool SequenceProcess
        {
            get { return this.sequenceProcess; }
            set { sequenceProcess = value; }
        }

        /// <summary>
        /// NeedRead is the inverse of bReadOnce.
        /// </summary>
        internal bool NeedRead
        {
            set{ this.bReadOnce = !value;}
            get { return !this.bReadOnce; }
        }

        /// <summary>
        /// Static, so one value is shared by every recording instance in the process.
        /// </summary>
        public static bool IsSetTimeFormat
        {
            get;
            set;
        }

        #endregion

        #region events

        /// <summary>
        /// 录音导出后触发的事件
        /// </summary>
        protected event RecordingExportedEventHandler recordingExported;
        /// <summary>
        /// 录音导出后触发的事件
        /// </summary>
        public event RecordingExportedEventHandler RecordingExported
        {
            // Subscriptions are forwarded to the protected recordingExported field, so subclasses
            // can raise the event through OnRecordingExported while outside code can only add or
            // remove handlers.
            add
            {
                this.recordingExported += value;
            }
            remove
            {
                this.recordingExported -= value;
            }
        }

        #endregion

        #region	IRecording	Member

        /// <summary>
        /// 录音属性
        /// </summary>
        public RecordingProperty RecordingProperty
        {
            get { return this.property; }
            set { this.property = value; }
        }

        /// <summary>
        /// 条码属性
        /// </summary>
        public BarCodeProperty BarCodeProperty
        {
            get { return this.barcodeProp; }
            set { this.barcodeProp = value; }
        }

        /// <summary>
        /// 信号数量
        /// </summary>
        public abstract int SignalCount { get; }

        /// <summary>
        /// 写入信号
        /// 当前录音默认是一次性写入所有数据，使用此函数来写入数据会一次写入所有已有信号数据
        /// 因此使用此函数与是否带有信号参数的WriteRecording函数时，写入的效果是相同的。
        /// </summary>
        /// <param name="signal">信号</param>
        /// <returns>成功返回true</returns>
        public virtual bool Write(ISignal signal)
        {
            // The base version writes nothing and reports success. Subclasses that really write
            // data must override it.
            return true;
        }

        /// <summary>
        /// 导出录音
        /// </summary>
        /// <param name="type">录音类型</param>
        /// <param name="savePath">保存录音路径</param>
        /// <returns></returns>
        public virtual bool Export(RecordingType type, string savePath)
        {
            // The base version always reports failure. The handler-based static ExportRecording
            // therefore returns Failed for any subclass that does not override this overload.
            return false;

        }

        /// <summary>
        /// 导出录音
        /// </summary>
        /// <param name="type">录音类型</param>
        /// <param name="savePath">保存录音路径</param>
        /// <param name="signal">需要导出的信号</param>
        /// <returns></returns>
        public virtual bool Export(RecordingType type, string savePath, ISignal signal)
        {
            return false;

        }

        /// <summary>
        /// 导出录音
        /// </summary>
        /// <param name="type">录音类型</param>
        /// <param name="savePath">保存录音路径</param>
        /// <param name="signal">需要导出的信号</param>
        /// <returns></returns>
        public virtual bool Export(RecordingType type, string savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            
            // This is the overload the status-based static ExportRecording calls. While it returns
            // false, that caller marks the status as unsuccessful.
            return false;
        }

        /// <summary>
        /// 导出录音
        /// </summary>
        /// <param name="type">录音类型</param>
        /// <param name="savePath">保存录音路径</param>
        /// <param name="signal">需要导出的信号</param>
        /// <returns></returns>
        public virtual bool Export(RecordingType type, string savePath, ISignal signal, Action<ExportStatus> delStatus, ExportStatus status)
        {
            
            return false;
        }

        /// <summary>
        /// 是否关闭
        /// </summary>
        public bool IsClosed { get; internal set; }

        /// <summary>
        /// 关闭录音
        /// </summary>
        /// <returns>成功关闭返回true</returns>
        public virtual bool Close()
        {
            try
            {
                // saveMinMax becomes true when the recording or any signal reports that saving
                // annotations returned true. Only then are the file sizes compared.
                var saveMinMax = false;

                // Annotation saving and signal disposal happen only for an existing ODS ATF XML
                // file. For any other type, Close just closes the reader and writer in finally and
                // sets IsClosed.
                if (RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML &&
                    File.Exists(RecordingProperty.RecordingPath))
                {
                    // The size is taken before any annotations are saved, so a later difference
                    // measures exactly what the saving wrote into the file.
                    var oldSize = new FileInfo(RecordingProperty.RecordingPath).Length;

                    // The null check on the field comes first. Because the field is already
                    // non-null, the following Signals access does not trigger a Read.
                    if (this.signals != null)
                    {
                        foreach (var item in this.Signals)
                        {
                            var annotatableSig = item as IAnnotatable;
                            if (annotatableSig != null)
                            {
                                // Each signal saves its annotations before it is disposed, and
                                // every signal is visited even after one has returned true.
                                if (annotatableSig.SaveAnnotations())
                                {
                                    saveMinMax = true;
                                }
                            }

                            var disposable = item as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                        // Clearing and then dropping the list means a later Signals access
                        // re-reads the file from RecordingPath instead of returning disposed
                        // signals.
                        this.signals.Clear();

                        this.signals = null;
                    }

                    // The base SaveAnnotations returns true. Unless a subclass overrides it,
                    // saveMinMax is always set here and the size check always runs.
                    if (this.SaveAnnotations())
                    {
                        saveMinMax = true;
                    }

                    if (saveMinMax)
                    {
                        var newSize = new FileInfo(RecordingProperty.RecordingPath).Length;
                        // Cache files are renamed only when the size really changed, e.g. 1024
                        // bytes before and 2048 after. An unchanged size leaves the min/max cache
                        // names alone.
                        if (oldSize != newSize)
                        {
                            UpdateMinMaxData(oldSize, newSize);
                        }
                    }
                }

                // IsClosed is set only on this success path. If anything above throws, Close
                // returns false and IsClosed keeps its previous value.
                this.IsClosed = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // finally runs after both the success and the failure path. The reader and writer
                // are closed and nulled, so every GetSignalFrame overload returns null afterwards.
                if (this.reader != null)
                {
                    this.reader.Close();
                    this.reader = null;
                }

                if (this.writer != null)
                {
                    this.writer.Close();
                    this.writer = null;
                }
            }
        }

        /// <summary>
        /// 关闭录音
        /// </summary>
        /// <param name="clearPluginData">是否清除插件相关数据</param>
        /// <returns>成功关闭返回true</returns>
        public virtual bool Close(bool clearPluginData)
        {
            // True makes this identical to Close(). False runs the same annotation saving and
            // cache renaming but neither disposes signals nor sets IsClosed.
            if (clearPluginData)
            {
                return this.Close();
            }

            try
            {
                var saveMinMax = false;

                if (RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML &&
                    File.Exists(RecordingProperty.RecordingPath))
                {
                    var oldSize = new FileInfo(RecordingProperty.RecordingPath).Length;

                    if (this.signals != null)
                    {
                        // Unlike Close(), signals here only save their annotations and are not
                        // disposed. The list is still dropped, so the next Signals access reads
                        // the file again.
                        foreach (var item in this.Signals)
                        {

                            var annotatableSig = item as IAnnotatable;
                            if (annotatableSig != null)
                            {
                                if (annotatableSig.SaveAnnotations())
                                {
                                    saveMinMax = true;
                                }
                            }
                        }
                        this.signals.Clear();

                        this.signals = null;
                    }

                    if (this.SaveAnnotations())
                    {
                        saveMinMax = true;
                    }

                    if (saveMinMax)
                    {
                        var newSize = new FileInfo(RecordingProperty.RecordingPath).Length;
                        if (oldSize != newSize)
                        {
                            UpdateMinMaxData(oldSize, newSize);
                        }
                    }
                }
                
                // Success here leaves IsClosed untouched, so the recording still reports itself
                // open.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // As in Close(), reader and writer are closed and nulled whether or not the try
                // block threw.
                if (this.reader != null)
                {
                    this.reader.Close();
                    this.reader = null;
                }

                if (this.writer != null)
                {
                    this.writer.Close();
                    this.writer = null;
                }
            }
        }

        /// <summary>
        /// Only the reader is closed. Unlike Close, the field keeps its reference, so the reader !=
        /// null checks in the frame methods still pass afterwards.
        /// </summary>
        public virtual void CloseReader()
        {
            if (this.reader != null)
            {
                this.reader.Close();
            }
        }

        /// <summary>
        /// Every file in the cache folder AppDataPath/MinMaxDatas whose path contains the old size
        /// text is renamed so that text becomes the new size. For example, a size change from 1024
        /// to 2048 turns "a_1024.dat" into "a_2048.dat". The match is a plain substring, so the
        /// text can also hit inside longer numbers or the folder part of the path.
        /// </summary>
        protected virtual void UpdateMinMaxData(long oldSize, long newSize)
        {
            // When the cache folder does not exist there is nothing to rename and the method
            // returns at once.
            var datFolder = Path.Combine(Utility.AppDataPath, "MinMaxDatas");
            if (!Directory.Exists(datFolder)) return;
            var oldKey = oldSize.ToString();
            var newKey = newSize.ToString();
            var files = Directory.GetFiles(datFolder);
            foreach (var file in files)
            {
                // File.Move throws if the new name already exists. When this runs inside Close,
                // that exception lands in Close's catch and Close returns false.
                if (file.IndexOf(oldKey) > -1)
                {
                    var newFile = file.Replace(oldKey, newKey);
                    File.Move(file, newFile);
                }
            }
        }

        #endregion

        #region if abstract

        #region	IRecording	Member

        /// <summary>
        /// 根据索引访问信号
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ISignal this[int index]
        {
            // The lookup compares each signal's SignalIndex, not its position in the list: with
            // signals indexed 3 and 5, this[5] returns the second item and this[1] returns null. A
            // negative index wraps when cast to ulong (-1 becomes 18446744073709551615). Accessing
            // Signals may first trigger Read.
            get
            {
                
                foreach (var item in this.Signals)
                {
                    if (item.SignalIndex == (ulong)index)
                        return item;
                }

                return null;
            }
        }

        /// <summary>
        /// 获取信号帧总数
        /// </summary>
        /// <param name="signalIndex"></param>
        /// <returns></returns>
        public virtual UInt64 GetSignalFrameCount(int signalIndex)
        {
            // This and the following getters use the indexer and return a fixed fallback when no
            // signal carries the index: 0 for counts and sizes, "Untitled Signal", "Unit" or
            // "Label" for text.
            var sig = this[signalIndex];
            return sig != null ? sig.FrameCount : 0;
        }

        /// <summary>
        /// 获取信号帧大小，以字节为单位。
        /// </summary>
        /// <param name="signalIndex"></param>
        /// <returns></returns>
        public virtual UInt64 GetSignalFrameSize(int signalIndex)
        {
            var sig = this[signalIndex];
            return sig != null ? sig.FrameSize : 0;
        }

        /// <summary>
        /// 获取信号维度数量
        /// </summary>
        /// <param name="signalIndex"></param>
        /// <returns></returns>
        public virtual UInt64 GetSignalDimensionCount(int signalIndex)
        {
            var sig = this[signalIndex];
            return sig != null ? sig.Dimension : 0;
        }

        /// <summary>
        /// 获取信号名称
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <returns></returns>
        public virtual string GetSignalName(int signalIndex)
        {
            var sig = this[signalIndex];
            return sig != null ? sig.Name : "Untitled Signal";
        }

        /// <summary>
        /// 获取信号单位
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="dimensionIndex">维度索引</param>
        /// <returns></returns>
        public virtual string GetSignalUnit(int signalIndex, int dimensionIndex)
        {
            var sig = this[signalIndex];
            return sig != null ? sig.GetUnit(dimensionIndex) : "Unit";
        }

        /// <summary>
        /// 获取信号标签
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="dimensionIndex">维度索引</param>
        /// <returns></returns>
        public virtual string GetSignalLabel(int signalIndex, int dimensionIndex)
        {
            var sig = this[signalIndex];
            return sig != null ? sig.GetLabel(dimensionIndex) : "Label";
        }

        /// <summary>
        /// 获取信号帧数据
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="frameIndex">当前帧索引</param>
        /// <returns></returns>
        public virtual Type[][] GetSignalFrame<Type>(int signalIndex, int frameIndex,
            DisplayFormat format, ZAxisQuantity zQtt)
        {
            // Every GetSignalFrame overload passes the call to the reader unchanged. It returns
            // null when no reader is set, for example after Close has nulled it.
            if (this.reader != null)
            {
                return this.reader.GetFrame<Type>(signalIndex, frameIndex, format, zQtt);
            }

            return null;
        }

        /// <summary>
        /// 获取信号帧数据
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="frameIndex">当前帧索引</param>
        /// <returns></returns>
        public virtual Type[][] GetSignalFrame<Type>(int signalIndex, int frameIndex)
        {
            if (this.reader != null)
            {
                return this.reader.GetFrame<Type>(signalIndex, frameIndex);
            }

            return null;
        }

        /// <summary>
        /// 获取信号帧数据
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="startFrameIndex">开始帧索引</param>
        /// <param name="endFrameIndex">结束帧索引</param>
        /// <returns></returns>
        public virtual Type[][] GetSignalFrame<Type>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            if (this.reader != null)
            {
                return this.reader.GetFrame<Type>(signalIndex, startFrameIndex, endFrameIndex, format, zQtt);
            }

            return null;
        }

        /// <summary>
        /// 获取信号帧数据
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="startFrameIndex">开始帧索引</param>
        /// <param name="endFrameIndex">结束帧索引</param>
        /// <returns></returns>
        public virtual Type[][] GetSignalFrame<Type>(int signalIndex, int startFrameIndex, int endFrameIndex)
        {
            if (this.reader != null)
            {
                return this.reader.GetFrame<Type>(signalIndex, startFrameIndex, endFrameIndex);
            }

            return null;
        }

        /// <summary>
        /// 获取信号帧数据
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="startFrameIndex">开始帧索引</param>
        /// <param name="endFrameIndex">结束帧索引</param>
        /// <returns></returns>
        public virtual double[][] GetSignalFrame(ISignal signal, int frameIndex)
        {
            if (this.reader != null)
            {
                return this.reader.GetFrame(signal, frameIndex);
            }

            return null;
        }

        /// <summary>
        /// 获取信号帧数据
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <param name="startFrameIndex">开始帧索引</param>
        /// <param name="endFrameIndex">结束帧索引</param>
        /// <returns></returns>
        public virtual double[][] GetSignalFrame(ISignal signal, int startFrameIndex, int endFrameIndex)
        {
            if (this.reader != null)
            {
                return this.reader.GetFrame(signal, startFrameIndex, endFrameIndex);
            }

            return null;
        }

        /// <summary>
        /// 当打开在线采集的ats文件时获取的是最新的一帧
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="startFrameIndex"></param>
        /// <param name="endFrameIndex"></param>
        /// <returns></returns>
        public virtual double[][] GetArbitaryFrame(ISignal signal, long startOffset, long blocksize)
        {
            // Arbitrary offset/block reads exist only on ODSNVHATFXMLRecordingReader. With any
            // other reader, or none, the result is null.
            if (this.reader != null && this.reader is ODSNVHATFXMLRecordingReader)
            {
                return (this.reader as ODSNVHATFXMLRecordingReader).GetArbitaryFrame(signal, startOffset, blocksize);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// 根据索引查找信号
        /// </summary>
        /// <param name="signalIndex">信号索引</param>
        /// <returns>信号</returns>
        protected ISignal GetSignalByIndex(int signalIndex)
        {
            // Same linear match on SignalIndex as the indexer, kept for subclasses. It also goes
            // through Signals, so it can trigger a Read.
            foreach (var item in this.Signals)
            {
                if (item.SignalIndex == (ulong)signalIndex)
                    return item;
            }

            return null;

        }

        /// <summary>
        /// 获取结构体各个字段
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public static void GetFormat(out DisplayFormatX dfx, out DisplayFormatY dfy, out _SpectrumScalingType sst, DisplayFormat fdf)
        {
            // The format value is split in decimal. The X part is the thousands digit times 1000,
            // the Y part is the last three digits, and the scaling part is everything from the
            // ten-thousands place upward. Example 12345: mm=1, nn=2345, thousands digit 2 gives
            // dfx=2000; 2345-2000 gives dfy=345; 1*10000 gives sst=10000.
            int mask = (int)fdf;

            int mm = mask / 10000;
            int nn = mask - mm * 10000;
            mm = nn / 1000;
            dfx = (DisplayFormatX)(mm * 1000);

            mm = mask / 10000;
            nn = mask - mm * 10000;
            mm = nn - (nn / 1000) * 1000;
            dfy = (DisplayFormatY)mm;

            // Integer division truncates, so sst is always a multiple of 10000, including 0 when
            // the value is below 10000.
            sst = (_SpectrumScalingType)((mask / 10000) * 10000);
        }
       
        /// <summary>
        /// 增加信号
        /// </summary>
        /// <param name="signal">信号</param>
        /// <returns>成功增加返回true</returns>
        public bool AddSignal(ISignal signal)
        {
            // A null signal is rejected with false. The list is created on first use so that a
            // recording built from scratch can collect signals without calling Read.
            if (signal == null)
            {
                return false;
            }


            if (this.signals == null)
            {
                this.signals = new List<ISignal>();
            }
      
            // Contains uses the signal's equality, so adding the same instance twice returns false
            // the second time. Annotations are loaded only for a signal that is newly added.
            if(!this.signals.Contains(signal))
            {
                var annotatableSig = signal as IAnnotatable;
                if (annotatableSig != null) 
                {
                    annotatableSig.LoadAnnotations();
                }

                this.signals.Add(signal);
                return true;
            }

            return false;
        }

        internal void ClearSignals()
        {
            // The list instance is kept and only emptied. Because it stays non-null, Signals will
            // not re-read the file afterwards, unlike the state left by Close.
            if (this.signals == null) return;
            this.signals.Clear();
        }

        /// <summary>
        /// 创建录音
        /// </summary>
        /// <param name="type">录音类型</param>
        /// <param name="srcRec">原始录音</param>
        /// <param name="recordingPath">录音路径</param>
        /// <returns>创建成功返回创建的录音实例，失败返回null</returns>
        protected IRecording CreateRecording(RecordingType type, IRecording srcRec, string recordingPath)
        {
            // Only ODS ATF XML produces an instance. UNKNOWN, CLA, BIN and every type not listed
            // fall through and return null.
            IRecording rec=null;

            switch (type)
            {
                case RecordingType.UNKNOWN:
                    break;

                case RecordingType.ODS_ATF_XML:
                    // The constructor is picked from which inputs are present. A null source with
                    // a null or empty path uses the default constructor; a null source with a
                    // non-empty path uses the path one; a source with no path copies from it; both
                    // given use the two-argument form.
                    if (srcRec == null && String.IsNullOrEmpty(recordingPath))
                    {
                        rec=new ODSNVHATFXMLRecording();
                    }
                    else if (srcRec == null && recordingPath != null)
                    {
                        rec=new ODSNVHATFXMLRecording(recordingPath);
                    }
                    else if (srcRec != null && String.IsNullOrEmpty(recordingPath))
                    {
                        rec=new ODSNVHATFXMLRecording(srcRec);
                    }
                    else
                    {
                        rec = new ODSNVHATFXMLRecording(srcRec,recordingPath);
                    }

                    break;

                case RecordingType.ODS_ATF_CLA:
                        break;

                case RecordingType.ODS_ATF_BIN:
                    break;
            }
            
            return rec;
        }

        /// <summary>
        /// 信号集合
        /// </summary>
        public virtual List<ISignal> Signals
        {
            get
            {
                // Lazy load: the first access with no list calls Read on RecordingPath. If Read
                // fails and leaves the list null, callers receive null.
                if (this.signals == null)
                {
                    this.Read(this.RecordingProperty.RecordingPath);
                }
                
                return this.signals;
            }
        }

        #endregion

        /// <summary>
        /// 打开或创建录音
        /// </summary>
        /// <param name="recordingPath">录音路径</param>
        /// <returns></returns>
        public static IRecording CreateRecording(String recordingPath)
        {
            // The concrete class is chosen from the file name alone. CSV and the plain ASCII
            // variants share ASCIIRecording but differ in its boolean argument.
            RecordingType type = RecordingManager.Manager.GetRecordingTypeByFileName(recordingPath);
            IRecording rec = null;
            try
            {
                switch (type)
                {
                    case RecordingType.UNKNOWN:
                        break;
                    case RecordingType.ODS_ATF_XML:
                        // ODS recordings are not read here; their signals are loaded lazily
                        // through Signals. Every other case calls Read at once and ignores its
                        // bool result.
                        rec = new ODSNVHATFXMLRecording(recordingPath);
                        break;
                    case RecordingType.UFF_ASCII:
                        rec = new UFFRecording(recordingPath);
                        rec.Read(recordingPath);
                        break;
                    case RecordingType.UFF_BINARAY:
                        rec = new UFFRecording(recordingPath);
                        rec.Read(recordingPath);
                        break;
                    case RecordingType.CSV:
                        rec = new ASCIIRecording(recordingPath, true);
                        rec.Read(recordingPath);
                        break;
                    case RecordingType.ASCII:
                    case RecordingType.SAN_ESU:
                    case RecordingType.ASCII_Expand:
                        rec = new ASCIIRecording(recordingPath, false);
                        rec.Read(recordingPath);
                        break;
                    case RecordingType.TimeStamp:
                        rec = new TimeStampRecording(recordingPath);
                        rec.Read(recordingPath);
                        break;
                    case RecordingType.GPS:
                        rec = new GPSRecording(recordingPath);
                        rec.Read(recordingPath);
                        break;
                    case RecordingType.TimeStampData:
                        rec = new TimeStampDataRecording(recordingPath);
                        rec.Read(recordingPath);
                        break;
                }
                // Unknown or unlisted types leave rec null, which is returned without applying
                // unit settings.
                if (rec == null)
                {
                    return rec;
                }

                // For ODS ATF XML the user's engineering-unit choices are applied to every signal
                // before the recording is returned.
                if (type == RecordingType.ODS_ATF_XML ||
                    type == RecordingType.TDMS)
                {
                    ApplyEUSetting(rec);
                }

                return rec;

            }
            catch (Exception ex)
            {
                // Any exception from construction, Read or unit application is passed on to the
                // caller.
                throw ex;
            }

        }

        /// <summary>
        /// 打开录音
        /// </summary>
        /// <param name="recordingPath">录音路径</param>
        /// <returns></returns>
        public static IRecording OpenRecording(String recordingPath)
        {
            // Only the ODS ATF XML case creates an instance. For any other type rec stays null,
            // and the Read call below throws an exception that reaches the caller.
            RecordingType type = RecordingManager.Manager.GetRecordingTypeByFileName(recordingPath);
            IRecording rec = null;
            try
            {
                switch (type)
                {

                    case RecordingType.ODS_ATF_XML:
                        rec = new ODSNVHATFXMLRecording(recordingPath);
                        break;

                   
                }
                rec.Read(recordingPath);
                return rec;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 创建NAS文件夹AtfxRecordingFile
        /// </summary>
        /// <param name="nasFolderPath"></param>
        /// <returns></returns>
        protected static IRecording CreateNASFolderRecording(string nasFolderPath)
        {
            // rec is the empty merged recording that is built in memory. nvODS collects the merged
            // physical dimensions, units, quantities, measurement quantities and submatrices from
            // every source file.
            ODSNVHATFXMLRecording rec = new ODSNVHATFXMLRecording();
            NVHODSInstance nvODS = new NVHODSInstance();
            rec.ODSInstance = nvODS;
            bool firstOds = true;
            // Running totals of entries already merged. Each later file's local indices are
            // shifted by these so they point past the earlier files' entries in the merged lists.
            int sumPhyIndex = 0;
            int sumQttIndex = 0;
            int sumUntIndex = 0;
            // Files are classified by exact, case-sensitive extension match in the folder's top
            // level only: ".ods" sources, ".dat" data and ".ext" peak files. Any other extension
            // is ignored.
            string atfxFileExtension = ".ods";
            string atfxFileDataExtension = ".dat";
            string PEAKExtension = ".ext";
            List<AoMeasurementQuantity> measHaveMultiColumns = new List<AoMeasurementQuantity>();
            List<string> recordFiles = new List<string>();
            List<string> recordFilesDat = new List<string>();
            List<string> recordFilesPEAK = new List<string>();


            if (!String.IsNullOrEmpty(nasFolderPath) && Directory.Exists(nasFolderPath))
            {

                foreach (var file in Directory.GetFiles(nasFolderPath))
                {//ASAM ODS 文件z

                    if (Path.GetExtension(file) == atfxFileExtension)
                    {
                        recordFiles.Add(file);
                    }
                    else if (Path.GetExtension(file) == atfxFileDataExtension)
                    {
                        recordFilesDat.Add(file);
                    }
                    else if (Path.GetExtension(file) == PEAKExtension)
                    {
                        recordFilesPEAK.Add(file);
                    }

                }
            }
            // A folder with no .ods file, or a missing or empty path, yields null.
            if (recordFiles.Count <= 0)
            {
                return null;
            }
            var dicChID = new Dictionary<string, int>();
            var dicRec = new Dictionary<string, ODSNVHATFXMLRecording>();
            var lstChID = new List<int>();
            var lstAtfxFile = new List<string>();

            foreach (var eachfile in recordFiles)
            {
                var replaceExtensionToAtfx = eachfile;
                // Each .ods file is converted into a sibling file with the ATFX extension. If that
                // file already existed before conversion it is remembered, so the cleanup at the
                // end of the merge does not delete it.
                replaceExtensionToAtfx = Path.ChangeExtension(eachfile, CommonConstant.atfxFileExt);
                if (File.Exists(replaceExtensionToAtfx))
                {
                    lstAtfxFile.Add(replaceExtensionToAtfx);
                }
                // The conversion result is not checked. Success is judged afterwards by whether
                // the converted file opens with measurement quantities, physical dimensions and
                // submatrices.
                using (var exporter = new RecordExporter(replaceExtensionToAtfx))
                {
                    var result = exporter.ExportNASRecord(eachfile, null, null, null);
                }
                var odsRec = OpenRecording(replaceExtensionToAtfx) as ODSNVHATFXMLRecording;
                // Files that fail to open or lack any of the three required collections are left
                // out of dicChID and dicRec, and so take no part in the merge.
                if (odsRec == null                           
                    || odsRec.ODSInstance.MeasQuantities.Count == 0
                    || odsRec.ODSInstance.PhyDimensions.Count == 0
                    || odsRec.ODSInstance.Submatrices.Count == 0)
                {
                    continue;
                }

                int chID = 0;
                // The channel ID is the run of digits at the end of the first equipment's
                // LabelTitle, e.g. "Rack07" gives 7. A name that does not end in a digit gives 0.
                // A name made only of digits never meets a non-digit, so the loop ends without
                // parsing and chID stays 0.
                if (odsRec.ODSInstance.Measurement.Equipments != null
                    && odsRec.ODSInstance.Measurement.Equipments.Count > 0)
                {
                    var testEquipment = odsRec.ODSInstance.Measurement.Equipments[0] as NVHTestEquipmentPart;
                    var deviceName = testEquipment.LabelTitle;
                    if (!string.IsNullOrEmpty(deviceName) && Char.IsNumber(deviceName[deviceName.Length - 1]))
                    {
                        for (var index = deviceName.Length - 1; index >= 0; index--)
                        {
                            if (!Char.IsNumber(deviceName[index]))
                            {
                                chID =int.Parse(deviceName.Substring(index + 1));
                                break;
                            }
                        }
                    }
                }
                dicChID[eachfile] = chID;
                dicRec[eachfile] = odsRec;
                lstChID.Add(chID);
            }

            // With more than one usable file, recordFiles is rebuilt in ascending channel-ID
            // order. Equal IDs keep dictionary order, because each duplicate ID in the sorted list
            // picks the next file with that ID not yet added.
            if (dicChID.Count > 1)
            {
                recordFiles.Clear();
                lstChID.Sort();
                foreach (var chID in lstChID)
                {
                    foreach (var eachfile in dicChID.Keys)
                    {
                        if (dicChID[eachfile] == chID)
                        {
                            if (!recordFiles.Contains(eachfile))
                            {
                                recordFiles.Add(eachfile);
                                break;
                            }
                        }
                    }
                }
            }

            
            // Second pass: files that were skipped earlier have no dicRec entry and are passed
            // over, so only usable files are merged, in the order set above.
            foreach (var eachfile in recordFiles)
            {
                var replaceExtensionToAtfx = eachfile;
                replaceExtensionToAtfx = Path.ChangeExtension(eachfile, CommonConstant.atfxFileExt);
                ODSNVHATFXMLRecording odsRec;
                if (!dicRec.TryGetValue(eachfile, out odsRec))
                {
                    continue;
                }
                // The first merged file supplies the shared parts: a user with placeholder
                // password, the ODS file header, the measurement start time, owner name,
                // documentation, base model version, the environment test note, and the measuring
                // device linked to the merged measurement.
                if (firstOds)
                {
                    NVHUser ownUser=new NVHUser();
                    ownUser.Password="(N/A)";
                    nvODS.AddUser(ownUser);
                    ODSFileHeader fileHeader = new ODSFileHeader();
                    ChannelTableHeader channelTableHeader = new ChannelTableHeader();
                    RecordExporter.ReadFileHeaderAndChannelTable(eachfile, ref fileHeader, ref channelTableHeader);
                    nvODS.ODSHeader = fileHeader;
                    rec.Measurement.MeasurementBegin = (DateTime)fileHeader.tmCreateTime._SystemTime;

                    ownUser.Name = fileHeader.Owner;
                    rec.Documentation = odsRec.Documentation;
                    rec.BaseModelVersion = odsRec.BaseModelVersion;
                    NVHEnvironment oldEnvironmentPart = rec.Environment as NVHEnvironment;
                    oldEnvironmentPart.TestNote = (odsRec.Environment as NVHEnvironment).TestNote;
                    NVHTestEquipment testEquipment = (odsRec.Measurement as NVHMeasurement).Device;
                    testEquipment.AddMeasurement(rec.Measurement);
                    (rec.Measurement as NVHMeasurement).Device = testEquipment;
                }
                // External file references from every source are appended, so the merged recording
                // keeps pointing at each file's data.
                rec.ExternalFiles.FileComponents.AddRange(odsRec.ExternalFiles.FileComponents);
                var phyIndex = 0;//该单位维度对应的物理维度
                Dictionary<UInt64, int> phyDimensionIDAndIndex = new Dictionary<UInt64, int>();
                // Only physical dimensions that have units are added. Example: with 3 such
                // dimensions in the first file, they get merged indices 0–2; the second file's
                // then start at 3 because sumPhyIndex was raised by 3.
                foreach (AoPhysicalDimension aoDim in odsRec.PhyDimensions)
                {
                    if (aoDim.Units.Count > 0)
                    {
                        nvODS.AddPhysicalDimension(aoDim);
                        phyDimensionIDAndIndex[aoDim.Id] = phyIndex++ + sumPhyIndex; ;
                    }
                   
                }
                sumPhyIndex+= phyIndex;

                phyIndex = 0;
                Dictionary<UInt64, int> unitIDAndIndex = new Dictionary<UInt64, int>();
                foreach (AoUnit aoUnit in odsRec.UnitGroup.Units)
                {
                    // Each unit's dimension index is remapped through the table above. A unit must
                    // refer to a dimension that was added in this file, otherwise the dictionary
                    // indexer throws and the merge aborts.
                    aoUnit.PhyDimentionIndex = phyDimensionIDAndIndex[aoUnit.PhyDimentionId];
                    nvODS.AddUnit(aoUnit);
                    // Unit and quantity indices are offset in the same way, but here every entry
                    // is added, so the totals advance by the full collection counts.
                    unitIDAndIndex[aoUnit.Id] = phyIndex++ + sumUntIndex;
                }
                sumUntIndex += odsRec.UnitGroup.Units.Count;
                phyIndex = 0;
                Dictionary<UInt64, int> qttIDAndIndex = new Dictionary<UInt64, int>();
                foreach (AoQuantity aoQTT in odsRec.QuantityGroup.Quantities)
                {
                    nvODS.AddQuantity(aoQTT);
                    qttIDAndIndex[aoQTT.Id] = phyIndex++ + sumQttIndex; 
                }
                sumQttIndex += odsRec.QuantityGroup.Quantities.Count;
                 
                foreach (AoMeasurementQuantity aoMeasQtt in odsRec.MeasQuantities)
                {
                    // Measurement quantities are linked to the merged quantity and unit indices
                    // before being added, using this file's remap tables.
                    aoMeasQtt.QuantityIndex = qttIDAndIndex[aoMeasQtt.QuantityId];
                    aoMeasQtt.UnitIndex = unitIDAndIndex[aoMeasQtt.UnitId];
                    // A measurement quantity whose only local column is independent is held back
                    // and added after all files, so these end up after every other measurement
                    // quantity in the merged instance.
                    if (aoMeasQtt.LocalColumns.Count == 1 && aoMeasQtt.LocalColumns[0].Independent==1)
                    {
                        measHaveMultiColumns.Add(aoMeasQtt);
                    }
                    else
                    {
                        nvODS.AddMeasurementQuantity(aoMeasQtt);
                    }
                    // Parameters without a parent set get this set as parent. The set is
                    // registered in the merged instance and linked back to its measurement
                    // quantity.
                    AoParameterSet aoParamSet = aoMeasQtt.ParameterSet;
                    foreach (AoParameter aop in aoParamSet.Parameters)
                    {
                        if (aop.ParameterSet == null)
                        {
                            aop.ParameterSet = aoParamSet;
                        }
                    }
                    nvODS.ParamSets.Add(aoParamSet);
                    (aoParamSet as NVHParameterSet).MeaQuantity = aoMeasQtt;
                }
                foreach (AoSubmatrix aoSubMatrix in odsRec.Submatrices)
                {
                    // Submatrices are moved to the merged measurement. Local columns with
                    // Independent 1 are marked as independent axes, 0 as dependent, and any other
                    // value keeps its axis type.
                    aoSubMatrix.Measurement = rec.Measurement;
                    foreach (AoLocalColumn aoLocalColumn in aoSubMatrix.LocalColumns)
                    {
                        if (aoLocalColumn.Independent == 1)//通道值
                        {
                            (aoLocalColumn as NVHLocalColumn).AxisType = NVHAxisType.INDEPENDENT;
                        }
                        else if (aoLocalColumn.Independent == 0)//索引值
                        {
                            (aoLocalColumn as NVHLocalColumn).AxisType = NVHAxisType.DEPENDENT;
                        }
                    }
                    nvODS.AddSubmatrix(aoSubMatrix);
                }

                // Test equipment parts are moved to the merged measurement after their old
                // measurement links are cleared, so no part still references the source file's
                // measurement.
                NVHMeasurement oldMeasurement = odsRec.Measurement as NVHMeasurement;
                if (oldMeasurement.Equipments != null)
                {
                    foreach (AoTestEquipmentPart aoBTestEquipment in oldMeasurement.Equipments)
                    {
                        if (aoBTestEquipment.Measurements != null)
                        {
                            aoBTestEquipment.Measurements.Clear();
                        }
                        rec.Measurement.AddTestEquipment(aoBTestEquipment);
                    }
                }

                firstOds = false;
                if (odsRec != null)
                {
                    // The source recording is closed, and its converted ATFX file is deleted
                    // unless it existed before this merge started.
                    odsRec.Close();
                }
                if (!lstAtfxFile.Contains(replaceExtensionToAtfx))
                {
                    Utility.DeleteFileEx(replaceExtensionToAtfx);
                }
            }

            // The held-back measurement quantities are added now, after every file has contributed
            // its regular ones.
            foreach (var record in measHaveMultiColumns)
            {
                nvODS.AddMeasurementQuantity(record);
            }

            // The merged file takes the folder's own name, e.g. folder "Run5" gives
            // "Run5/Run5.atfx" inside that folder. With a trailing separator, Path.GetFileName
            // returns an empty string and the file is named ".atfx".
            var file4Save = Path.Combine(nasFolderPath, Path.GetFileName(nasFolderPath) + ".atfx");
            rec.Write(file4Save);
            rec.Close();

            foreach (var file in recordFilesDat)
            {
                // A .dat file is post-processed only when a .ext file with the same base name was
                // found in the folder.
                if (recordFilesPEAK.Contains(Path.ChangeExtension(file,PEAKExtension)))
                {
                    var PeakFile = Path.ChangeExtension(file, PEAKExtension);

                    long fileSize = 0;
                    int maxChannel=0;
                    int maxMinChannel, minMaxChannel, minMinChannel ;
                    minMaxChannel=minMinChannel= maxMinChannel =0;

                     // The min/max information is queried first. The .ext content is appended only
                     // when that query returns false and both files still exist, so a .dat that
                     // already reports extract info is not extended again.
                     var peakstatus = RecordingManager.Manager.GetMinMaxExtractInfo(file, ref fileSize, ref maxChannel, ref minMaxChannel, ref minMinChannel, ref maxMinChannel);

                     if (File.Exists(file) && File.Exists(PeakFile) && !peakstatus)
                    {
                        using (FileStream originalFS = new FileStream(file, FileMode.Open, FileAccess.ReadWrite))
                        {
                            // The length before appending is kept because it is the value the
                            // trailer must hold afterwards.
                            long recFileSize = originalFS.Length;
                            using (FileStream extFS = File.OpenRead(PeakFile))
                            {
                                originalFS.Seek(0, SeekOrigin.End);
                                // The whole .ext file is copied onto the end of the .dat file in
                                // 128 KiB chunks until Read returns 0.
                                byte[] buffer = new byte[131072];
                                while (true)
                                {
                                    int read = extFS.Read(buffer, 0, buffer.Length);
                                    if (read > 0)
                                    {
                                        originalFS.Write(buffer, 0, read);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                buffer = null;
                            }
                            originalFS.Flush();
                            // The appended content is checked at a fixed distance from the new
                            // end: an 8-byte flag 1056 bytes from the end, then an 8-byte stored
                            // size at 1048 from the end. If the flag matches and the stored size
                            // differs from the pre-append length, that length is written over it.
                            originalFS.Seek(-1056L, SeekOrigin.End);
                            using (BinaryReader peeksReader = new BinaryReader(originalFS))
                            {
                                Int64 flag = peeksReader.ReadInt64();
                                if (flag == CommonConstant.MinMaxFlag)
                                {
                                    fileSize = peeksReader.ReadInt64();

                                    if (fileSize != recFileSize)
                                    {
                                        using (BinaryWriter pWriter = new BinaryWriter(originalFS))
                                        {
                                            originalFS.Seek(-1048L, SeekOrigin.End);
                                            pWriter.Write(recFileSize);
                                        }
                                    }
                                }
                            }
                        }
                    }                
                }               
            }


            IRecording retRec;
            // The merged file is reopened through RecordingManager, and that instance is what
            // callers receive. It can be null if the manager does not open the file.
            RecordingManager.Manager.OpenRecording(file4Save, out retRec);

            return retRec;

        }

        #region New LB Recording Import

        public static IRecording ImportFile(String path, bool reload = false)
        {
            // Always returns null regardless of path or reload.
            return null;
        }

        private static bool OnSignalODSPropertiesRequired(SignalAdapterStructure sas, int sigIndex, out SignalProperties sigProperties, out bool bApplyToRemaining)
        {
            // Both helpers only forward to the same-named RecordingManager methods.
            return RecordingManager.Manager.OnSignalODSPropertiesRequired(sas, sigIndex, out sigProperties, out bApplyToRemaining);
        }

        private static void OnRecordingPropertiesRequired(int signalcount)
        {
            RecordingManager.Manager.OnRecordingPropertiesRequired(signalcount);
        }

        #endregion

        public static void ApplyEUSetting(ISignal signal)
        {
            // Signals of these NVH types, SLM histograms or signals, and OT statistic phase
            // signals keep their stored units unchanged.
            if (signal.Properties.nvhType == _NVHType.NVH_A3 ||
                signal.Properties.nvhType == _NVHType.NVH_X2 ||
                signal.Properties.nvhType == _NVHType.NVH_X3 ||
                signal.Properties.nvhType == _NVHType.NVH_Y3 ||
                signal.Properties.isSLMHistogram ||
                signal.Properties.isSLMSignal == true) return;

            if (signal.Properties.isOTStatisticPhase) return;

            // Each dimension is handled independently: 0 is X, 1 is Y, and higher indices use the
            // Z defaults.
            for (int i=0; i<(int)signal.Dimension;i++)
            {
                double weight = -1;
                var physicDim = signal.GetPhysicDimension(i);
                if (physicDim == null)
                {
                    // Without a stored physical dimension, one is derived from the dimension's
                    // quantity. If none can be found, the dimension is skipped.
                    physicDim = SensitivityController.GetPhyDimensionByQuantity(signal.GetQuantity(i));
                    if (physicDim == null) continue;
                }
                NVHUnit euUnit=null;
                // The EU choice comes from a different SensitivityController method depending on
                // whether the software mode is VDC or VDS. Both return the chosen unit and a
                // weight.
                if (!SoftwareModeExtension.IsVDCOrVDS(RecordingManager.Manager.SoftwareMode))
                {
                    euUnit = SensitivityController.GetSelectedEU(physicDim, signal.GetQuantity(i), out weight);
                }
                else
                {
                    euUnit = SensitivityController.GetVDCSelectedEU(physicDim, signal.GetQuantity(i), out weight);
                }
                // A unit is applied only when the lookup found one and gave a weight above 0.
                // Otherwise the dimension keeps its current unit.
                if (weight > 0 && euUnit!=null)
                {
                    string unitName;
                    double factor, offset;

                    // A chosen unit with an empty name means the signal's own default unit, factor
                    // and offset for that axis are used instead of the unit's values.
                    if (string.IsNullOrEmpty(euUnit.Name))
                    {
                        if (i == 0)
                        {
                            unitName = signal.Properties.xUnit;
                            factor = signal.Properties.defaultFactorX;
                            offset = signal.Properties.defaultOffsetX;
                        }
                        else if (i == 1)
                        {

                            if (signal.Properties.nvhType == _NVHType.NVH_3ROWORDER) continue;
                            // Y units of 3-row order signals are never changed. Otherwise "^2" is
                            // turned into the superscript form, e.g. "Pa^2" becomes "Pa²".
                            unitName = signal.Properties.yUnit.Replace("^2", "²");
                            factor = signal.Properties.defaultFactorY;
                            offset = signal.Properties.defaultOffsetY;

                        }
                        else
                        {
                            unitName = signal.Properties.zUnit;
                            factor = signal.Properties.defaultFactorZ;
                            offset = signal.Properties.defaultOffsetZ;
                        }
                    }
                    else
                    {
                        if (i == 1 && signal.Properties.nvhType == _NVHType.NVH_3ROWORDER) continue;
                        unitName = euUnit.Name;
                        factor = euUnit.Factor;
                        offset= euUnit.Offset;
                    }
                    if (weight > 1 && !string.IsNullOrEmpty(euUnit.Name))
                    {
                        unitName = euUnit.Name;
                    }
                    // Unit name, factor and offset are written to the signal together for this
                    // dimension.
                    signal.SetUnit(i, unitName, factor, offset);                   
                }
            }
        }

        private static void AddPowerPostfix(ref string unit, string power)
        {
            // A unit that already ends with the power, or that contains a division, is wrapped
            // before the power is added: "m/s" with "²" becomes "(m/s)²", "m²" becomes "(m²)²",
            // and plain "m" becomes "m²".
            if (unit.EndsWith(power)||unit.Contains("/"))
            {
                unit = string.Format("({0}){1}", unit, power);
            }
            else
            {
                unit = string.Format("{0}{1}", unit, power);
            }
        }

        public static void ApplyEUSetting(IRecording rec)
        {
            // The SignalCount check comes first, so a recording that reports no signals is left
            // untouched without accessing Signals.
            if (rec.SignalCount > 0)
            {
                foreach(var item in rec.Signals)
                {
                    ApplyEUSetting(item);
                }                
            }
        }

        #region 导出录音

        /// <summary>
        /// 导录音
        /// </summary>
        /// <param name="orignalPath">原始录音路径</param>
        /// <param name="savePath">保存路径</param>
        /// <param name="hanlder">导出状态监视器</param>
        /// <returns></returns>
        public static ExportRecordingResult ExportRecording(string orignalPath, string savePath, RecordingExportedEventHandler hanlder)
        {

            // The target format comes from the save path's file name. The source is opened with
            // the static CreateRecording, which may return null for an unknown type.
            RecordingType type = RecordingManager.Manager.GetRecordingTypeByFileName(savePath);
            IRecording originalRec = CreateRecording(orignalPath);

            try
            {
                if (originalRec == null)
                {
                    return ExportRecordingResult.OrignalRecordingError;
                }

                // The caller's handler is attached to the recording's RecordingExported event for
                // the duration of the export.
                originalRec.RecordingExported += hanlder;

                if (originalRec.CanExport(type))
                {
                    try
                    {
                        bool rslt;
                        rslt = originalRec.Export(type, savePath);
                        if (rslt)
                            return ExportRecordingResult.Successfully;
                        else
                            return ExportRecordingResult.Failed;
                    }
                    catch (Exception ex)
                    {
                        if (hanlder != null)
                        {
                            RecordingExportArgs exportArgs = new RecordingExportArgs();
                            exportArgs.ExportException = ex;
                            // An export exception is sent to the handler with a null sender and
                            // the exception in the arguments, and the method then returns Failed.
                            hanlder(null, exportArgs);
                        }

                        return ExportRecordingResult.Failed;
                    }
                }
                else
                {
                    return ExportRecordingResult.UnsupportFormat;
                }
            }
            catch (Exception)
            {

                return ExportRecordingResult.Failed;
            }
            finally
            {
                // The source is closed through RecordingManager by its path on every exit,
                // including success.
                if (originalRec != null)
                {
                    RecordingManager.Manager.CloseRecording(originalRec.RecordingProperty.RecordingPath);
                }
            }
        }

        /// <summary>
        /// 导录音
        /// </summary>
        /// <param name="orignalPath">原始录音路径</param>
        /// <param name="savePath">保存路径</param>
        /// <param name="hanlder">导出状态监视器</param>
        /// <returns></returns>
        public static void ExportRecording(string orignalPath, string savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            RecordingType type = RecordingManager.Manager.GetRecordingTypeByFileName(savePath);
            if (delStatus != null)
            {
                // The status is reported only when a callback exists. The status object itself is
                // assumed to be non-null whenever a callback is given.
                status.ExportInformation = "Initializing Recording Instance";
                delStatus(status);
            }

            var needBacktodataset = false;

            // When the source is a NAS file whose ATFX sibling is already open in
            // RecordingManager, needBacktodataset is set and the recording is not closed
            // afterwards, so the already open dataset stays usable.
            if (RecordingManager.Manager.GetRecordingTypeByFileName(orignalPath) == RecordingType.NAS && RecordingManager.Manager.IsRecordingOpening(Path.ChangeExtension(orignalPath, CommonConstant.atfxFileExt)))
            {
                needBacktodataset = true;
            } 
            IRecording originalRec = CreateRecording(orignalPath);
            // NAS sources are exported with isODSRec true, which sends an ATFX target through the
            // file copy route instead of Export.
            ExportRecording(originalRec, savePath, delStatus, status, RecordingManager.Manager.GetRecordingTypeByFileName(orignalPath) == RecordingType.NAS);

            if (originalRec != null && RecordingManager.Manager.GetRecordingTypeByFileName(orignalPath) == RecordingType.NAS && !needBacktodataset)
            {
                originalRec.Close();
            }
        }

        /// <summary>
        /// 导出NAS文件夹录音
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="delStatus"></param>
        /// <param name="status"></param>
        public static void ExportNASFolderRecording(string folderPath, Action<ExportStatus> delStatus, ExportStatus status)
        {

            // Progress is reported at 5% before merging and 20% after. The export that follows
            // continues from 30%.
            if (delStatus != null)
            {
                status.ExportInformation = "Starting recording creation prep.";
                status.Percent = 5;
                delStatus(status);
            }

            IRecording orignalRec = CreateNASFolderRecording(folderPath);

            if (delStatus != null)
            {
                status.ExportInformation = "Recording creation prep finished.";
                status.Percent = 20;
                delStatus(status);
            }

            // The target is the same folder-named ATFX file the merge wrote. When the merged
            // recording's RecordingPath equals it, the copy step inside ExportRecording is
            // skipped.
            ExportRecording(orignalRec, Path.Combine(folderPath, Path.GetFileName(folderPath) + ".atfx"), delStatus, status,true);
            if (orignalRec != null)
            {
                orignalRec.Close();
            }
        }

        /// <summary>
        /// 导录音
        /// </summary>
        /// <param name="orignalPath">原始录音路径</param>
        /// <param name="savePath">保存路径</param>
        /// <param name="hanlder">导出状态监视器</param>
        /// <returns></returns>
        public static void ExportRecording(IRecording origRecording, string savePath, Action<ExportStatus> delStatus, ExportStatus status, bool isODSRec=false)
        {
            try
            {
                // WAV and TDMS targets require at least one time signal. Without one the export is
                // cancelled before anything is written.
                RecordingType type = RecordingManager.Manager.GetRecordingTypeByFileName(savePath);
                var bExistTime = false;
                if ((type == RecordingType.WAV || type == RecordingType.TDMS) && origRecording.Signals.Count > 0)
                {
                    foreach (var signal in origRecording.Signals)
                    {
                        if (signal.Type == SignalType.Time)
                        {
                            bExistTime = true;
                            break;
                        }
                    }
                }
                if (!bExistTime && ((type == RecordingType.WAV || type == RecordingType.TDMS)))
                {

                    if (delStatus != null)
                    {
                        status.IsExportSuccessed = false;
                        status.ExportInformation = "Cancel Export Process WAV Exist Freq Signal";
                        delStatus(status);
                    }
                    return;
                }

                if (origRecording == null)
                {
                    if (delStatus != null)
                    {
                        status.IsExportSuccessed = false;
                        status.ExportInformation = "Original Recording Is NULL";

                    }
                    return;
                }

                // For an ODS source going to an ATFX target, the files are copied rather than
                // converted: the data file with the ATFX data extension first, then the ATFX file
                // itself.
                if (isODSRec&&type == RecordingType.ODS_ATF_XML)
                {
                    if (delStatus != null)
                    {
                        status.ExportInformation = "Starting Export";
                        delStatus(status);
                    }
                    var orignalFile = Path.ChangeExtension(origRecording.RecordingProperty.RecordingPath, CommonConstant.atfxFileDataExt);
                    var orignalAtfxFile = origRecording.RecordingProperty.RecordingPath;
                    var saveFile = Path.ChangeExtension(savePath, CommonConstant.atfxFileDataExt);

                    if (status != null)
                    {
                        status.CurrentExportDestFileName = savePath;
                        status.ExportInformation = string.Format("Recording_ExportRecordingData {0}-{1}", 30, 100);
                        status.Percent = 30;
                        delStatus(status);
                    }
                    // Nothing is copied when source and target are the same path. Existing target
                    // files are overwritten.
                    if (orignalAtfxFile != savePath)
                    {
                        File.Copy(orignalFile, saveFile, true);


                        if (status != null)
                        {
                            status.CurrentExportDestFileName = savePath;
                            status.ExportInformation = string.Format("ExportRecordingData {0}-{1}", 80, 100);
                            status.Percent = 80;
                            delStatus(status);
                        }

                        File.Copy(orignalAtfxFile, savePath, true);
                    }
                    if (status != null)
                    {
                        status.CurrentExportDestFileName = savePath;
                        status.ExportInformation = string.Format("ExportRecordingData {0}-{1}", 90, 100);
                        status.Percent = 90;
                        delStatus(status);
                    }
                    // When the target's base name differs, the copied ATFX would still name the
                    // old data file. Each child of the document element's third child has its
                    // second child's text replaced with the new data file name. XmlResolver is
                    // null, so loading fetches no external resources.
                    if (Path.GetFileNameWithoutExtension(orignalAtfxFile) != Path.GetFileNameWithoutExtension(savePath) && File.Exists(savePath))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(savePath);

                        XmlNode root = doc.DocumentElement.ChildNodes[2];
                        foreach (XmlNode node in root.ChildNodes)
                        {
                            XmlNode fileURL = node.ChildNodes[1];
                            fileURL.InnerText = Path.GetFileName(saveFile);
                        }

                        doc.Save(savePath);
                        doc = null;
                    }

                    if (status != null)
                    {
                        status.CurrentExportDestFileName = savePath;
                        status.ExportInformation = string.Format("ExportRecordingData {0}-{1}", 100, 100);
                        status.Percent = 100;
                        delStatus(status);
                    }

                    if (delStatus != null)
                    {
                        // Success on this route means the target file exists and the last reported
                        // percent was 100. A user cancel takes priority in the message.
                        status.IsExportSuccessed = (File.Exists(savePath) && status.Percent == 100);
                        if (status.IsCancelRequired)
                        {
                            status.ExportInformation = "Export Process Cancel By User";
                        }
                        else if (status.IsExportSuccessed)
                        {
                            status.ExportInformation = "Conversion Success";
                            status.Percent = 100;

                        }
                        else if (!status.IsExportSuccessed && status.ExporteException == null)
                        {
                            status.ExportInformation = "Export Failed By Unknown Exception";
                        }
                    }


                }
                else
                {
                    // Every other source/target pair goes through the recording's own Export,
                    // which updates status and percent itself.
                    if (origRecording.CanExport(type))
                    {
                        if (delStatus != null)
                        {
                            status.ExportInformation = "Starting Export";
                            delStatus(status);
                        }

                        var ret = origRecording.Export(type, savePath, delStatus, status);

                        if (delStatus != null)
                        {
                            // A true result counts as success only when the last reported percent
                            // is 100 or 50. Success then forces the percent to 100.
                            status.IsExportSuccessed = ret && (status.Percent == 100 || status.Percent == 50);
                            if (status.IsCancelRequired)
                            {
                                status.ExportInformation = "Export Process Cancel By User";
                            }
                            else if (status.IsExportSuccessed)
                            {
                                status.ExportInformation = "Export Success";
                                status.Percent = 100;

                            }
                            else if (!status.IsExportSuccessed && status.ExporteException == null)
                            {
                                switch (type)
                                {
                                    // A failed RPC short binary time export keeps whatever message
                                    // Export left in the status, while other types get a generic
                                    // failure text.
                                    case RecordingType.RPC_SHORT_BIN_TIME:
                                        break;

                                    default:
                                        status.ExportInformation = "Export Failed By Unknown Exception";
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // This branch sets the status but does not call the callback itself. The
                        // call in finally delivers it.
                        status.IsExportSuccessed = false;
                        status.ExportInformation = "Recording Format Not Supported";
                    }
                }
            }
            catch (Exception ex)
            {
                if (delStatus != null)
                {
                    // Any exception is stored in the status with its message, but only when a
                    // callback exists to report it.
                    status.ExporteException = ex;
                    status.IsExportSuccessed = false;
                    status.ExportInformation = ex.Message;
                }
            }
          
            finally
            {
                // The source is closed through RecordingManager only when the status asks for it,
                // so callers control whether the recording stays open after export.
                if (origRecording != null&&status!=null&&status.IsRecordingShouldClose)
                {
                    RecordingManager.Manager.CloseRecording(origRecording.RecordingProperty.RecordingPath);
                }
                // The callback always receives the final status here, once more after any reports
                // already made above.
                if (delStatus != null) delStatus(status);
                
            }
        }

        #endregion

        #region usefulfunction

        private static void ShowStatus(String msg, Int32 percent,ref bool isUserCancel, Action<ExportStatus> delStatus,ExportStatus status)
        {

            if (status != null)
            {
                // The cancel flag is read from the status before it is updated. The status counts
                // as successful exactly when percent is 100, and nothing happens when status is
                // null.
                isUserCancel = status.IsCancelRequired;
                status.ExportInformation = msg;
                status.Percent = percent;
                status.IsExportSuccessed = percent == 100;
                delStatus(status);
            }

        }

        #endregion


        #region 事件处理

        /// <summary>
        /// 轰发录音导出事件
        /// </summary>
        /// <param name="e">事件参数</param>
        protected virtual void OnRecordingExported(RecordingExportArgs e)
        {
            // The event is raised with this recording as sender. With no subscribers nothing
            // happens.
            if (this.recordingExported != null)
            {
                this.recordingExported(this, e);
            }
        }

        #endregion

        protected int DoubleCompare(int index1, int index2, double[] list)
        {
            // The same index always compares equal without reading the array.
            if (index1 == index2)
            {
                return 0;
            }

            double value1 = list[index1];
            double value2 = list[index2];

            double tolerance = 0.00000001;

            double flt = value1 - value2;

            // Only positive differences below 1e-8 count as equal. With 1.000000005 and 1.0 the
            // result is 0, but with the arguments swapped the difference is -5e-9 and the result
            // is -1.
            if ((flt < tolerance) && (flt > 0) || flt == 0)
            {
                return 0;
            }

            else if (flt > 0)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        #region IAnnotatable Members

        public IList<AnnotationItem> Annotations
        {
            get
            {
                // The list is created on first access, so Annotations never returns null.
                if (this.annotationItems == null)
                {
                    this.annotationItems = new List<AnnotationItem>();
                }
                return this.annotationItems;
            }
        }

        public IList<AnnotationItem> SearchAnnotation(string searchPattern)
        {
            List<AnnotationItem> ret = new List<AnnotationItem>();
            foreach (AnnotationItem ele in this.Annotations)
            {
                // A name matches when it contains the pattern using the culture-sensitive,
                // case-sensitive string.IndexOf. An empty pattern matches every annotation.
                if (ele.Name.IndexOf(searchPattern) > -1)
                {
                    ret.Add(ele);
                }
            }
            return ret;
        }

        public List<AnnotationItem> GetAnnotationByType(AnnotationType type)
        {
            List<AnnotationItem> ret = new List<AnnotationItem>();
            foreach (AnnotationItem ele in this.Annotations)
            {
                if (ele.AnnotationType == type)
                {
                    ret.Add(ele);
                }
            }
            return ret;
        }

        public AnnotationItem GetAnnotationByName(string name)
        {
            // Returns the first annotation whose name matches exactly, or null.
            AnnotationItem item = null;
            foreach (AnnotationItem ele in this.Annotations)
            {
                if (ele.Name == name)
                {
                    item = ele;
                    break;
                }
            }
            return item;
        }

        public List<AnnotationItem> GetAnnotationByTypeAndIdentity(AnnotationType type, string idendity)
        {
            List<AnnotationItem> ret = new List<AnnotationItem>();
            foreach (AnnotationItem ele in this.Annotations)
            {
                // Both type and identity must match. Identity is compared with ordinal string
                // equality.
                if (ele.AnnotationType == type && ele.Identity == idendity)
                {
                    ret.Add(ele);
                }
            }
            return ret;
        }

        public bool AddAnnotation(AnnotationItem item)
        {
            if (this.annotationItems == null)
            {
                this.annotationItems = new List<AnnotationItem>();
            }

            // Duplicates are judged by the item's equality and rejected with false. The list is
            // created on first use, as in the getter.
            if (!this.annotationItems.Contains(item))
            {
                this.annotationItems.Add(item);

                return true;
            }

            return false;
        }

        public bool RemoveAnnotation(AnnotationItem item)
        {
            // With no list or an empty list there is nothing to remove, so the result is false.
            if (this.annotationItems == null||this.annotationItems.Count==0)
            {
                return false;
            }

            return this.annotationItems.Remove(item);
        }

        public bool ClearAnnotation()
        {
            // False means there was nothing to clear, not that clearing failed.
            if (this.annotationItems == null || this.annotationItems.Count == 0)
            {
                return false;
            }

            this.annotationItems.Clear();
            return true;
        }

        public virtual bool SaveAnnotations()
        {
            // The base reports true without saving. Close treats true as a possible file change
            // and compares sizes, so subclasses that write nothing could return false to skip that
            // step.
            return true;
        }

        public virtual bool LoadAnnotations()
        {
            // Called by AddSignal on annotatable signals. The base does nothing and reports
            // success.
            return true;
        }

        protected List<AnnotationItem> annotationItems;

        #endregion

        #region Enable Disable
        public bool EnableExportation
        {
            get
            {
                return !this.bDisableExportation;
            }
            set
            {
                // The backing flag stores the opposite of the property. It changes only when it
                // currently equals the new value: setting true while bDisableExportation is true
                // makes it false, and setting true while it is already false leaves it unchanged.
                if (this.bDisableExportation == value)
                {
                    this.bDisableExportation = !value;
                }
            }
        }
        #endregion


        #region Public Method
        private static object rec2datLocker = new object();

        #endregion
    }
}
