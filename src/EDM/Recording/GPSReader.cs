/*
 * Reads a binary time-stamp data file, made of a 256-byte header followed by unsigned 64-bit
 * values, and presents it as a recording with one signal that can be exported to UFF, CSV or
 * ASCII; a GPS signal type with fixed units per index sits alongside it.
 * TimeStampDataRecording.InternalInitialize creates the reader, and the reader's Read(path) passes
 * the file to TimeStampDataFileHeader.Read. That method parses the header, copies its GUID, serial
 * and creation time into the recording's properties, and adds a single TimeStampDataSignal that
 * holds the header. The signal takes its frame count and size from that header and passes its
 * GetFrame calls to the recording's GetSignalFrame along with its own index. The reader's GetFrame
 * overloads open the file the first time they are needed, seek to 256 plus 8 bytes per value, and
 * return two UInt64 arrays: the running point index and the stored value.
 */
using System;
using System.Collections.Generic;

using ASAM.ODS.BaseModel;
using ASAM.ODS;

using System.Xml.Schema;
using System.IO;

using EDM.Utils;

using EDM.RecordingInterface;

using Common;

using System.Buffers.Binary;
namespace EDM.Recording
{
    /// <summary>
    /// Signal for one GPS channel. Its units depend on signalIndex, its frame count is fixed at 1,
    /// and its frame size is the number of entries in Header.GPSInfoLst.
    /// </summary>
    public class GPSSignal : CommonSignal
    {
        /// <summary>
        /// When this is null, InternalGetFrameSize reports 0 points.
        /// </summary>
        public GPSFileHeader Header { get; set; }

        public GPSSignal()
            : base()
        {
        }

        public GPSSignal(ISignal signal, bool bShallow)
          : base(signal,bShallow)
        { }

        public GPSSignal(IRecording recording)
          : base(recording)
        {
        }

        /// <summary>
        /// Makes sure sigProperties exists before writing its signal type, so a signal built this
        /// way reports Time even before InitilizeSignal runs.
        /// </summary>
        public GPSSignal(IRecording recording, UInt32 signalIndex)
         : base(recording, signalIndex)
        {
            if (sigProperties == null)
                sigProperties = new SignalProperties();
            this.Type = SignalType.Time;
            Properties.signalType = SignalType.Time;

        }

        public AoUnit UnitX { get; set; }
        public AoUnit UnitY { get; set; }

        public AoUnit UnitZ { get; set; }

        /// <summary>
        /// Needs Recording and signalIndex to be set already. Any exception, for example from a
        /// null Recording, is logged and not rethrown, which can leave UnitX, UnitY and UnitZ null
        /// and make GetUnit and GetUnitFactor throw later.
        /// </summary>
        public void InitilizeSignal()
        {
            try
            {
                if (sigProperties == null)
                    sigProperties = new SignalProperties();
                this.Type = SignalType.Time;
                isComplexData = false;
                sigProperties.RecordingProperties = Recording.RecordingProperty;
                sigProperties.signalType = SignalType.Time;
                sigProperties.signalName = name;
                sigProperties.FrameCount = FrameCount;

                String yUnit = string.Empty;

                // Y unit by channel index: 0 to 2 give "deg", 3 gives "km/h", 4 "point", 5 "m", 6
                // "km". Any other index keeps an empty unit name.
                if (signalIndex <= 2)
                    yUnit = "deg";
                else if (signalIndex == 3)
                    yUnit = "km/h";
                else if (signalIndex == 4)
                    yUnit = "point";
                else if (signalIndex == 5)
                    yUnit = "m";
                else if (signalIndex == 6)
                    yUnit = "km";

                String xUnit = "Seconds";
                sigProperties.xUnit = xUnit;
                sigProperties.yUnit = yUnit;
                sigProperties.xQuantity = GetQuantity(0);
                sigProperties.yQuantity = GetQuantity(1);

                // The X unit is looked up through the time quantity and "Seconds". The Y unit is
                // built locally with factor 1 and offset 0, so Y values are shown as stored.
                AoUnit timeUnit = SensitivityController.GetUnit(sigProperties.xQuantity, sigProperties.xUnit);
                AoUnit displayUnit = new AoUnit();
                {
                    displayUnit.Name = yUnit;
                    displayUnit.Factor = 1;
                    displayUnit.Offset = 0;
                }

                // New instances are created before copying because CopyAoUnit writes into the
                // object it receives. Y and Z get separate copies of the same display unit, so
                // SetUnit on one axis leaves the other unchanged.
                UnitX = new AoUnit();
                UnitY = new AoUnit();
                UnitZ = new AoUnit();
                CopyAoUnit(UnitX, timeUnit);
                CopyAoUnit(UnitY, displayUnit);
                CopyAoUnit(UnitZ, displayUnit);

                sigProperties.defaultUnitX = TrimUnitString(timeUnit.Name);
                sigProperties.defaultFactorX = timeUnit.Factor;
                sigProperties.defaultOffsetX = timeUnit.Offset;

                sigProperties.defaultUnitY = TrimUnitString(displayUnit.Name);
                sigProperties.defaultFactorY = displayUnit.Factor;
                sigProperties.defaultOffsetY = displayUnit.Offset;

                // Only channel 0 gets Z-axis defaults. On every other channel the Z default unit,
                // factor and offset are left unset.
                if (signalIndex == 0)
                {
                    sigProperties.zUnit = "deg";
                    sigProperties.zQuantity = GetQuantity(2);
                    sigProperties.defaultUnitZ = TrimUnitString(displayUnit.Name);
                    sigProperties.defaultFactorZ = displayUnit.Factor;
                    sigProperties.defaultOffsetZ = displayUnit.Offset;
                }
            }
            catch (Exception e)
            {
                Utility.Log(e);
            }
        }

