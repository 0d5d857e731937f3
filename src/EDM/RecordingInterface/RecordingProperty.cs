/*
 * Describes a saved recording file for display in a property grid: user, instrument, test note,
 * name, path, type, version, creation time and device serial numbers. Constructors fill readable
 * defaults and the saving version, which defaults to the executing assembly's version. The path
 * overload also takes the name from the file name, and the creation time from disk when the file
 * exists. The User, Instruments, TestNote and RecordingName setters ignore null or empty input
 * through AssignStringValue, while the other setters store anything. MasterSN derives a number
 * from the first entry of the comma-separated DeviceSNs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Common;
using System.Reflection;
using Common.Spider;

namespace EDM.RecordingInterface
{
    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    public class RecordingProperty : PropertyGlobalizedObject
    {
        protected DateTime createTime;

        protected string instrument;

        protected string name;

        protected string recordingPath;

        protected RecordingType recordingType;

        protected string testNote;

        protected string user;

        protected Version version;

        protected string deviceSNs;

        public static readonly Version UnknownVersion =new Version(0,0,0,0); 

        /// <summary>
        /// Chains to the Version overload with the version of the assembly that contains this
        /// class.
        /// </summary>
        public RecordingProperty() : this(Assembly.GetExecutingAssembly().GetName().Version)
        {
        }

        /// <summary>
        /// Defaults are set through the virtual property setters, so a derived class that overrides
        /// them has its override run during construction.
        /// </summary>
        public RecordingProperty(Version ver)
        {
            this.User = "Unknown User";
            this.Instruments = "Spider";
            this.TestNote = "Untitled Test Note";
            this.RecordingName = "Recording(?)";
            this.SavingVersion = ver;
        }

        /// <summary>
        /// Runs the parameterless constructor first and then overwrites its defaults. If the file
        /// does not exist, CreateTime stays default(DateTime), but the name is still taken from the
        /// path: a path ending in run1.atfx gives run1. A null path leaves the name "Recording(?)",
        /// because AssignStringValue ignores null.
        /// </summary>
        public RecordingProperty(string recPath)
            : this()
        {
            this.RecordingPath = recPath;
            if(File.Exists(recPath))
            {
                FileInfo fi = new FileInfo(recPath);
                this.CreateTime = fi.CreationTime;
            }
            
            this.RecordingName = Path.GetFileNameWithoutExtension(recPath);
        }

        /// <summary>
        /// ReadOnly(true) stops the grid from editing the value; code can still assign it through
        /// the setter.
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("User who create this recording file.")]
        [PropertyOrderEx(OrderItem.UsrName)]
        public virtual string User
        {
            get { return this.user; }

            set
            {
                // AssignStringValue skips null and empty input, so once User is set it cannot be
                // cleared through this setter.
                AssignStringValue(value, ref this.user);
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Instrument used.")]
        [PropertyOrderEx(OrderItem.Instrument)]
        public virtual string Instruments
        {
            get { return this.instrument; }
            set
            {
                AssignStringValue(value, ref this.instrument);
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Test note")]
        [PropertyOrderEx(OrderItem.TestNote)]
        public virtual string TestNote
        {
            get { return this.testNote; }

            set
            {
                AssignStringValue(value, ref this.testNote);
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Name of the recording file.")]
        [PropertyOrderEx(OrderItem.TestFileName)]
        public virtual string RecordingName
        {
            get { return this.name; }

            set
            {
                AssignStringValue(value, ref this.name);
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Recording file save path.")]
        [PropertyOrderEx(OrderItem.TestFileSavedPath)]
        public virtual string RecordingPath
        {
            get { return this.recordingPath; }

            set
            {
                // Unlike the name setters, the path is stored as given, including null or empty.
                this.recordingPath = value;
            }
        }

        /// <summary>
        /// Hidden from the grid; the browsable RecordingTypeName shows its text instead.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public virtual RecordingType RecordingType
        {
            get { return this.recordingType; }

            set
            {
                this.recordingType = value;
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Recording type.")]
        [PropertyOrderEx(OrderItem.TestFileType)]
        public string RecordingTypeName
        {
            get
            {
                return RecordingTypeToName(this.RecordingType);
            }
        }


        /// <summary>
        /// Maps each listed type to a display label; UNKNOWN and any unlisted value both give
        /// "Unknown Recording Type".
        /// </summary>
        private string RecordingTypeToName(RecordingType type )
        {
            if (this.RecordingType == RecordingType.UNKNOWN)
                return "Unknown Recording Type";

            switch (type)
            {
                case RecordingType.ODS_ATF_XML:
                    return "ASAM ODS Format - XML";
                case RecordingType.ODS_ATF_CLA:
                    return "ASAM ODS Format - CLASSIC";
                case RecordingType.ODS_ATF_BIN:
                    return "ASAM ODS Format - ATF Binary ";
                case RecordingType.ODS_ATF_REMOTE_BIN:
                    return "ASAM ODS Remote - ATF Remote Binary";
                case RecordingType.UFF_ASCII:
                    return "UFF ASCII Format";
                case RecordingType.UFF_BINARAY:
                    return "UFF Binary Format";
                case RecordingType.ASCII:
                    return "ASCII Text Format";
                case RecordingType.CSV:
                    return "CSV Format";
                case RecordingType.MATLAB:
                    return "MATLAB Format";
                case RecordingType.TDM:
                    return "NI-TDM Format";
                case RecordingType.TDMS:
                    return "NI-TDMS Format";
                case RecordingType.RT_PRO:
                    return "RT Pro Format";
                case RecordingType.RPC_SHORT_BIN_TIME:
                    return "RPC Time File Format";
                case RecordingType.Image:
                    return "Image Format";
                case RecordingType.GPS:
                    return "GPS Format";
                case RecordingType.TimeStamp:
                    return "Time Stamp Format";
                case RecordingType.TimeStampData:
                    return "Time Stamp Data Format";

                default :
                    return "Unknown Recording Type";
            }

        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Recording file version.")]
        [PropertyOrderEx(OrderItem.FileVersion)]
        public virtual Version SavingVersion
        {
            get { return this.version; }

            set
            {
                version = value;
            }
        }

        /// <summary>
        /// Filled from the file system creation time by the path constructor; otherwise
        /// default(DateTime) until assigned.
        /// </summary>
        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Recording file create time.")]
        [PropertyOrderEx(OrderItem.TestFileCreatedPath)]
        public DateTime CreateTime
        {
            get
            {
                return createTime;
            }
            set
            {
                createTime = value;
            }
        }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("Recording Master Equipment Serial Number.")]
        [PropertyOrderEx(OrderItem.MasterEquipSN)]
        public string DeviceSNs
        {
            get { return this.deviceSNs; }
            set { deviceSNs = value; }
        }

        /// <summary>
        /// Hidden from the grid. The getter returns 0 when DeviceSNs is null or empty, or when its
        /// first comma-separated entry is not a valid UInt32. For example "1234, 5678" gives 1234
        /// and "A12,5678" gives 0.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public uint MasterSN
        {
            get
            {
                if (string.IsNullOrEmpty(DeviceSNs))
                {
                    return 0;
                }
                // Split on a non-empty string returns at least one element, so First does not
                // throw here.
                var headEquipSn = DeviceSNs.Split(new char[] { ',' })?.First();
                if (UInt32.TryParse(headEquipSn, out var sn))
                {
                    return sn;
                }
                return 0;
            }
            // The setter writes only when DeviceSNs is empty, so an existing list is kept;
            // assigning 0 to an empty list stores "0".
            set
            {
                if (string.IsNullOrEmpty(DeviceSNs))
                {
                    this.DeviceSNs = value.ToString();
                }
            }
        }

        [Bindable(false)]
        [Browsable(false)]
        [Category("Recording Properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("User annotation.")]
        [PropertyOrderEx(OrderItem.UsrAnnotation)]
        public string UserAnnotation { get; set; }

        [Bindable(false)]
        [Browsable(false)]
        public MeasurementConfigType MeasurementType { get; set; }

        [Bindable(false)]
        [Browsable(true)]
        [Category("Recording properties")]
        [NotifyParentProperty(true)]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Description("File GUID.")]
        public string FileGUID { get; set; }

        /// <summary>
        /// Assigns only when newValue is non-empty and differs from the field. Null or empty input
        /// leaves the field unchanged, so these properties keep their constructor defaults unless
        /// given real text.
        /// </summary>
        protected void AssignStringValue(string newValue, ref string field)
        {
            if (!string.IsNullOrEmpty(newValue)
                && newValue != field)
            {
                field = newValue;
            }
        }
    }
}
