/*
 * Abstract base for recordings held as ODS ATF XML data. It keeps an ODS instance model,
 * documentation, a base model version and external file components, all created anew in
 * InternalInitialize. The Add methods write into the instance or the external files and return
 * their result. Most model getters call PrepareRead first, so the file at RecordingPath is read on
 * first access. Signal queries go through the indexer and return defaults when a signal is
 * missing. Review status is read from a separate binary file, and Close releases the model and
 * disposes the file components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ASAM.ODS.ATFXML;
using EDM.RecordingInterface;
using ASAM.ODS.BaseModel;
using Common;
using ASAM.ODS.NVH;

namespace EDM.Recording
{
    /// <summary>
    /// EDM的ODS数据文件抽象类，所有EDM ODS Recording都要继承该类
    /// ODS attribute
    /// </summary>
    public abstract class ODSRecording : CommonRecording
    {
        protected BaseModelVersion baseModelVersion; //basemodel 版本号
        protected Documentation documentation;
        protected ExternalFiles externalFiles;
        /// <summary>
        /// Created in InternalInitialize, replaceable through the ODSInstance setter, and set to
        /// null by Close; getters that use it after Close fail.
        /// </summary>
        internal ODSInstance odsInstance;            //标准ODS数据
        protected List<ChannelSensitivity> chnSensitivities;

        protected ODSRecording()
        {
        }

        protected ODSRecording(string recordingPath)
            : base(recordingPath)
        {
        }

        protected ODSRecording(IRecording recording)
            : base(recording)
        {
        }

        protected ODSRecording(IRecording recording, string recordingPath)
            : base(recording, recordingPath)
        {
        }

        protected override void InternalInitialize()
        {
            // Each call replaces the model and the three documentation objects with fresh,
            // initialized ones.
            odsInstance = new NVHODSInstance();

            documentation = new Documentation();
            documentation.Initialize();
            baseModelVersion = new BaseModelVersion();
            baseModelVersion.Initialize();
            externalFiles = new ExternalFiles();
            externalFiles.Initialize();
        }

        #region Add methods
        //add AoChannelTable into ODSInstance
        public bool AddChannelTable(Common.ChannelTable chanTable)
        {
            // Like the other Add methods, this writes straight into odsInstance without calling
            // PrepareRead and returns its success flag.
            return odsInstance.AddChannelTable(chanTable);
        }

        public bool AddChannelTable(Common.SpiderChannelTable chanTable)
        {
            return odsInstance.AddChannelTable(chanTable);
        }

        //add AoMeasurement into ODSInstance
        public bool AddMeasurement(AoMeasurement measurement)
        {
            return odsInstance.AddMeasurement(measurement);
        }

        //add AoEnvironment into ODSInstance
        public bool AddEnvironment(AoEnvironment environ)
        {
            return odsInstance.AddEnvironment(environ);
        }

        //add AoPhysicalDimension into ODSInstance
        public bool AddPhysicalDimension(AoPhysicalDimension dim)
        {
            return odsInstance.AddPhysicalDimension(dim);
        }

        //add AoUnit into ODSInstance
        public bool AddUnit(AoUnit unit)
        {
            return odsInstance.AddUnit(unit);
        }

        //add AoUnit into ODSInstance
        public bool AddUnit(AoUnit unit, bool bAsignIndex)
        {
            return odsInstance.AddUnit(unit, bAsignIndex);
        }

        //add Quantity into ODSInstance
        public bool AddQuantity(AoQuantity quantity)
        {
            return odsInstance.AddQuantity(quantity);
        }

        //add measurement quantity into ODSInstance 
        public bool AddMeasurementQuantity(AoMeasurementQuantity measQuantity)
        {
            return odsInstance.AddMeasurementQuantity(measQuantity);
        }

        //add measurement quantity into ODSInstance 
        public bool AddMeasurementQuantity(AoMeasurementQuantity measQuantity, bool bAsignIndex)
        {
            return odsInstance.AddMeasurementQuantity(measQuantity, bAsignIndex);
        }

        //add AoSubmatrix into ODSInstance
        public bool AddSubmatrix(AoSubmatrix signal)
        {
            return odsInstance.AddSubmatrix(signal);
        }

        //add AoLocalColumn into ODSInstance
        public bool AddLocalColumn(AoLocalColumn column)
        {
            return odsInstance.AddLocalColumn(column);
        }

        //add AoLocalColumn into ODSInstance
        public bool AddLocalColumn(AoLocalColumn column, bool bAsignIndex)
        {
            return odsInstance.AddLocalColumn(column, bAsignIndex);
        }

        //add AoUser into ODSInstance
        public bool AddUser(AoUser user)
        {
            return odsInstance.AddUser(user);
        }

        public bool AddAny(AoAny any)
        {
            return odsInstance.AddAny(any);
        }

        //add AoParameterSet into ODSInstance
        public bool AddParameterSet(AoParameterSet paramSet)
        {
            return odsInstance.AddParameterSet(paramSet);
        }

        //add ExternalFileComponent into ExternalFiles
        public bool AddExternalComponent(ExternalFileComponent comp)
        {
            // Unlike the other Add methods, this goes to externalFiles, not the ODS instance.
            return externalFiles.AddFileComponent(comp);
        }

        /// <summary>
        /// get an <see cref="ExternalFileComponent"/> by it's reference Id.
        /// </summary>
        /// <param name="id"> the reference Id</param>
        /// <returns>
        /// the <see cref="ExternalFileComponent"/> which has the reference Id;
        /// null if the component cann't be find.
        /// </returns>
        public ExternalFileComponent GetFileComponentByRefID(ulong id)
        {
            // A linear scan that returns the first component with a matching RefID.
            foreach (var com in externalFiles.FileComponents)
            {
                if (com.RefID == id)
                {
                    return com;
                }
            }
            return null;
        }

        /// <summary>
        /// free the signal buffer
        /// </summary>
        public void FreeAllFileComponents()
        {
            // Components are disposed but stay in the collection.
            foreach (var comp in externalFiles.FileComponents)
            {
                comp.Dispose();
            }
        }

        /// <summary>
        /// One flag serves both ReviewStatus and ReviewDSAStatus. Once either has been read, the
        /// other returns its dictionary as it is. A false result from GetReviewStatus still sets
        /// the flag; an exception leaves it unset, so the next access tries again.
        /// </summary>
        bool readReviewStatus = false;
        public Dictionary<int, Common.Spider.VCSParamsDSP> reviewStatus = new Dictionary<int, Common.Spider.VCSParamsDSP>();
        public Dictionary<int, Common.DSAParam> reviewdsaStatus = new Dictionary<int, Common.DSAParam>();
        public string extractGuid = null;
        public Dictionary<int, Common.Spider.VCSParamsDSP> ReviewStatus
        {
            get
            {
                if(!readReviewStatus)
                {
                    try
                    {
                        GetReviewStatus(reviewStatus);
                        readReviewStatus = true;
                    }
                    catch(Exception)
                    {

                    }
                }
                return reviewStatus;
            }
        }

        public Dictionary<int, Common.DSAParam> ReviewDSAStatus
        {
            get
            {
                if (!readReviewStatus)
                {
                    try
                    {
                        GetReviewStatus(reviewdsaStatus);
                        readReviewStatus = true;
                    }
                    catch (Exception)
                    {

                    }
                }
                return reviewdsaStatus;
            }
        }

        /// <summary>
        /// The review file is a sequence of records, each an Int32 frame index followed by the
        /// unmanaged bytes of one T. Each record is stored under its index, and a repeated index
        /// overwrites the earlier one. At most as many records are read as the first signal has
        /// frames. Entries read before a failure stay in the dictionary.
        /// </summary>
        public bool GetReviewStatus<T>(Dictionary<int, T> review) where T:struct
        {
            string reviewFile = Documentation.ReviewFile;
            if (!File.Exists(reviewFile))
            {
                // If the documented path does not exist, the same file name is looked for in the
                // recording's own directory.
                string dir = Path.GetDirectoryName(this.RecordingProperty.RecordingPath);
                string name = Path.GetFileName(reviewFile);
                if (String.IsNullOrEmpty(dir) || String.IsNullOrEmpty(name))
                {
                    return false;
                }
                reviewFile = Path.Combine(dir, name);

                if (!File.Exists(reviewFile))
                    return false;
            }

            // The frame limit comes from the first signal; without an NVHSignal there, nothing is
            // read.
            NVHSignal nvhsignal = this[0] as NVHSignal;
            if (nvhsignal == null) return false;
            ulong numFrames = nvhsignal.FrameCount;


            // Marshal.SizeOf gives the unmanaged size of T, which is the byte count of each
            // record's payload.
            int size = Marshal.SizeOf(typeof(T));
            using (FileStream reviewFileStream = new FileStream(reviewFile, FileMode.Open, FileAccess.Read,
                FileShare.Read))
            using (BinaryReader binReader = new BinaryReader(reviewFileStream))
            {
                ulong countFilled = 0;
                // The post-increment caps reading at numFrames records; with numFrames 3, a fourth
                // record is never read.
                while (binReader.BaseStream.Position < binReader.BaseStream.Length && countFilled++ < numFrames)
                {
                    int index = binReader.ReadInt32();
                    // The accepted range is 0 to numFrames inclusive; any other index stops
                    // reading and returns false.
                    if (index < 0 || index > (int)numFrames)
                        return false;
                    byte[] buf = binReader.ReadBytes(size);
                    // The bytes pass through an unmanaged buffer so Marshal can lay them out as T;
                    // the buffer is freed after each record.
                    IntPtr ptr = Marshal.AllocHGlobal(size);
                    Marshal.Copy(buf, 0, ptr, size);
                    T v = (T)Marshal.PtrToStructure(ptr, typeof(T));
                    review[index] = v;
                    Marshal.FreeHGlobal(ptr);
                }
            }
            return true;
        }
        #endregion

        #region Common attributes
        public ASAM.ODS.ATFXML.Documentation Documentation
        {
            // No PrepareRead here, so this returns the object as it stands, even before the file
            // is read.
            get { return documentation; }
            set { documentation = value; }
        }

        public BaseModelVersion BaseModelVersion
        {
            get { return baseModelVersion; }
            set { baseModelVersion = value; }
        }

        public ApplicationModel AppModel
        {
            // Reads and writes odsInstance directly, without PrepareRead.
            get { return odsInstance.AppModel; }
            set { odsInstance.AppModel = value; }
        }

        public ICollection<AoMeasurementQuantity> MeasQuantities
        {
            get
            {
                // Loads the recording file on first access before returning the collection.
                PrepareRead();
                return odsInstance.MeasQuantities;
            }
        }

        public ICollection<AoSubmatrix> Submatrices
        {
            get
            {
                PrepareRead();
                return odsInstance.Submatrices;
            }
        }

        public ICollection<AoPhysicalDimension> PhyDimensions
        {
            get
            {
                PrepareRead();
                return odsInstance.PhyDimensions;
            }
        }

        public ICollection<AoParameterSet> ParamSets
        {
            get
            {
                PrepareRead();
                return odsInstance.ParamSets;
            }
        }

        public AoEnvironment Environment
        {
            get
            {
                PrepareRead();
                return odsInstance.Environment;
            }
        }

        public AoMeasurement Measurement
        {
            get
            {
                PrepareRead();
                return odsInstance.Measurement;
            }
        }

        public AoUnitGroup UnitGroup
        {
            get
            {
                PrepareRead();
                return odsInstance.UnitGroup;
            }
        }

        public AoQuantityGroup QuantityGroup
        {
            get
            {
                PrepareRead();
                return odsInstance.QuantityGroup;
            }
        }

        public AoUserGroup UserGroup
        {
            get
            {
                PrepareRead();
                return odsInstance.UserGroup;
            }
        }

        public ICollection<ASAM.ODS.BaseModel.AoAny> AnySet
        {
            get
            {
                PrepareRead();
                return odsInstance.AnySet;
            }
        }

        public InstanceCollection ODSObjects
        {
            get
            {
                PrepareRead();
                return odsInstance.ODSObjects;
            }
        }

        public ASAM.ODS.BaseModel.ODSInstance ODSInstance
        {
            get
            {
                // The getter triggers the file read, but the setter does not.
                PrepareRead();
                return odsInstance;
            }
            set { odsInstance = value; }
        }

        public virtual ExternalFiles ExternalFiles
        {
            get { return externalFiles; }
            internal set { externalFiles = value; }
        }

        public virtual List<ChannelSensitivity> ChnSensitivities
        {
            get
            {
                // The list is built on first use from each NVHTestEquipmentPart among the
                // measurement's equipments. It is built again whenever it is empty, so a recording
                // with no such equipment rescans on every access.
                if (chnSensitivities == null)
                {
                    chnSensitivities = new List<ChannelSensitivity>();
                }

                if (chnSensitivities.Count <= 0)
                {
                    if (ODSInstance != null && ODSInstance.Measurement.Equipments != null)
                    {
                        foreach (var equip in ODSInstance.Measurement.Equipments)
                        {
                            var eq = equip as NVHTestEquipmentPart;
                            if (eq != null)
                            {
                                ChannelSensitivity info = new ChannelSensitivity(eq);
                                chnSensitivities.Add(info);
                            }
                        }
                    }
                }
                return chnSensitivities;
            }
        }

        public override int SignalCount {
            get
            {
                // Signals already loaded take priority; otherwise the count comes from the
                // submatrices, which reads the file first.
                if (signals != null)
                {
                    return signals.Count;
                }
                else if(  Submatrices != null )
                {
                    return Submatrices.Count;
                }
                return 0;
            }
        }
        public override ulong GetSignalFrameCount(int signalIndex)
        {
            ISignal sig = this[signalIndex];
            if (sig != null)
            {
                return sig.FrameCount;
            }
            return 0;
        }

        public override string GetSignalName(int signalIndex)
        {
            ISignal sig = this[signalIndex];
            if (sig != null)
            {
                return sig.Name;
            }

            // A missing signal gets a 1-based placeholder name, so index 0 gives "UntitledSignal
            // 1".
            return String.Format("UntitledSignal {0}", (signalIndex + 1)); ;
        }

        public override ulong GetSignalFrameSize(int signalIndex)
        {
            ISignal sig = this[signalIndex];
            if (sig != null)
            {
                return sig.FrameSize;
            }
            return 0;
        }

        protected virtual bool IsFrequencySignal(int signalIndex)
        {
            // Uses odsInstance directly without PrepareRead; an index at or past the submatrix
            // count throws.
            AoSubmatrix submatrix = GetSubmatrixByIndex(signalIndex);
            AoLocalColumn column = submatrix.GetIndependentColumn();
            return IsFrequencySignal(column);
        }

        /// <summary>
        /// The quantity is taken from the column, or found by index when the column has none.
        /// Without a quantity the result is false.
        /// </summary>
        internal bool IsFrequencySignal(AoLocalColumn column)
        {
            // If the column has no quantity object, it is looked up by MeasurementQuantityIndex,
            // but only when that index is inside the collection.
            AoMeasurementQuantity measQuantity = column.MeasurementQuantity;
            if (measQuantity == null 
                && odsInstance.MeasQuantities != null 
                && odsInstance.MeasQuantities.Count > column.MeasurementQuantityIndex)
            {
                measQuantity = odsInstance.MeasQuantities[column.MeasurementQuantityIndex];
            }
            if (measQuantity != null)
            {
                AoPhysicalDimension phyDimension = measQuantity.Unit.PhysDimention;
                // Any time exponent other than 1 counts as frequency: a unit with exponent 1 (time
                // axis) gives false, and exponents of -1 or 0 give true.
                return phyDimension.TimeExp != 1;
            }
            else
            {
                return false;
            }
        }

        public override ulong GetSignalDimensionCount(int signalIndex)
        {
            ISignal sig = this[signalIndex];
            if (sig != null)
            {
                return sig.Dimension;
            }
            return 0;
        }

        public override string GetSignalUnit(int signalIndex, int dimensionIndex)
        {
            ISignal sig = this[signalIndex];
            if (sig != null)
            {
                return sig.GetUnit(dimensionIndex);
            }
            return string.Empty;
        }

        public AoSubmatrix GetSubmatrixByIndex(int index)
        {
            if (index >= odsInstance.Submatrices.Count)
            {
                // Only the upper bound is checked here; a negative index is left to the
                // collection.
                throw new IndexOutOfRangeException("GetSubmatrixByIndex: index is " + index);
            }
            return odsInstance.Submatrices[index];
        }

        public virtual bool IsFrequencySignal(AoSubmatrix submatrix)
        {
            AoLocalColumn localColumn = submatrix.GetIndependentColumn();
            return IsFrequencySignal(localColumn);
        }
        #endregion

        #region public override method
        public override bool Close()
        {
            // The model is released and the components disposed only after the base close
            // succeeds; otherwise nothing changes and false is returned.
            if (base.Close())
            {
                odsInstance = null;
                if (ExternalFiles != null && ExternalFiles.FileComponents != null)
                {
                    foreach (var comp in ExternalFiles.FileComponents)
                    {
                        comp.Dispose();
                    }
                }
                return true;
            }
            return false;
        }

        protected override void PrepareRead()
        {
            // Reads only when the recording has not been read and no read is running; onReading
            // keeps getters reached during Read from starting another read.
            if (!bReadOnce && !onReading)
            {
                onReading = true;
                // With no file at RecordingPath, nothing is read.
                if (File.Exists(RecordingProperty.RecordingPath))
                {
                    Read(RecordingProperty.RecordingPath);
                }

                onReading = false;
            }
        }

        protected override void RefreshRecordingProperty()
        {

        }
        #endregion
    }
}