        /// <summary>
        /// Copies name, factor and offset field by field into the object the caller passed in.
        /// </summary>
        private void CopyAoUnit(AoUnit target, AoUnit source)
        {
            if (target == null)
                target = new AoUnit();
            target.Name = source.Name;
            target.Factor = source.Factor;
            target.Offset = source.Offset;
        }

        private void CopyAoUnit(AoUnit target, string name, double factor, double offset)
        {
            target.Name = name;
            target.Factor = factor;
            target.Offset = offset;
        }

        /// <summary>
        /// Dimension 1 selects Y and 2 selects Z; every other value, 0 included, falls back to X.
        /// The chosen name then goes through GetDisplayUnit.
        /// </summary>
        public override String GetUnit(Int32 dimension)
        {
            String sUnit = UnitX.Name;
            if (dimension == 1)
            {
                sUnit = UnitY.Name;
            }
            if (dimension == 2)
            {
                sUnit = UnitZ.Name;
            }

            return GetDisplayUnit(sUnit, dimension);
        }

        /// <summary>
        /// Changes the unit objects in place, so later GetUnit and GetUnitFactor calls see the new
        /// name and factor. A dimension that matches none of the three axes is ignored.
        /// </summary>
        public override void SetUnit(int dimension, string unitName, double factor, double offset)
        {
            if (dimension == (int)ChannelDimension.Dimension_X)
            {
                CopyAoUnit(UnitX, unitName, factor, offset);
            }
            else if (dimension == (int)ChannelDimension.Dimension_Y)
            {
                CopyAoUnit(UnitY, unitName, factor, offset);
            }
            else if (dimension == (int)ChannelDimension.Dimension_Z)
            {
                CopyAoUnit(UnitZ, unitName, factor, offset);
            }
        }

        public override String GetQuantity(Int32 dimension)
        {

            if (dimension == (Int32)ChannelDimension.Dimension_X)
                return Common.CommonConstant.WellKnownTime;
            else

                return string.Empty;

        }

        public override String GetLabel(Int32 dimension)
        {

            return GetUnit(dimension);
        }

        public override string GetExportLabel(int dimension)
        {
            if (dimension == 0)
            {
                return string.Format("{0} ({1})", GetQuantity(0), GetUnit((Int32)ChannelDimension.Dimension_X));
            }

            return GetUnit(dimension);
        }
        public override AoPhysicalDimension GetPhysicDimension(int dimension)
        {
            return SensitivityController.GetPhyDimensionByQuantity(GetQuantity(dimension));
        }

        /// <summary>
        /// Gives the scale factor for an axis, with the same fallback to X as GetUnit.
        /// </summary>
        protected internal override double GetUnitFactor(Int32 dimension)
        {
            double factor = UnitX.Factor;

            if (dimension == (Int32)ChannelDimension.Dimension_Y)
            {
                factor = UnitY.Factor;
            }
            if (dimension == (Int32)ChannelDimension.Dimension_Z)
            {
                factor = UnitZ.Factor;
            }
            // A zero or negative factor is replaced by 1, so callers can always multiply or divide
            // by the result. For example, a unit set with factor 0 scales values by 1.
            if (factor <= 0)
                factor = 1;
            return factor;
        }

        protected override SignalType InternalGetSignalType()
        {
            if (sigProperties == null)
                sigProperties = new SignalProperties();
            return SignalType.Time;
        }
        /// <summary>
        /// The GPS list counts as one frame whose length is the list size.
        /// </summary>
        protected override UInt64 InternalGetFrameCount()
        {
            return 1;
        }

        /// <summary>
        /// A header with 12 GPS entries gives a frame of 12 points.
        /// </summary>
        protected override UInt64 InternalGetFrameSize()
        {
            if (Header != null)
            {
                return (UInt64)Header.GPSInfoLst.Count;
            }

            return 0;
        }

        protected override String InternalGetSignalName()
        {
            return Properties.SignalName;
        }

        /// <summary>
        /// Two dimensions, X and Y, even though InitilizeSignal can also set Z defaults for channel
        /// 0.
        /// </summary>
        protected override UInt64 InternalGetDimension()
        {
            return 2;
        }

        protected override bool InternalIsComplexData()
        {
            return false;
        }

        public override bool Export(RecordingType type, String savePath)
        {
            throw new NotImplementedException();

        }

        public override List<String> GetYLabel()
        {
            return new List<String>() { GetUnit((Int32)ChannelDimension.Dimension_Y) };
        }
    }

    /// <summary>
    /// Parses the fixed binary header at the start of a time-stamp data file and creates the
    /// recording's single signal from it.
    /// </summary>
    public class TimeStampDataFileHeader
    {
        /// <summary>
        /// The sample data starts at this byte offset. The reader and the signal both subtract it
        /// from the file length to count values and add it when seeking.
        /// </summary>
        public static readonly int HeaderSize = 256;
        public TimeStampDataRecording Recording { get; set; }

        public TimeStampDataFileHeader(TimeStampDataRecording recording)
        {
            Recording = recording;
        }
        /// <summary>
        /// These fields are filled by Read. Until then they keep their default values, and a signal
        /// that reads them gets zeros.
        /// </summary>
        public Int16 Version;
        public Guid FileGuid;
        public UInt32 SN;
        public DateTimeNano DateTimeNanoUTC;
        public double SamplingRate;
        public UInt64 FrameSize;
        public UInt64 FrameCount;

        /// <summary>
        /// Fields are read little-endian in this order: Int16 version, 16 GUID bytes, UInt32
        /// serial, six Int32 date and time parts, UInt32 nanoseconds, double sampling rate, UInt64
        /// frame size, UInt64 frame count. That is 74 bytes; the rest of the 256-byte header is
        /// skipped.
        /// </summary>
        public void Read(String path)
        {
            FileStream fileStream = null;
            BinaryReader br = null;

            try
            {
                // Read-only access without a share mode, separate from the shared stream the
                // reader opens later for frame data.
                fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                br = new BinaryReader(fileStream);
                Version = br.ReadInt16();
                // A file shorter than the header makes a read throw EndOfStreamException, and the
                // catch below only logs it. In that case no signal is created.
                Byte[] fileGuidBuffer = br.ReadBytes(16);
               
                DSPGuid guid = new DSPGuid();

                int position = 0;
                guid.DSPGuidReadBuffer(fileGuidBuffer, ref position);
                this.FileGuid = guid.Guid;
                this.SN = br.ReadUInt32();
                int year = br.ReadInt32();
                int month = br.ReadInt32();
                int day = br.ReadInt32();
                int hour = br.ReadInt32();
                int minute = br.ReadInt32();
                int second = br.ReadInt32();
                UInt32 nsecond = br.ReadUInt32();
                // Throws ArgumentOutOfRangeException if the stored parts do not form a valid date,
                // for example month 0 or day 32. The catch below logs it and stops parsing.
                this.DateTimeNanoUTC = new DateTimeNano(new DateTime(year, month, day, hour, minute, second), nsecond);
                this.SamplingRate = br.ReadDouble();
                this.FrameSize = br.ReadUInt64();
                this.FrameCount = br.ReadUInt64();

                // These recording properties are filled only after every header field has been
                // read, so a parse failure leaves them unchanged.
                this.Recording.RecordingProperty.FileGUID = this.FileGuid.ToString();
                this.Recording.RecordingProperty.MasterSN = this.SN;
                this.Recording.RecordingProperty.DeviceSNs = this.SN.ToString();
                this.Recording.RecordingProperty.CreateTime = this.DateTimeNanoUTC.LocalTime();
                // Runs last because the new signal reads SamplingRate and DateTimeNanoUTC from
                // this header.
                CreateSignals();
            }
            catch(Exception ex)
            {
                Utility.Log(ex);
            }
            finally
            {
                // Closing the BinaryReader also closes the stream it wraps. The later Close and
                // Dispose on fileStream act on an already closed stream.
                if (br != null)
                {
                    br.Close();
                    br.Dispose();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds exactly one signal at index 0. Each successful Read call adds another, because
        /// nothing here clears the recording's existing signals.
        /// </summary>
        private void CreateSignals()
        {
            TimeStampDataSignal signal = new TimeStampDataSignal(Recording, 0);
            signal.Name = "Time stamp data";
            // The header has to be attached before InitilizeSignal, which reads
            // Header.SamplingRate. If it were not, the resulting exception would be logged and the
            // signal would be left without units.
            signal.Header = this;
            signal.InitilizeSignal();
            signal.Properties.generatedTime = DateTimeNanoUTC.LocalTime();
            Recording.AddSignal(signal);
        }
    }

    /// <summary>
    /// Recording for a time-stamp data file. Only reading is supported: every write, import and
    /// CanExport override throws NotImplementedException.
    /// </summary>
    public  class TimeStampDataRecording : CommonRecording
    {
        public TimeStampDataRecording()
            : base()
        {
        }

        public TimeStampDataRecording(String recordingPath)
          : base(recordingPath)
        { }

        public TimeStampDataRecording(IRecording recording)
          : base(recording)
        { }

        public TimeStampDataRecording(IRecording recording, String recordingPath)
          : base(recording, recordingPath)
        { }

        /// <summary>
        /// Reports 0 instead of throwing when the signal list has not been created yet.
        /// </summary>
        public override Int32 SignalCount
        {
            get
            {
                if (Signals == null)
                {
                    return 0;
                }

                return Signals.Count;
            }

        }

        /// <summary>
        /// The result depends only on whether the reader found the file. Header parse errors are
        /// logged inside the header and still count as success here.
        /// </summary>
        public override bool Read(String recordingPath)
        {
            if (!reader.Read(recordingPath))
                return false;
            return true;

        }

        /// <summary>
        /// A stream read adds a TimeStampDataSignal that has no header, so that signal falls back
        /// to a frame count of 1 and a frame size of 1024.
        /// </summary>
        public override bool Read(Stream recordingStream)
        {
            if (reader.Read(recordingStream))
            {
                ISignal signal = new TimeStampDataSignal(this);
                this.AddSignal(signal);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool Write(String recordingPath)
        {
            throw new NotImplementedException();
        }

        public override bool Write(Stream recodingStream)
        {
            throw new NotImplementedException();
        }

        public override bool Write(IRecording srcRecording)
        {
            throw new NotImplementedException();
        }

        public override bool Import(IRecording recording)
        {
            throw new NotImplementedException();
        }


        public override bool CanExport(RecordingType type)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The reader is created here with this recording, and the reader's constructor builds the
        /// header. That header is what later fills this recording's properties and signal list.
        /// </summary>
        protected override void InternalInitialize()
        {
            reader = new TimeStampDataRecordingReader(this);
            reader.Recording = this;
            property.Instruments = "GRS";
            property.RecordingType = RecordingType.TimeStampData;
        }

        /// <summary>
        /// Reads the file at most once. bReadOnce records a successful read, and onReading stops a
        /// nested call during the read from starting a second one.
        /// </summary>
        protected override void PrepareRead()
        {
            // A failed read leaves bReadOnce false, so the next PrepareRead call tries again.
            if (!bReadOnce && !onReading)
            {
                onReading = true;
                bReadOnce = Read(this.RecordingProperty.RecordingPath);
                onReading = false;
            }
        }

        protected override void RefreshRecordingProperty()
        {
            
        }
    }

    /// <summary>
    /// Reads frames of UInt64 values straight from the file. Each value sits at byte 256 + 8 *
    /// pointIndex, where pointIndex = frameIndex * FrameSize + offset within the frame.
    /// </summary>
    public class TimeStampDataRecordingReader : CommonRecordingReader
    {
        /// <summary>
        /// Created together with the shared file stream on the first GetFrame call and reused for
        /// every later call.
        /// </summary>
        BinaryReader br;
        /// <summary>
        /// Built once in the constructor. Each Read(path) call parses into this same instance.
        /// </summary>
        TimeStampDataFileHeader header = null;

        public TimeStampDataRecordingReader(TimeStampDataRecording recording)
        {
            header = new TimeStampDataFileHeader(recording);
        }

        /// <summary>
        /// Does nothing and reports success; only Read(string) parses a file.
        /// </summary>
        public override bool Read(IRecording recording)
        {
            return true;
        }

        /// <summary>
        /// Returns false only when the path does not exist. Parse errors inside header.Read are
        /// logged there and still give true.
        /// </summary>
        public override bool Read(string recordingPath)
        {
            if (!File.Exists(recordingPath))
            {
                return false;
            }

            header.Read(recordingPath);
            return true;
            
        }

        public override bool Read(Stream recordingStream)
        {
            return true;
        }

        /// <summary>
        /// Checks whether frameCount frames of pointsPerFrame values, starting at startFrame, lie
        /// inside the data after the header. It divides before multiplying so the products stay
        /// within the values available. Example: a file of 256 + 8 * 2500 bytes holds 2500 values.
        /// With 1024 points per frame and startFrame 2, 2 &lt;= 2500 / 1024 = 2 passes, remaining =
        /// 2500 - 2048 = 452, and one frame needs 452 / 1024 = 0 &gt;= 1, so the check fails.
        /// </summary>
        private bool IsWithinFile(UInt64 pointsPerFrame, UInt64 startFrame, UInt64 frameCount)
        {
            // The file must already be open. Every caller opens fileStream before calling this
            // method.
            long dataLength = fileStream.Length - TimeStampDataFileHeader.HeaderSize;
            UInt64 available = dataLength > 0 ? (UInt64)dataLength / 8 : 0;
            // A frame size of 0 reads nothing, so any range is accepted.
            if (pointsPerFrame == 0)
                return true;
            if (startFrame > available / pointsPerFrame)
                return false;
            UInt64 remaining = available - pointsPerFrame * startFrame;
            return frameCount <= remaining / pointsPerFrame;
        }

        /// <summary>
        /// Reads one whole frame. The result is non-null only for T = UInt64, because the closing
        /// 'as' cast from UInt64[][] to any other element type yields null. format and zQtt are not
        /// used.
        /// </summary>
        public override T[][] GetFrame<T>(Int32 signalIndex, Int32 frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            // Opened with FileShare.ReadWrite so the file can stay open while other handles read
            // or write it. The stream lives as long as the reader.
            if (fileStream == null)
            {
                fileStream = new FileStream(this.Recording.RecordingProperty.RecordingPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                br = new BinaryReader(fileStream);
            }

            ISignal signal = recording.Signals[signalIndex];

            // frameIndex is a frame number, limited by the signal's frame count. A negative index
            // turns into a huge unsigned value and is rejected here.
            if ((UInt64)frameIndex >= signal.FrameCount)
            {
                return null;
            }

            try
            {
                // Rejects a frame that the header says exists but that the actual file length
                // cannot hold.
                if (!IsWithinFile(signal.FrameSize, (UInt64)frameIndex, 1))
                {
                    return null;
                }

                //read frame
                fileStream.Position = (Int64)signal.FrameSize * frameIndex * 8 +  TimeStampDataFileHeader.HeaderSize;
                // Row 0 holds the X values and row 1 holds the raw stored values read in sequence
                // from the seek position.
                UInt64[][] data = new UInt64[2][];
                data[0] = new UInt64[signal.FrameSize];
                data[1] = new UInt64[signal.FrameSize];
                for (UInt64 i = 0; i < signal.FrameSize; i++)
                {
                    // X is the global point index, not a time. Example: FrameSize 1024 and
                    // frameIndex 3 seek to 1024 * 3 * 8 + 256 = 24832 and give X values 3072 to
                    // 4095.
                    data[0][i] = signal.FrameSize * (UInt64)frameIndex + i;
                    data[1][i] = br.ReadUInt64();
                }

                // Returns null, without an exception, when T is not UInt64.
                return data as T[][];
            }
            catch (Exception e)
            {
                Utility.Log(e);
                return null;
            }
        }

        /// <summary>
        /// The paged read above as double, for GetFrame(int), GetRawFrame and the UFF writer.
        /// </summary>
        public override double[][] GetFrame(ISignal signal, int frameIndex)
        {
            // Goes through the UInt64 overload, so the result is null whenever that read is out of
            // range or fails.
            UInt64[][] data = GetFrame<UInt64>((int)signal.SignalIndex, frameIndex, signal.DisplayFormat, signal.ZAxisQuantity);
            if (data == null)
                return null;
            // Converting to double keeps integers up to 2^53 exactly; larger stored values are
            // rounded to the nearest representable double.
            return new double[][] { Array.ConvertAll(data[0], v => (double)v), Array.ConvertAll(data[1], v => (double)v) };
        }

        /// <summary>
        /// In this overload frameIndex means a single point index, not a frame number. One X/Y pair
        /// is returned.
        /// </summary>
        public override T[][] GetFrame<T>(Int32 signalIndex, Int32 frameIndex)
        {
            if (fileStream == null)
            {
                fileStream = new FileStream(this.Recording.RecordingProperty.RecordingPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                br = new BinaryReader(fileStream);
            }

            ISignal signal = recording.Signals[signalIndex];

            // The limit is the total point count, FrameSize * FrameCount, not the frame count.
            if ((UInt64)frameIndex >= signal.FrameSize * signal.FrameCount)
            {
                return null;
            }

            try
            {
                if (!IsWithinFile(1, (UInt64)frameIndex, 1))
                {
                    return null;
                }

                //read frame
                fileStream.Position = (Int64)frameIndex * 8 + TimeStampDataFileHeader.HeaderSize;
                // Example: frameIndex 5 seeks to 5 * 8 + 256 = 296 and returns X = 5 together with
                // the value stored there.
                UInt64[][] data = new UInt64[2][];
                data[0] = new UInt64[1];
                data[1] = new UInt64[1];
                for (UInt64 i = 0; i < 1; i++)
                {
                    data[0][i] = (UInt64)frameIndex + i;
                    data[1][i] = br.ReadUInt64();
                }

                return data as T[][];
            }
            catch (Exception e)
            {
                Utility.Log(e);
                return null;
            }
        }

        /// <summary>
        /// Reads the inclusive frame range startFrameIndex to endFrameIndex as one block. Both ends
        /// must be below the frame count and start must not be after end; otherwise null is
        /// returned.
        /// </summary>
        public override T[][] GetFrame<T>(Int32 signalIndex, Int32 startFrameIndex, Int32 endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            if (fileStream == null)
            {
                fileStream = new FileStream(this.Recording.RecordingProperty.RecordingPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                br = new BinaryReader(fileStream);
            }

            ISignal signal = recording.Signals[signalIndex];

            if ((UInt64)startFrameIndex >= signal.FrameCount || (UInt64)endFrameIndex >= signal.FrameCount||
                startFrameIndex > endFrameIndex)
            {
                return null;
            }

            try
            {
                // The length passed in is end - start + 1 because both ends are included.
                if (!IsWithinFile(signal.FrameSize, (UInt64)startFrameIndex, (UInt64)endFrameIndex - (UInt64)startFrameIndex + 1))
                {
                    return null;
                }

                // Example: FrameSize 1024, start 1 and end 2 give 2048 values read from byte 1024
                // * 1 * 8 + 256 = 8448, with X values 1024 to 3071.
                var count = signal.FrameSize * ((UInt64)endFrameIndex - (UInt64)startFrameIndex + 1);
                //read frame
                fileStream.Position = (Int64)signal.FrameSize * startFrameIndex * 8 + TimeStampDataFileHeader.HeaderSize;
                UInt64[][] data = new UInt64[2][];
                data[0] = new UInt64[count];
                data[1] = new UInt64[count];
                for (UInt64 i = 0; i < count; i++)
                {
                    data[0][i] = signal.FrameSize * (UInt64)startFrameIndex + i;
                    data[1][i] = br.ReadUInt64();
                }

                return data as T[][];
            }
            catch (Exception e)
            {
                Utility.Log(e);
                return null;
            }
        }

        /// <summary>
        /// Point-index version of the range read. startFrameIndex and endFrameIndex are inclusive
        /// point indices bounded by FrameSize * FrameCount, and each point counts as a frame of
        /// size 1 in the file check.
        /// </summary>
        public override T[][] GetFrame<T>(Int32 signalIndex, Int32 startFrameIndex, Int32 endFrameIndex)
        {
            if (fileStream == null)
            {
                fileStream = new FileStream(this.Recording.RecordingProperty.RecordingPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                br = new BinaryReader(fileStream);
            }

            ISignal signal = recording.Signals[signalIndex];

            if ((UInt64)startFrameIndex >= signal.FrameSize * signal.FrameCount ||
                (UInt64)endFrameIndex >= signal.FrameSize * signal.FrameCount ||
                startFrameIndex > endFrameIndex)
            {
                return null;
            }

            try
            {
                if (!IsWithinFile(1, (UInt64)startFrameIndex, (UInt64)endFrameIndex - (UInt64)startFrameIndex + 1))
                {
                    return null;
                }

                // Example: start 10 and end 14 read 5 values from byte 10 * 8 + 256 = 336, with X
                // values 10 to 14.
                var count = (UInt64)endFrameIndex - (UInt64)startFrameIndex + 1;
                //read frame
                fileStream.Position = (Int64)startFrameIndex * 8 + TimeStampDataFileHeader.HeaderSize;
                UInt64[][] data = new UInt64[2][];
                data[0] = new UInt64[count];
                data[1] = new UInt64[count];
                for (UInt64 i = 0; i < count; i++)
                {
                    data[0][i] = (UInt64)startFrameIndex + i;
                    data[1][i] = br.ReadUInt64();
                }

                return data as T[][];
            }
            catch (Exception e)
            {
                Utility.Log(e);
                return null;
            }
        }
    }

    /// <summary>
    /// Signal view of a time-stamp data file. X is the point index in "Points" and Y is the stored
    /// value in "Nanoseconds". Frame geometry comes from the attached header, and frame reads are
    /// passed on to the recording.
    /// </summary>
    public class TimeStampDataSignal :CommonSignal
    {
        public TimeStampDataFileHeader Header { get; set; }


        /// <summary>
        /// Only changes the Y-axis export label from "(Nanoseconds)" to "(UTC)". Units and data are
        /// the same either way.
        /// </summary>
        private bool isShowAsUTCFormat = false;
        public TimeStampDataSignal()
            : base()
        {
        }

        public TimeStampDataSignal(ISignal signal, bool bShallow)
          : base(signal,bShallow)
        { }

        public TimeStampDataSignal(IRecording recording)
          : base(recording)
        {
        }

        /// <summary>
        /// Sets Type to Time at construction, before InitilizeSignal overwrites the stored property
        /// with Unknown.
        /// </summary>
        public TimeStampDataSignal(IRecording recording, UInt32 signalIndex)
         : base(recording, signalIndex)
        {
            if (sigProperties == null)
                sigProperties = new SignalProperties();
            this.Type = SignalType.Time;
            Properties.signalType = SignalType.Time;

        }

        public AoUnit UnitX { get; set; }
        public AoUnit UnitY { get; set; }

        public AoUnit UnitZ { get; set; }

        public Boolean IsShowAsUTCFormat 
        {
            get { return isShowAsUTCFormat; }
            set { isShowAsUTCFormat = value; }
        }

        /// <summary>
        /// Needs Header and the recording path. The file's current length, not the header's frame
        /// fields, decides blockSize. Any failure, such as a null Header or a missing file, is
        /// logged and leaves the units unset.
        /// </summary>
        public void InitilizeSignal()
        {
            try
            {
                if (sigProperties == null)
                    sigProperties = new SignalProperties();
                this.Type = SignalType.Time;
                isComplexData = false;
                sigProperties.RecordingProperties = Recording.RecordingProperty;
                // The stored property type is Unknown while the signal's Type and
                // InternalGetSignalType report Time.
                sigProperties.signalType = SignalType.Unknown;
                sigProperties.signalName = name;

                FileInfo fileInfo = new FileInfo(this.Recording.RecordingProperty.RecordingPath);
                // The header size is subtracted and the difference is cast to unsigned before
                // dividing by 8 bytes per value. A file of 256 + 8 * 2500 bytes gives blockSize
                // 2500.
                sigProperties.blockSize = (UInt64)(fileInfo.Length - TimeStampDataFileHeader.HeaderSize) / 8;
                sigProperties.samplingRate = Header.SamplingRate;
                // Duration in seconds from the value count and the header's sampling rate. For
                // example, 2500 values at 1000 Hz give 2.5 s, and xStep is 0.001.
                sigProperties.duration = sigProperties.blockSize / Header.SamplingRate;
                sigProperties.xStep = 1 / sigProperties.samplingRate;
                sigProperties.FrameCount = FrameCount;
                String xUnit = "Points";
                String yUnit = "Nanoseconds";
                sigProperties.xUnit = xUnit;
                sigProperties.yUnit = yUnit;
                sigProperties.xQuantity = GetQuantity(0);
                sigProperties.yQuantity = GetQuantity(1);

                // Both units have factor 1 and offset 0, so points and nanoseconds are shown
                // exactly as stored.
                ASAM.ODS.BaseModel.AoUnit timeUnit = new ASAM.ODS.BaseModel.AoUnit();
                timeUnit.Name = xUnit;
                timeUnit.Factor =1;
                timeUnit.Offset = 0;

                ASAM.ODS.BaseModel.AoUnit displayUnit = new ASAM.ODS.BaseModel.AoUnit();
                displayUnit.Name = yUnit;
                displayUnit.Factor =1;
                displayUnit.Offset = 0;


                UnitX = new ASAM.ODS.BaseModel.AoUnit();
                UnitY = new ASAM.ODS.BaseModel.AoUnit();
                UnitZ = new ASAM.ODS.BaseModel.AoUnit();
                CopyAoUnit(UnitX, timeUnit);
                CopyAoUnit(UnitY, displayUnit);
                CopyAoUnit(UnitZ, displayUnit);

                sigProperties.defaultUnitX = TrimUnitString(timeUnit.Name);
                sigProperties.defaultFactorX = timeUnit.Factor;
                sigProperties.defaultOffsetX = timeUnit.Offset;

                sigProperties.defaultUnitY = TrimUnitString(displayUnit.Name);
                sigProperties.defaultFactorY = displayUnit.Factor;
                sigProperties.defaultOffsetY = displayUnit.Offset;
            }
            catch (Exception e)
            {
                Utility.Log(e);
            }
        }

        private void CopyAoUnit(ASAM.ODS.BaseModel.AoUnit target, ASAM.ODS.BaseModel.AoUnit source)
        {
            if (target == null)
                target = new ASAM.ODS.BaseModel.AoUnit();
            target.Name = source.Name;
            target.Factor = source.Factor;
            target.Offset = source.Offset;
        }

        private void CopyAoUnit(ASAM.ODS.BaseModel.AoUnit target, string name, double factor, double offset)
        {
            target.Name = name;
            target.Factor = factor;
            target.Offset = offset;
        }

        public override String GetUnit(Int32 dimension)
        {
            String sUnit = UnitX.Name;
            if (dimension == 1)
            {
                sUnit = UnitY.Name;
            }
            if (dimension == 2)
            {
                sUnit = UnitZ.Name;
            }

            return GetDisplayUnit(sUnit, dimension);
        }

        public override void SetUnit(int dimension, string unitName, double factor, double offset)
        {
            if (dimension == (int)ChannelDimension.Dimension_X)
            {
                CopyAoUnit(UnitX, unitName, factor, offset);
            }
            else if (dimension == (int)ChannelDimension.Dimension_Y)
            {
                CopyAoUnit(UnitY, unitName, factor, offset);
            }
            else if (dimension == (int)ChannelDimension.Dimension_Z)
            {
                CopyAoUnit(UnitZ, unitName, factor, offset);
            }
        }

        public override String GetQuantity(Int32 dimension)
        {

            if (dimension == (Int32)ChannelDimension.Dimension_X)
                return Common.CommonConstant.WellKnownTime;
            else

                return string.Empty;

        }

        public override String GetLabel(Int32 dimension)
        {

            return GetUnit(dimension);
        }

        /// <summary>
        /// Ignores the configured units. Dimension 0 always gets "(Points)" and every other
        /// dimension gets a label that depends only on IsShowAsUTCFormat.
        /// </summary>
        public override string GetExportLabel(int dimension)
        {
            if (dimension == 0)
            {
                return "(Points)";
            }
            else
            {
                if (isShowAsUTCFormat)
                    return "(UTC)";
                else
                    return "(Nanoseconds)";
            }
        }
        public override AoPhysicalDimension GetPhysicDimension(int dimension)
        {
            return SensitivityController.GetPhyDimensionByQuantity(GetQuantity(dimension));
        }

        /// <summary>
        /// Same axis selection as GetUnit, with zero or negative factors replaced by 1.
        /// </summary>
        protected internal override double GetUnitFactor(Int32 dimension)
        {
            double factor = UnitX.Factor;

            if (dimension == (Int32)ChannelDimension.Dimension_Y)
            {
                factor = UnitY.Factor;
            }
            if (dimension == (Int32)ChannelDimension.Dimension_Z)
            {
                factor = UnitZ.Factor;
            }
            if (factor <= 0)
                factor = 1;
            return factor;
        }

        protected override SignalType InternalGetSignalType()
        {
            if (sigProperties == null)
                sigProperties = new SignalProperties();
            return SignalType.Time;
        }
        /// <summary>
        /// Without a header, for example for a signal built from a stream, this falls back to 1
        /// frame.
        /// </summary>
        protected override UInt64 InternalGetFrameCount()
        {
            if (Header != null)
            {
                return Header.FrameCount;
            }

            return 1;
        }

        /// <summary>
        /// Without a header this falls back to 1024 points per frame. The reader's bounds checks
        /// and seek offsets multiply by this value.
        /// </summary>
        protected override UInt64 InternalGetFrameSize()
        {
            if (Header != null)
            {
                return Header.FrameSize;
            }

            return 1024;
        }

        protected override String InternalGetSignalName()
        {
            return Properties.SignalName;
        }

        protected override UInt64 InternalGetDimension()
        {
            return 2;
        }

        protected override bool InternalIsComplexData()
        {
            return false;
        }

        /// <summary>
        /// Lists the formats reported as exportable; the four-argument Export below decides which
        /// ones are actually written.
        /// </summary>
        public override bool CanExport(RecordingType type)
        {
            switch (type)
            {
                case RecordingType.UFF_ASCII:
                case RecordingType.UFF_BINARAY:
                case RecordingType.ASCII:
                case RecordingType.CSV:
                case RecordingType.MATLAB:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only UFF, in both encodings, ASCII and CSV are routed to a writer here. Every other type
        /// returns false without writing anything.
        /// </summary>
        public override bool Export(RecordingType type, String savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            // The callback and status are stored on the signal before dispatching, so they are set
            // even for types that write nothing.
            this.delExportStatus = delStatus;
            this.exportStatus = status;

            switch (type)
            {
                case RecordingType.UFF_ASCII:
                case RecordingType.UFF_BINARAY:
                    return TSDAT2UFF(savePath, delStatus, status);
                case RecordingType.CSV:
                    return TSDAT2CSV(savePath, delStatus, status);
                case RecordingType.ASCII:
                    // Plain ASCII uses the CSV path with isCsv false, and the ASCIIRecording
                    // writer takes that flag at construction.
                    return TSDAT2CSV(savePath, delStatus, status, false);
                default:
                    {
                        break;
                    }
            }

            return false;
        }

        /// <summary>
        /// Builds an ASCIIRecording at savePath, copies the source recording's device, instrument,
        /// user, note and barcode details, attaches at most one sensitivity entry for this signal,
        /// and writes this signal. The writer is always closed. On an exception, the status is
        /// marked failed and passed to the callback.
        /// </summary>
        protected bool TSDAT2CSV(String savePath, Action<ExportStatus> delStatus, ExportStatus status, bool isCsv = true)
        {
            ASCIIRecording csv = null;
            try
            {
                String realSavePath = savePath;

                csv = new ASCIIRecording(realSavePath, isCsv);
                csv.delExportStatus = delStatus;
                csv.exportStatus = status;

                // The barcode copy uses an 'as' cast to CommonRecording. A recording of another
                // type yields null there, and the resulting exception is handled by the catch
                // below.
                if (Recording != null)
                {

                    csv.RecordingProperty.DeviceSNs = Recording.RecordingProperty.DeviceSNs;
                    csv.RecordingProperty.Instruments = Recording.RecordingProperty.Instruments;
                    csv.RecordingProperty.User = Recording.RecordingProperty.User;
                    csv.RecordingProperty.TestNote = Recording.RecordingProperty.TestNote;
                    csv.BarCodeProperty = (Recording as CommonRecording).BarCodeProperty;
                }


                // Holds at most one entry, keyed by this signal's Name, so the single Add below
                // cannot meet a duplicate key.
                Dictionary<string, double> exportInputChannelSensitivities = new Dictionary<string, double>();
                
                if (ChnSensitivity != null)
                {
                    SigExportTemplate selectedTemplate = RecordingManager.Manager.SignalExportTemplate;
                    // Switches the sensitivity to the unit selected for its quantity before
                    // reading it, so dispSens is in that unit while Osens is the original value.
                    ChnSensitivity.ChangeUnit(SensitivityController.GetSelectedEU(ChnSensitivity.Quantity));
                    double dispSens = ChnSensitivity.Sensitivity;
                    double Osens = ChnSensitivity.GetOrigSensitivity();
                    
                    // When the export template transfers sensitivity, the displayed value is used
                    // and a zero display value falls back to the original. Otherwise the original
                    // is added only when it is non-zero. Example: dispSens 0 and Osens 2.5 give
                    // 2.5 in both cases.
                    if (selectedTemplate.isTransferSensitivity)
                    {
                        exportInputChannelSensitivities.Add(Name, dispSens == 0 ? Osens : dispSens);
                    }
                    else if (Osens != 0)
                    {
                        exportInputChannelSensitivities.Add(Name, Osens);
                    }
                }
                csv.ExportInputChannelSensitivities = exportInputChannelSensitivities;
                return csv.Write(this);
            }
            catch (Exception e)
            {
                // The failure is reported through the status object and the callback, and the
                // method returns false instead of throwing.
                status.ExporteException = e;

                status.ExportInformation = e.Message;
                status.IsExportSuccessed = false;
                if (delStatus != null)
                    delStatus(status);
                return false;
            }
            finally
            {
                // Null when the ASCIIRecording constructor itself threw, so there is nothing to
                // close in that case.
                if (csv != null)
                {
                    csv.Close();
                }
            }
        }

        /// <summary>
        /// Writes this signal as UFF, with the same recording details as the CSV path. The
        /// UFFRecording is constructed outside the try, so a constructor exception reaches the
        /// caller without any status being set.
        /// </summary>
        protected bool TSDAT2UFF(String savePath, Action<ExportStatus> delStatus, ExportStatus status)
        {
            UFFRecording uff = new UFFRecording(savePath);
            try
            {
                // The flag is set only while the UFF writer runs, and the finally block resets it
                // even when the write throws.
                IsExportingUFF = true;
                uff.delExportStatus = delStatus;
                uff.exportStatus = status;

                if (Recording != null)
                {
                    uff.RecordingProperty.DeviceSNs = Recording.RecordingProperty.DeviceSNs;
                    uff.RecordingProperty.Instruments = Recording.RecordingProperty.Instruments;
                    uff.RecordingProperty.User = Recording.RecordingProperty.User;
                    uff.RecordingProperty.TestNote = Recording.RecordingProperty.TestNote;
                    uff.BarCodeProperty = (Recording as CommonRecording).BarCodeProperty;
                }

                return uff.Write(this);
            }
            catch (Exception e)
            {
                status.ExporteException = e;

                status.ExportInformation = e.Message;
                status.IsExportSuccessed = false;
                if (delStatus != null)
                    delStatus(status);
                return false;
            }
            finally
            {
                IsExportingUFF = false;
                uff.Close();
            }
        }

      
        /// <summary>
        /// Frame reads go to the recording's GetSignalFrame with this signal's index. The result
        /// depends on how the recording handles that call.
        /// </summary>
        public override T[][] GetFrame<T>(Int32 frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            return this.Recording.GetSignalFrame<T>((int)signalIndex, frameIndex, format, zQtt);

        }

        public override T[][] GetFrame<T>(Int32 startFrameIndex, Int32 endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            return this.Recording.GetSignalFrame<T>((int)signalIndex, startFrameIndex, endFrameIndex, format, zQtt);
        }

        public override T[][] GetFrame<T>(Int32 frameIndex)
        {

            return this.Recording.GetSignalFrame<T>((int)signalIndex, frameIndex);

        }

        public override T[][] GetFrame<T>(Int32 startFrameIndex, Int32 endFrameIndex)
        {
            return this.Recording.GetSignalFrame<T>((int)signalIndex, startFrameIndex, endFrameIndex);
        }

        /// <summary>
        /// Turns the spectrum scaling value into a DisplayFormat by adding it to the spectrum
        /// block's base value. Example: a scaling value of 2 gives
        /// Common__SpectrumScalingType_Begin + 2. engiUnit is not used.
        /// </summary>
        public override T[][] GetFrame<T>(int startFrameIndex, Common._SpectrumScalingType spectrum, string engiUnit = "")
        {
            DisplayFormat format = (DisplayFormat)((int)DisplayFormat.Common__SpectrumScalingType_Begin + (int)spectrum);
            return this.Recording.GetSignalFrame<T>((int)signalIndex, startFrameIndex, format, ZAxisQuantity.NotUsed);
        }

        /// <summary>
        /// This two-argument overload always throws. Export has to go through the four-argument
        /// overload with a status callback.
        /// </summary>
        public override bool Export(RecordingType type, String savePath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The single Y label is the display form of the Y unit, which is "Nanoseconds" unless
        /// SetUnit has changed it.
        /// </summary>
        public override List<String> GetYLabel()
        {
            return new List<String>() { GetUnit((Int32)ChannelDimension.Dimension_Y) };
        }


    }

}
