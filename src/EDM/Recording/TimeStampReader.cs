/*
 * Parses binary timestamp (.ts) files, in which each record pairs a wall-clock SystemTime with a
 * sample counter and, in some layouts, GPS status and position. It uses these records to map the
 * sample indices of a recorded signal to real times and back. Read fills index-aligned lists of
 * stamps, drops out-of-order points, derives measured and theoretical time axes, and registers up
 * to eight derived signals on the owning TimeStampRecording. The static helpers find the .ts file
 * beside a signal's recording, open it through RecordingManager and cache the pairing in
 * TimeStampDic via BindSignalTimestampRecording, which also sets the nominal rate and shifts the
 * start counter. Index/time conversions interpolate linearly between consecutive stamps, treating
 * the stretch from the signal start to the first stamp, and the stretch after the last stamp, as
 * extra segments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Common;
using EDM.RecordingInterface;
using EDM.Utils;

namespace EDM.Recording
{
    /// <summary>
    /// One instance holds the parsed content of one timestamp file. The static helpers reach it
    /// through the Header of the first signal of the cached timestamp recording.
    /// </summary>
    [Serializable]
    public class TimeStampReader
    {
        /// <summary>
        /// Seconds of each kept stamp relative to starttime_dt. After RemoveWildpoints the values
        /// are strictly increasing and stay index-aligned with time_ab and gpsTimeCount.
        /// </summary>
        private List<double> time = new List<double>();
        /// <summary>
        /// Absolute wall-clock stamps of the kept records, in file order. The interpolation code
        /// reads consecutive pairs of these as the two ends of a segment.
        /// </summary>
        private List<SystemTime> time_ab = new List<SystemTime>();
        /// <summary>
        /// The recording that owns this reader; CreateSignals adds the derived signals to it.
        /// </summary>
        public TimeStampRecording Recording { get; set; }

        /// <summary>
        /// Origin of the relative time list; every derived signal uses it as its generated time.
        /// </summary>
        public DateTimeNano StartTime_Dt { get { return starttime_dt; } }
        /// <summary>
        /// Returns a new list on every call, so adding or removing entries does not affect the
        /// reader's own list.
        /// </summary>
        public List<SystemTime> AbosulteTimes
        {
            get
            {
                return new List<SystemTime>(time_ab);
            }
        }
        /// <summary>
        /// Theoretical seconds per stamp, computed from counter differences and the header sampling
        /// points by CalculateTheoreticalTimestamp. It is filled only when at least two stamps are
        /// kept.
        /// </summary>
        private List<double> time_theo = new List<double>();
        /// <summary>
        /// Raw counter values of the kept records. GPSCount returns this same list object, so the
        /// interpolation helpers read it directly.
        /// </summary>
        private List<double> gpsTimeCount = new List<double>();
        /// <summary>
        /// Longitudes, latitudes and heights of kept records, for layouts that carry positions.
        /// They are stored after dividing the fixed-point integers by 1e7, 1e7 and 1e3, and stay
        /// empty for the other layouts.
        /// </summary>
        private List<double> lons = new List<double>();
        private List<double> lats = new List<double>();
        private List<double> heights = new List<double>();
        /// <summary>
        /// Measured rate. It is first set from the first two usable stamps while reading, then
        /// overwritten by the full-span rate when theoretical times exist. When neither happened,
        /// it is set to samplingPoints.
        /// </summary>
        private double samplingrates_real;
        /// <summary>
        /// True only for the 13508 and 12345 layouts. It decides whether RemoveWildpoints trims the
        /// position lists and whether the four GPS signals are created.
        /// </summary>
        private bool includeGPS = false;
        /// <summary>
        /// Header sampling-point value, read as a float and truncated to uint.
        /// </summary>
        private uint samplingPoints = 0;
        /// <summary>
        /// Nominal rate. It is set from the header for 1588 files and overwritten with the source
        /// signal's rate by BindSignalTimestampRecording; otherwise it stays 0.
        /// </summary>
        private double samplingPoints_norminal = 0;
        /// <summary>
        /// Signal points per counter step for non-1588 layouts. It is the multiplier that turns
        /// counter differences into point counts.
        /// </summary>
        public static readonly uint GPSPerTimeCountSize = 32;
        /// <summary>
        /// Counter of the file's first record, the zero of every point-index calculation.
        /// BindSignalTimestampRecording adds SamplingStartCorrection to it.
        /// </summary>
        public double GPSTimeCountStart = 0d;
        /// <summary>
        /// Counter value at time0; it is the base for the early rate computed when time1 is found.
        /// </summary>
        public double GPSTimeCountStart_2 = 0d;
        /// <summary>
        /// Wall-clock origin of the time list. It is reset to the first kept record so that
        /// relative times start at 0.
        /// </summary>
        DateTimeNano starttime_dt;
        /// <summary>
        /// The first two usable stamps seen while reading. They stay at their default value
        /// (DateTime.MinValue) until found, and several helpers require IsNanoTime on both before
        /// allowing fixed-rate fallbacks.
        /// </summary>
        DateTimeNano time0, time1;
        /// <summary>
        /// Shared by all calls of HaveLostsegments; it is reset at the start of the manual parse
        /// and copied out at its end.
        /// </summary>
        static int lostsegments = 0;
        public static ulong frameSize = 0;

        /// <summary>
        /// Counter-to-point factor for rate arithmetic: 1 for 1588 files, GPSPerTimeCountSize
        /// otherwise.
        /// </summary>
        public uint GPSPerTimeCountLen
        {
            get
            {
                if (IsTimeStamp1588)
                    return 1;
                else
                    return GPSPerTimeCountSize;
            }
        }
        public bool IsTimeStamp1588
        {
            get
            {
                return isTimeStamp1588;
            }
            set
            {
                isTimeStamp1588 = value;
            }
        }
        public List<double> GPSCount { get { return gpsTimeCount; } }
        /// <summary>
        /// Null when Read could not derive theoretical times, which happens with fewer than two
        /// kept stamps.
        /// </summary>
        public double[][] FrameData { get { return framedata; } }
        public double[][] CorrectionFrameData { get { return correctionFrameData; } }
        public double[] DeltaFrameData { get { return deltaFrameData; } }
        /// <summary>
        /// Each position accessor builds a new array on every call.
        /// </summary>
        public double[] LonFrameData { get { return lons.ToArray(); } }
        public double[] LatFrameData { get { return lats.ToArray(); } }
        public double[] HeightFrameData { get { return heights.ToArray(); } }
        public double[] CountFrameData { get { return countFrameData; } }
        public uint SamplingPoints { get { return samplingPoints; } }
        /// <summary>
        /// Real rate on the nominal scale. For non-1588 files with a nominal rate, it scales the
        /// measured rate by nominal over header points. Example: measured 51201, header 51200,
        /// nominal 25600 gives 51201 * 25600 / 51200 = 25600.5.
        /// </summary>
        public double Samplingpoints_Real
        {
            get
            {
                if (this.isTimeStamp1588 || samplingPoints_norminal == 0)
                    return samplingrates_real;
                else
                    return samplingrates_real * samplingPoints_norminal / samplingPoints;
            }
        }
        public double Samplingpoints_Norminal { get { return samplingPoints_norminal; } }

        /// <summary>
        /// Signal points represented by one counter step. Example: header 51200 and nominal 25600
        /// give t = 2, so 32 / 2 = 16 points per step. While the nominal rate is still 0, t is
        /// infinite and the result is 0.
        /// </summary>
        public double GPSPerSignalPointSize
        {
            get
            {
                if (isTimeStamp1588)
                    return 1;
                else
                {
                    double t = ((double)SamplingPoints / samplingPoints_norminal);
                    return ((double)GPSPerTimeCountSize / t);
                }
            }
        }
        /// <summary>
        /// Row 0 holds theoretical times and row 1 measured relative times, both the same length.
        /// Both are set to null when fewer than two stamps remain.
        /// </summary>
        private double[][] framedata = new double[2][];
        /// <summary>
        /// Row 0 holds theoretical times. Row 1 holds the measured-minus-theoretical deviation,
        /// after removing the straight line through its first and last points.
        /// </summary>
        private double[][] correctionFrameData = null;
        /// <summary>
        /// Measured minus theoretical time per stamp, before the straight line is removed.
        /// </summary>
        private double[] deltaFrameData = null;
        /// <summary>
        /// Counter value of each stamp minus the first kept counter.
        /// </summary>
        private double[] countFrameData = null;
        private bool isTimeStamp1588 = false;
        public static System.Func<int> GPSLostTimeIsBad;
        /// <summary>
        /// Optional hook that lets Match compare against a name other than the signal's current
        /// Name.
        /// </summary>
        public static System.Func<ISignal, string> OriginalSignalName;
        /// <summary>
        /// Only stores the recording; Read fills the reader and adds its signals to that recording.
        /// </summary>
        public TimeStampReader(TimeStampRecording recording)
        {
            Recording = recording;
        }

        /// <summary>
        /// Builds the derived channels, each pointing back to this reader as Header: indices 0 to 3
        /// always, and 4 to 7 only when includeGPS. Block size and x step are set only when the
        /// matching data exist. Channels 1, 3 and the GPS channels borrow channel 0's x step, which
        /// comes from the first two theoretical times.
        /// </summary>
        private void CreateSignals()
        {
            TimeStampSignal tr7 = new TimeStampSignal(Recording, 0);
            tr7.Name = "Measured-Nominal";
            tr7.Header = this;
            tr7.InitilizeSignal();
            tr7.Properties.generatedTime = StartTime_Dt;
            if (framedata != null && framedata.Length > 0)
            {
                tr7.Properties.blockSize = (ulong)framedata[0].Length;
                if (framedata[0].Length > 1)
                {
                    // Example: theoretical times 0, 0.01 and 0.02 give an xStep of 0.01 s and a
                    // samplingRate of 100.
                    tr7.Properties.xStep = framedata[0][1] - framedata[0][0];
                    tr7.Properties.samplingRate = 1 / tr7.Properties.xStep;
                }
            }
            TimeStampSignal tr71 = new TimeStampSignal(Recording, 1);
            tr71.Name = "Time offset(Measured-Nominal)";
            tr71.Header = this;
            tr71.InitilizeSignal();
            tr71.Properties.generatedTime = StartTime_Dt;
            // deltaFrameData exists only after CalcCorrectionFrameData, so channel 1 stays unsized
            // when fewer than two stamps remain.
            if (deltaFrameData != null)
            {
                tr71.Properties.blockSize = (ulong)deltaFrameData.Length;
                tr71.Properties.xStep = tr7.Properties.xStep;
                tr71.Properties.samplingRate = tr7.Properties.samplingRate;
            }

            TimeStampSignal tr72 = new TimeStampSignal(Recording, 2);
            tr72.Name = "(Measured-Nominal)-Correction";
            tr72.Header = this;
            tr72.InitilizeSignal();
            tr72.Properties.generatedTime = StartTime_Dt;
            if (correctionFrameData != null && correctionFrameData.Length > 1)
            {
                tr72.Properties.blockSize = (ulong)correctionFrameData[0].Length;
                // With a single correction point there is no spacing to measure, so a fixed step
                // of 5 is used.
                tr72.Properties.xStep = correctionFrameData[0].Length > 1 ? correctionFrameData[0][1] - correctionFrameData[0][0] : 5;
                tr72.Properties.samplingRate = 1 / tr72.Properties.xStep;
            }

            TimeStampSignal tr73 = new TimeStampSignal(Recording, 3);
            tr73.Name = "Stamp points";
            tr73.Header = this;
            tr73.InitilizeSignal();
            tr73.Properties.generatedTime = StartTime_Dt;
            if (countFrameData != null)
            {
                tr73.Properties.blockSize = (ulong)countFrameData.Length;
                tr73.Properties.xStep = tr7.Properties.xStep;
                tr73.Properties.samplingRate = tr7.Properties.samplingRate;
            }

            Recording.AddSignal(tr7);
            Recording.AddSignal(tr71);
            Recording.AddSignal(tr72);
            Recording.AddSignal(tr73);
            // The position channels share channel 0's time grid, and their block size is the
            // number of kept positions.
            if (includeGPS)
            {
                TimeStampGPSSignal tr68 = new TimeStampGPSSignal(Recording, 4);
                tr68.Name = "GPS tracks";
                tr68.Header = this;
                tr68.InitilizeSignal();
                tr68.Properties.generatedTime = StartTime_Dt;
                if (lons.Count > 0)
                {
                    tr68.Properties.blockSize = (ulong)lons.Count;
                    tr68.Properties.xStep = tr7.Properties.xStep;
                    tr68.Properties.samplingRate = tr7.Properties.samplingRate;
                }

                TimeStampGPSSignal tr69 = new TimeStampGPSSignal(Recording, 5);
                tr69.Name = "Longitude";
                tr69.Header = this;
                tr69.InitilizeSignal();
                tr69.Properties.generatedTime = StartTime_Dt;
                if (lons.Count > 0)
                {
                    tr69.Properties.blockSize = (ulong)lons.Count;
                    tr69.Properties.xStep = tr7.Properties.xStep;
                    tr69.Properties.samplingRate = tr7.Properties.samplingRate;
                }

                TimeStampGPSSignal tr70 = new TimeStampGPSSignal(Recording, 6);
                tr70.Name = "Latitude";
                tr70.Header = this;
                tr70.InitilizeSignal();
                tr70.Properties.generatedTime = StartTime_Dt;
                if (lats.Count > 0)
                {
                    tr70.Properties.blockSize = (ulong)lats.Count;
                    tr70.Properties.xStep = tr7.Properties.xStep;
                    tr70.Properties.samplingRate = tr7.Properties.samplingRate;
                }

                TimeStampGPSSignal tr80 = new TimeStampGPSSignal(Recording, 7);
                tr80.Name = "Altitude";
                tr80.Header = this;
                tr80.InitilizeSignal();
                tr80.Properties.generatedTime = StartTime_Dt;
                if (heights.Count > 0)
                {
                    tr80.Properties.blockSize = (ulong)heights.Count;
                    tr80.Properties.xStep = tr7.Properties.xStep;
                    tr80.Properties.samplingRate = tr7.Properties.samplingRate;
                }

                Recording.AddSignal(tr68);
                Recording.AddSignal(tr69);
                Recording.AddSignal(tr70);
                Recording.AddSignal(tr80);
            }
        }

        /// <summary>
        /// Decides whether a .ts path belongs to a signal. A match needs either equal file names
        /// (both without extension), or a path containing the recording name plus '_' and the
        /// original signal name plus '_' or '.'. Example: recording name Run1 with signal Ch1
        /// matches Run1_Ch1.ts.
        /// </summary>
        static public bool Match(string tsPath, ISignal signal)
        {
            // Signals without a recording cannot be matched, and the checks below would
            // dereference the recording.
            if (signal.Recording == null)
                return false;
            string originalName = signal.Name;
            if (OriginalSignalName != null)
            {
                originalName = OriginalSignalName(signal);
            }
            // This compares file names only, so a .ts file with the recording's base name matches
            // every signal of that recording.
            if (Path.GetFileNameWithoutExtension(signal.Recording.RecordingProperty.RecordingPath) == Path.GetFileNameWithoutExtension(tsPath))
            {
                return true;
            }
            else if (tsPath.Contains(signal.Recording.RecordingProperty.RecordingName + "_") && (tsPath.Contains(originalName + "_") || tsPath.Contains(originalName + ".")))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the measured rate of the signal's timestamp reader, binding the file on first
        /// use. Without a timestamp file, the signal's own sampling rate comes back unchanged.
        /// </summary>
        static public double RealSamplate(ISignal origSig)
        {
            double samplate = origSig.Properties.samplingRate;
            IRecording ts_rec1;
            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                // The reader is reached through the first signal of the cached recording.
                TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                samplate = tr.Samplingpoints_Real;
            }
            else
            {

                string ts;
                if (FindTimeStampFile(origSig, out ts))
                {
                    IRecording recTss;
                    // A successful open also binds the pair, so later calls take the cached
                    // branch.
                    if (RecordingManager.Manager.OpenRecording(ts, out recTss) == true)
                    {
                        BindSignalTimestampRecording(origSig, recTss);
                        TimeStampReader tr = ((recTss.Signals[0]) as TimeStampSignal).Header;
                        samplate = tr.Samplingpoints_Real;
                    }
                }
            }
            return samplate;
        }
        /// <summary>
        /// Reports through the ref parameters the number of kept stamps, the header sampling
        /// points, and two durations: seconds from the first sample to the first stamp, and from
        /// the last stamp to the last sample. The return value is the measured rate. Exceptions are
        /// logged and leave the refs as far as they were assigned.
        /// </summary>
        static public double RealGPSMessage(ISignal origSig,
            ref int count,
            ref double begints, ref double remaints, ref double gpssamplate)
        {
            double samplate = origSig.Properties.samplingRate;
            try
            {
                IRecording ts_rec1;
                if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
                {
                    TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                    samplate = tr.Samplingpoints_Real;
                    gpssamplate = tr.SamplingPoints;
                    // count is the number of kept stamps, not the number of records in the file.
                    count = tr.time_ab.Count();
                    if (count == 0)
                    {
                        begints = 0;
                        remaints = 0;
                    }
                    else
                    {
                        // Counter steps to the first stamp, times points per step, divided by the
                        // rate. Example: start 100, first count 110, 16 points per step and 25600
                        // per s give 10 * 16 / 25600 = 0.00625 s.
                        begints = (tr.GPSCount.First() - tr.GPSTimeCountStart) * tr.GPSPerSignalPointSize / samplate;
                        // Points left after the last stamp, converted to seconds. Example:
                        // BlockSize 51200, last count 1700, start 100 and 16 points per step give
                        // (51200 - 25600) / 25600 = 1 s.
                        remaints = (origSig.Properties.BlockSize - (tr.GPSCount.Last() - tr.GPSTimeCountStart) * tr.GPSPerSignalPointSize) / samplate;
                    }
                }
                else
                {
                    // This branch opens the file without binding it. The reader therefore keeps
                    // the nominal value set by Read, and GPSTimeCountStart carries no
                    // sampling-start correction.
                    string ts;
                    if (FindTimeStampFile(origSig, out ts))
                    {
                        IRecording recTss;
                        if (RecordingManager.Manager.OpenRecording(ts, out recTss) == true)
                        {
                            TimeStampReader tr = ((recTss.Signals[0]) as TimeStampSignal).Header;
                            samplate = tr.Samplingpoints_Real;
                            gpssamplate = tr.SamplingPoints;
                            count = tr.time_ab.Count();
                            if (count == 0)
                            {
                                begints = 0;
                                remaints = 0;
                            }
                            else
                            {
                                begints = (tr.GPSCount.First() - tr.GPSTimeCountStart) * tr.GPSPerSignalPointSize / samplate;
                                remaints = (origSig.Properties.BlockSize - (tr.GPSCount.Last() - tr.GPSTimeCountStart) * tr.GPSPerSignalPointSize) / samplate;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Utility.Log(exp);
            }
            return samplate;
        }

        /// <summary>
        /// Finds the first stamp later than realTime, or the last stamp when none is later. It
        /// returns that stamp's longitude, latitude and height and moves realTime to it. Without
        /// stamps the array stays zero. Layouts without positions have empty position lists, so
        /// indexing throws and the logged exception leaves the zero array.
        /// </summary>
        static public double[] RealGPS(ISignal origSig, ref DateTimeNano realTime)
        {
            double[] gps = new double[3];
            try
            {
                if (PrePareTimeStampFie(origSig))
                {
                    IRecording ts_rec1;
                    if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
                    {
                        TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                        if (tr.time_ab?.Count == 0)
                            return gps;
                        int count = 0;
                        // Example: with stamps at 10:00:00, 10:00:05 and 10:00:10, realTime
                        // 10:00:07 stops at index 2. realTime 10:00:20 runs through all stamps and
                        // also ends at index 2.
                        for (int i = 0; i < tr.time_ab.Count; i++)
                        {
                            DateTimeNano realT = tr.time_ab[i]._SystemTime.LocalTime();
                            if (realTime < realT)
                            {
                                count = i;
                                break;
                            }
                            else
                                count = i;
                        }
                        gps[0] = tr.LonFrameData[count];
                        gps[1] = tr.LatFrameData[count];
                        gps[2] = tr.HeightFrameData[count];
                        realTime = tr.time_ab[count]._SystemTime.LocalTime();

                    }
                }

            }
            catch (Exception exp)
            {
                Utility.Log(exp);
            }
            return gps;
        }

        /// <summary>
        /// Returns two rows per stamp. Row 0 is the time implied by counter steps (32 points per
        /// step over header points). Row 1 is wall-clock seconds since the previous stamp, with the
        /// first measured from the signal start. Row 1 values of 9 s or more end up divided by
        /// ((int)value + 1) / 5. Without a binding or stamps, an array with two null rows comes
        /// back.
        /// </summary>
        static public double[][] DtofEachTimeStamp(ISignal origSig)
        {
            double samplate = origSig.Properties.samplingRate;
            try
            {
                IRecording ts_rec1;
                if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
                {
                    TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                    double[][] dtoft = new double[2][];

                    // timecount starts at the first counter, so row 0's first entry covers the
                    // stretch from the signal start to the first stamp.
                    double timecount = tr.GPSTimeCountStart;
                    DateTimeNano time1 = origSig.Properties.GeneratedTime;
                    double time = 0;
                    double size = (1.0 / tr.SamplingPoints);
                    int framesize = tr.time_ab.Count;
                    if (framesize == 0) return dtoft;
                    dtoft[0] = new double[framesize];
                    dtoft[1] = new double[framesize];
                    for (int i = 0; i < framesize; ++i)
                    {
                        // Cumulative: each step adds to the previous entry. Example: a counter
                        // step of 800 with 25600 header points adds 800 * 32 / 25600 = 1 s.
                        dtoft[0][i] = ((tr.gpsTimeCount[i] - timecount) * GPSPerTimeCountSize * size + time);

                        timecount = tr.gpsTimeCount[i];
                        time = dtoft[0][i];
                        // Wall-clock seconds from the previous stamp, or from the signal start for
                        // the first one.
                        dtoft[1][i] = DateTimeNano.SubTimeNano(time1, tr.time_ab[i]._SystemTime.LocalTime());
                        time1 = tr.time_ab[i]._SystemTime.LocalTime();
                        // Example: a 10.2 s gap gives (10 + 1) / 5 = 2, so 5.1 s is stored. A 4.0
                        // s gap gives 1 and stays 4.0, and a 3.9 s gap gives 0 and is left as is.
                        int timecha = ((int)dtoft[1][i] + 1) / 5;//五舍六入
                        if (timecha != 0) dtoft[1][i] = dtoft[1][i] / timecha;
                    }
                    // The first entry spans from the signal start rather than between stamps, so
                    // it is replaced by the second. With a single stamp this index fails, and the
                    // catch returns two null rows.
                    dtoft[1][0] = dtoft[1][1];
                    return dtoft;
                }
                else
                {


                    string ts;
                    if (FindTimeStampFile(origSig, out ts))
                    {
                        IRecording recTss;
                        if (RecordingManager.Manager.OpenRecording(ts, out recTss) == true)
                        {
                            // Unlike the cached branch, row 0 here holds each step's own time
                            // instead of a running sum. The divisor is (int)value / 5 without the
                            // +1, and the first row-1 entry is kept.
                            TimeStampReader tr = ((recTss.Signals[0]) as TimeStampSignal).Header;
                            double[][] dtoft = new double[2][];

                            double timecount = tr.GPSTimeCountStart;
                            DateTimeNano time1 = origSig.Properties.GeneratedTime;
                            double size = (1.0 / tr.SamplingPoints);
                            int framesize = tr.time_ab.Count;
                            if (framesize == 0) return dtoft;
                            dtoft[0] = new double[framesize];
                            dtoft[1] = new double[framesize];
                            for (int i = 0; i < framesize; ++i)
                            {
                                dtoft[0][i] = ((tr.gpsTimeCount[i] - timecount) * GPSPerTimeCountSize * size);
                                timecount = tr.gpsTimeCount[i];
                                dtoft[1][i] = DateTimeNano.SubTimeNano(time1, tr.time_ab[i]._SystemTime.LocalTime());
                                time1 = tr.time_ab[i]._SystemTime.LocalTime();
                                int timecha = ((int)dtoft[1][i]) / 5;//五舍六入

                                if (timecha != 0) dtoft[1][i] = dtoft[1][i] / timecha;

                            }
                            return dtoft;
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                Utility.Log(exp);
            }
            return new double[2][];
        }
        

        /// <summary>
        /// Returns the reader's nominal rate. A freshly opened, unbound reader carries only what
        /// Read set, which is 0 except for 1588 files.
        /// </summary>
        static public double NominalSamplate(ISignal origSig)
        {
            double samplate = origSig.Properties.samplingRate;
            IRecording ts_rec1;
            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                samplate = tr.Samplingpoints_Norminal;
            }
            else
            {

                string ts;
                if (FindTimeStampFile(origSig, out ts))
                {
                    IRecording recTss;
                    if (RecordingManager.Manager.OpenRecording(ts, out recTss) == true)
                    {

                        TimeStampReader tr = ((recTss.Signals[0]) as TimeStampSignal).Header;
                        samplate = tr.Samplingpoints_Norminal;
                    }
                }
            }
            return samplate;
        }
        /// <summary>
        /// Scans only the recording's own directory for *.ts files. It returns the first file that
        /// Match accepts, in the order Directory.GetFiles lists them.
        /// </summary>
        static public bool FindTimeStampFile(ISignal signal, out string tsFileName)
        {
            tsFileName = string.Empty;
            string recordpath = Path.GetDirectoryName(signal.Recording.RecordingProperty.RecordingPath);
            List<string> tsList = Directory.GetFiles(recordpath, "*.ts").ToList();
            foreach (string ts in tsList)
            {
                if (Match(ts, signal))
                {

                    tsFileName = ts;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Counts lost-GPS segments for a timestamp file path. A bound source signal, or an .atfx
        /// file of the same base name, is evaluated with GetInvalidGPSTime and a fixed 60 s
        /// threshold; those branches return true even for zero. configduration applies only to the
        /// manual parse, which returns false when it finds no segment.
        /// </summary>
        static public bool HaveLostsegments(string path, int configduration, out int lostsegmentcounts)
        {
            // Looks for a cached pairing whose timestamp recording was opened from this exact
            // path. When nothing matches, FirstOrDefault yields a pair with null Key and Value.
            var item = TimeStampDic.FirstOrDefault(ts => ts.Value.RecordingProperty.RecordingPath.Equals(path));

            int count = 0;
            int valid_duration = 60;
            if (item.Key != null && item.Value != null)
            {
                // Counts spans flagged 0, which can include the stretch before the first stamp and
                // the one after the last.
                lostsegmentcounts = GetInvalidGPSTime(item.Key, valid_duration).Where(d => d.Item3 == 0).Count();
                return true;
            }
            else
            {
                // Opens the recording with the same base name and the .atfx extension, and binds
                // it before counting.
                string tsPath = Path.ChangeExtension(path, "atfx");
                IRecording recTss;
                if (RecordingManager.Manager.OpenRecording(tsPath, out recTss) == true)
                {
                    PrePareTimeStampFie(recTss.Signals[0]);

                    lostsegmentcounts = GetInvalidGPSTime(recTss.Signals[0], valid_duration).Where(d => d.Item3 == 0).Count();

                    return true;
                }
                else
                {
                    // Manual parse. A run of records with GPS status 0 counts as one lost segment
                    // when the next valid record arrives and the run length times 5 reaches
                    // configduration. Example: configduration 30 with six invalid records gives 6
                    // * 5 = 30, one segment. gpsnum resets only when a segment is counted.
                    int gpsnum = 0;
                    bool last_gpsisValid = true;
                    lostsegments = 0;
                    FileStream fs = new FileStream(path, FileMode.Open);
                    BinaryReader br = new BinaryReader(fs);
                    try
                    {
                        uint count1 = br.ReadUInt32();
                        if (count1 == 13508)
                        {
                            count1 = (uint)br.ReadSingle();
                            Boolean gps = System.Convert.ToBoolean(br.ReadUInt32());
                            byte[] t1 = br.ReadBytes(32);
                            // The header is 44 bytes (tag, float, flag and 32 reserved bytes), and
                            // each record takes 64 bytes.
                            count = (int)((fs.Length - 44) / 64);
                            for (int i = 0; i < count; i++)
                            {
                                SystemTime t = new SystemTime();
                                t.Read(br);
                                UInt32 gpscount = br.ReadUInt32();
                                UInt32 GPSStatus = br.ReadUInt32();
                                int lon = br.ReadInt32();
                                int _lat = br.ReadInt32();
                                int _height = br.ReadInt32();
                                UInt32 fixtype = br.ReadUInt32();
                                UInt32 numSV = br.ReadUInt32();

                                UInt32 CAScount = br.ReadUInt32();
                                UInt32 CAS = br.ReadUInt32();
                                UInt32 DRAN = br.ReadUInt32();
                                UInt32 tfom = br.ReadUInt32();
                                UInt32 tmode = br.ReadUInt32();

                                if (GPSStatus == 0)
                                {
                                    gpsnum++;
                                    last_gpsisValid = false;
                                }
                                else
                                {
                                    if (!last_gpsisValid && (gpsnum * 5) >= configduration)
                                    {
                                        lostsegments++;
                                        gpsnum = 0;
                                    }
                                    last_gpsisValid = true;
                                }
                            }
                        }
                        else if (count1 == 12345)
                        {
                            count1 = (uint)br.ReadSingle();
                            // Only the 4-byte tag is subtracted before dividing by the record
                            // size, which is SystemTime.Size plus 56 bytes of fields.
                            count = (int)((fs.Length - 4) / (SystemTime.Size + 12 + 44));
                            for (int i = 0; i < count; i++)
                            {
                                SystemTime t = new SystemTime();
                                t.Read(br);
                                UInt32 gpscount = br.ReadUInt32();
                                UInt32 GPSStatus = br.ReadUInt32();
                                int lon = br.ReadInt32();
                                int _lat = br.ReadInt32();
                                int _height = br.ReadInt32();
                                UInt32 fixtype = br.ReadUInt32();
                                UInt32 numSV = br.ReadUInt32();

                                UInt32 CAScount = br.ReadUInt32();
                                UInt32 CAS = br.ReadUInt32();
                                UInt32 DRAN = br.ReadUInt32();
                                UInt32 tfom = br.ReadUInt32();
                                UInt32 tmode = br.ReadUInt32();
                                
                                UInt32 mm = br.ReadUInt32();
                                UInt32 m_ = br.ReadUInt32();

                                if (GPSStatus == 0)
                                {
                                    gpsnum++;
                                    last_gpsisValid = false;
                                }
                                else
                                {
                                    if (!last_gpsisValid)
                                    {
                                        if ((gpsnum * 5) >= configduration)
                                        {
                                            lostsegments++;
                                            gpsnum = 0;
                                        }
                                    }
                                    last_gpsisValid = true;
                                }

                            }
                        }
                        else
                        {
                            // Files without a known tag start directly with the float
                            // sampling-point value. It is followed by 32-byte records of stamp,
                            // counter, status, fix type and satellite count.
                            fs.Seek(0, SeekOrigin.Begin);
                            count1 = (uint)br.ReadSingle();
                            count = (int)((fs.Length - 4) / 32);
                            for (int i = 0; i < count; i++)
                            {
                                SystemTime t = new SystemTime();
                                t.Read(br);
                                UInt32 gpscount = br.ReadUInt32();
                                UInt32 GPSStatus = br.ReadUInt32();
                                UInt32 fixtype = br.ReadUInt32();
                                UInt32 numSV = br.ReadUInt32();

                                if (GPSStatus == 0)
                                {
                                    gpsnum++;
                                    last_gpsisValid = false;
                                }
                                else
                                {
                                    if (!last_gpsisValid && (gpsnum * 5) >= configduration)
                                    {
                                        lostsegments++;
                                        gpsnum = 0;
                                    }
                                    last_gpsisValid = true;
                                }
                            }
                        }
                    }
                    finally
                    {

                        // Disposing the BinaryReader also closes fs, and this runs even when
                        // parsing throws; the exception still reaches the caller.
                        if (br != null) ((IDisposable)br).Dispose();
                    }
                    fs.Close();
                    lostsegmentcounts = lostsegments;
                    if (lostsegmentcounts == 0)
                        return false;
                    else
                        return true;
                }                
            }
        }

        /// <summary>
        /// Returns a shift, in counter steps, that ReadHeader and BindSignalTimestampRecording add
        /// to the first counter; ratio is header points over nominal rate. Examples: ratio 128
        /// gives -(128 / 32 / 2 - 1) = -1, ratio 1 gives 0, and ratio 2 gives 2 / 2 / (32 / 2) =
        /// 0.0625.
        /// </summary>
        static public double SamplingStartCorrection(double norminalSamplate, double GPSSamplate)
        {
            double ratio = GPSSamplate / norminalSamplate;
            if (ratio > 32)
            {
                double gpstime = ratio / 32 / 2 - 1;
                return -gpstime;
            }
            else if (ratio == 1)
                return 0;
            else
            {
                // Outside the two other cases, the result simplifies to ratio squared over 64; for
                // example, ratio 32 gives 16.
                double gpstime = GPSPerTimeCountSize / ratio;
                double samplegpstime = ratio / 2 / gpstime;
                return samplegpstime;
            }
        }
        /// <summary>
        /// Estimates the wall-clock time of the first sample without building a reader. For 1588
        /// files, and for other files with fewer than 3 records, this is the first record's time.
        /// Otherwise two later stamps give a seconds-per-count slope, which is extrapolated back to
        /// the start counter. Any exception, including a failed open, returns false with a default
        /// time.
        /// </summary>
        static public bool ReadHeader(string path, double norminalSamplate, out DateTimeNano dtn)
        {
            try
            {
                FileStream fs = new FileStream(path, FileMode.Open);
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    int count = 0;
                    uint samplingPoints = 0;
                    UInt32 gpscount1 = 0, gpscount2 = 0;
                    double GPSTimeCountStart0 = 0;
                    DateTimeNano time0 = new DateTimeNano(),
                        time1 = new DateTimeNano(),
                        time2 = new DateTimeNano();
                    UInt32 samplingpoints_ts = reader.ReadUInt32();
                    // 15888 marks the 1588 layout, whose start is simply the first record's time.
                    bool bIsTimeStamp1588 = (samplingpoints_ts == 15888);
                    if (bIsTimeStamp1588)
                    {
                        samplingPoints = (uint)reader.ReadSingle();
                        // Skips the flag and reserved bytes to reach the first record at byte 44.
                        reader.ReadBytes(36);
                        count = (int)((fs.Length - 44) / 24);
                        SystemTime systemTime = new SystemTime();
                        systemTime.Read(reader);
                        UInt32 gpscount = reader.ReadUInt32();
                        dtn = systemTime._SystemTime.LocalTime();
                    }//v3
                    else if (samplingpoints_ts == 13508)
                    {
                        samplingPoints = (uint)reader.ReadSingle();
                        reader.ReadBytes(36);
                        // Without a usable nominal rate the ratio becomes 1, and
                        // SamplingStartCorrection adds nothing.
                        if (norminalSamplate <= 0)
                            norminalSamplate = samplingPoints;
                        count = (int)((fs.Length - 44) / 64);
                        if (count < 3)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            dtn = t._SystemTime.LocalTime();
                        }
                        else
                        {
                            // Record 0 provides the start counter and records with status 0 are
                            // skipped. The first two valid records after record 0 become time1 and
                            // time2, and the loop stops at the second.
                            for (int i = 0; i < count; i++)
                            {
                                SystemTime t = new SystemTime();
                                t.Read(reader);
                                UInt32 gpscount = reader.ReadUInt32();
                                UInt32 GPSStatus = reader.ReadUInt32();
                                int lon = reader.ReadInt32();
                                int _lat = reader.ReadInt32();
                                int _height = reader.ReadInt32();
                                UInt32 fixtype = reader.ReadUInt32();
                                UInt32 numSV = reader.ReadUInt32();

                                UInt32 CAScount = reader.ReadUInt32();
                                UInt32 CAS = reader.ReadUInt32();
                                UInt32 DRAN = reader.ReadUInt32();
                                UInt32 tfom = reader.ReadUInt32();
                                UInt32 tmode = reader.ReadUInt32();


                                if (i == 0)
                                {
                                    // The start counter includes the sampling-start correction, so
                                    // Validtime is measured from the corrected start.
                                    GPSTimeCountStart0 = gpscount + SamplingStartCorrection(norminalSamplate, samplingPoints);
                                    time0 = t._SystemTime.LocalTime();
                                }
                                else if (GPSStatus == 0)
                                    continue;
                                else if (time1._DateTime == DateTime.MinValue)
                                {
                                    time1 = t._SystemTime.LocalTime();
                                    gpscount1 = gpscount;
                                }
                                else if (time2._DateTime == DateTime.MinValue)
                                {
                                    time2 = t._SystemTime.LocalTime();
                                    gpscount2 = gpscount;
                                    break;
                                }
                            }
                            // Back-extrapolation: Validtime = (count1 - start) * (time2 - time1) /
                            // (count2 - count1). Example: start 1000 with counts 1100 and 1200 one
                            // second apart gives 100 * 1 / 100 = 1 s, so the start is time1 minus
                            // 1 s.
                            decimal rt1 = (decimal)DateTimeNano.SubTimeNano(time1, time2);
                            decimal lt1 = (decimal)gpscount1 - (decimal)GPSTimeCountStart0;
                            decimal lt2 = (decimal)gpscount2 - (decimal)gpscount1;
                            decimal baistime = (lt2 / rt1) * (decimal)GPSPerTimeCountSize;
                            decimal Validtime = lt1 * rt1 / lt2;
                            dtn = time1.AddSecondsEx(-Validtime);
                        }
                    }
                    else if (samplingpoints_ts == 12345)
                    {
                        samplingPoints = (uint)reader.ReadSingle();
                        if (norminalSamplate <= 0)
                            norminalSamplate = samplingPoints;
                        count = ((int)fs.Length - 4) / (SystemTime.Size + 12 + 44);
                        if (count < 3)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            dtn = t._SystemTime.LocalTime();
                        }
                        else
                        {
                            // This layout takes records 1 and 2 as the two reference stamps,
                            // whatever their GPS status.
                            for (int i = 0; i < 3; i++)
                            {
                                SystemTime t = new SystemTime();
                                t.Read(reader);
                                UInt32 gpscount = reader.ReadUInt32();
                                UInt32 GPSStatus = reader.ReadUInt32();
                                int lon = reader.ReadInt32();
                                int _lat = reader.ReadInt32();
                                int _height = reader.ReadInt32();
                                UInt32 fixtype = reader.ReadUInt32();
                                UInt32 numSV = reader.ReadUInt32();

                                UInt32 CAScount = reader.ReadUInt32();
                                UInt32 CAS = reader.ReadUInt32();
                                UInt32 DRAN = reader.ReadUInt32();
                                UInt32 tfom = reader.ReadUInt32();
                                UInt32 tmode = reader.ReadUInt32();

                                UInt32 mm = reader.ReadUInt32();
                                UInt32 m_ = reader.ReadUInt32();

                                if (i == 0)
                                {
                                    GPSTimeCountStart0 = gpscount + SamplingStartCorrection(norminalSamplate, samplingPoints);
                                    time0 = t._SystemTime.LocalTime();
                                }
                                else if (i == 1)
                                {
                                    time1 = t._SystemTime.LocalTime();
                                    gpscount1 = gpscount;
                                }
                                else if (i == 2)
                                {
                                    time2 = t._SystemTime.LocalTime();
                                    gpscount2 = gpscount;
                                }
                            }
                            decimal rt1 = (decimal)DateTimeNano.SubTimeNano(time1, time2);
                            decimal lt1 = (decimal)gpscount1 - (decimal)GPSTimeCountStart0;
                            decimal lt2 = (decimal)gpscount2 - (decimal)gpscount1;
                            decimal baistime = (lt2 / rt1) * (decimal)GPSPerTimeCountSize;
                            decimal Validtime = lt1 * rt1 / lt2;
                            dtn = time1.AddSecondsEx(-Validtime);
                        }
                    }
                    else
                    {

                        fs.Seek(0, SeekOrigin.Begin);
                        samplingPoints = (uint)reader.ReadSingle();
                        // The record count divides by GPSPerTimeCountSize, whose value 32 equals
                        // this layout's record size. No sampling-start correction is applied here.
                        count = (int)((fs.Length - 4) / GPSPerTimeCountSize);
                        if (count < 3)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            dtn = t._SystemTime.LocalTime();
                        }
                        else
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                SystemTime t = new SystemTime();
                                t.Read(reader);
                                UInt32 gpscount = reader.ReadUInt32();
                                UInt32 GPSStatus = reader.ReadUInt32();
                                UInt32 fixtype = reader.ReadUInt32();
                                UInt32 numSV = reader.ReadUInt32();

                                if (i == 0)
                                {
                                    GPSTimeCountStart0 = gpscount;
                                    time0 = t._SystemTime.LocalTime();
                                }
                                else if (i == 1)
                                {
                                    time1 = t._SystemTime.LocalTime();
                                    gpscount1 = gpscount;
                                }
                                else if (i == 2)
                                {
                                    time2 = t._SystemTime.LocalTime();
                                    gpscount2 = gpscount;
                                }
                            }
                            // Same back-extrapolation as in the tagged layouts, computed in double
                            // and applied with AddSeconds.
                            double rt1 = DateTimeNano.SubTimeNano(time1, time2);
                            double lt1 = (double)gpscount1 - GPSTimeCountStart0;
                            double lt2 = gpscount2 - gpscount1;
                            double baistime = (lt2 / rt1) * GPSPerTimeCountSize;
                            double Validtime = lt1 * rt1 / lt2;
                            dtn = time1.AddSeconds(-Validtime);
                        }
                    }

                }
                fs.Close();
                return true;
            }
            catch (Exception)
            {
                dtn = new DateTimeNano();
                return false;
            }

        }

        /// <summary>
        /// Parses the whole file into this reader, then removes out-of-order stamps. When at least
        /// two stamps remain, it derives theoretical and correction data. It then creates the
        /// derived signals. On any exception it returns false after a debug assertion, which can
        /// leave the lists partly filled.
        /// </summary>
        public bool Read(string path)
        {
            try
            {
                int count;
                FileStream fs = new FileStream(path, FileMode.Open);
                bool isRealsamplate = false;
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    UInt32 samplingpoints_ts = reader.ReadUInt32();
                    // Set before branching, because SetListsForTS_GPS and GPSPerTimeCountLen read
                    // it.
                    IsTimeStamp1588 = (samplingpoints_ts == 15888);
                    if (samplingpoints_ts == 13508)
                    {
                        includeGPS = true;
                        samplingPoints = (uint)reader.ReadSingle();
                        Boolean gps = System.Convert.ToBoolean(reader.ReadUInt32());
                        byte[] t1 = reader.ReadBytes(32);

                        // Header bytes are the tag, the float sampling points, the flag and 32
                        // reserved bytes: 44 in total.
                        count = (int)((fs.Length - 44) / 64);
                        for (int i = 0; i < count; i++)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            UInt32 gpscount = reader.ReadUInt32();
                            UInt32 GPSStatus = reader.ReadUInt32();
                            int lon = reader.ReadInt32();
                            int _lat = reader.ReadInt32();
                            int _height = reader.ReadInt32();
                            UInt32 fixtype = reader.ReadUInt32();
                            UInt32 numSV = reader.ReadUInt32();

                            UInt32 CAScount = reader.ReadUInt32();
                            UInt32 CAS = reader.ReadUInt32();
                            UInt32 DRAN = reader.ReadUInt32();
                            UInt32 tfom = reader.ReadUInt32();
                            UInt32 tmode = reader.ReadUInt32();

                            // Each record goes through SetListsForTS_GPS, which decides whether it
                            // is kept.
                            SetListsForTS_GPS(i, t, gpscount, GPSStatus, lon, _lat, _height, ref isRealsamplate);
                        }

                    }
                    else if (samplingpoints_ts == 12345)
                    {
                        includeGPS = true;
                        samplingPoints = (uint)reader.ReadSingle();

                        // Record count for this layout, whose records carry two more words after
                        // the GPS fields.
                        count = ((int)fs.Length - 4) / (SystemTime.Size + 12 + 44);
                        for (int i = 0; i < count; i++)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            UInt32 gpscount = reader.ReadUInt32();
                            UInt32 GPSStatus = reader.ReadUInt32();
                            int lon = reader.ReadInt32();
                            int _lat = reader.ReadInt32();
                            int _height = reader.ReadInt32();
                            UInt32 fixtype = reader.ReadUInt32();
                            UInt32 numSV = reader.ReadUInt32();

                            UInt32 CAScount = reader.ReadUInt32();
                            UInt32 CAS = reader.ReadUInt32();
                            UInt32 DRAN = reader.ReadUInt32();
                            UInt32 tfom = reader.ReadUInt32();
                            UInt32 tmode = reader.ReadUInt32();

                            UInt32 mm = reader.ReadUInt32();
                            UInt32 m_ = reader.ReadUInt32();

                            SetListsForTS_GPS(i, t, gpscount, GPSStatus, lon, _lat, _height, ref isRealsamplate);
                        }
                    }
                    else if (IsTimeStamp1588)
                    {
                        includeGPS = false;
                        // 1588 headers give the nominal rate directly, so Samplingpoints_Real
                        // returns the measured rate unscaled.
                        samplingPoints_norminal = reader.ReadSingle();
                        samplingPoints = (uint)samplingPoints_norminal;
                        Boolean gps = System.Convert.ToBoolean(reader.ReadUInt32());
                        byte[] t1 = reader.ReadBytes(32);

                        count = (int)((fs.Length - 44) / 24);
                        for (int i = 0; i < count; i++)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            UInt32 ptp_seconds = reader.ReadUInt32();
                            UInt32 ptp_nseconds = reader.ReadUInt32();

                            // The PTP seconds take the counter slot and the nanoseconds take the
                            // status slot. Positions are zero and no GPS signals are created.
                            SetListsForTS_GPS(i, t, ptp_seconds, ptp_nseconds, 0, 0, 0, ref isRealsamplate);
                        }
                    }
                    else
                    {
                        includeGPS = false;
                        fs.Seek(0, SeekOrigin.Begin);
                        samplingPoints = (uint)reader.ReadSingle();

                        count = (int)((fs.Length - 4) / 32);
                        for (int i = 0; i < count; i++)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            UInt32 gpscount = reader.ReadUInt32();
                            UInt32 GPSStatus = reader.ReadUInt32();
                            UInt32 fixtype = reader.ReadUInt32();
                            UInt32 numSV = reader.ReadUInt32();

                            // The default layout is parsed inline. Record 0 only supplies the
                            // start counter and status-0 records are skipped. time0 and time1 are
                            // not tracked here, so no early rate is set.
                            if (i == 0)
                            {
                                GPSTimeCountStart = gpscount;
                                Debug.Assert(GPSTimeCountStart != 32);
                                continue;
                            }

                            else if (GPSStatus == 0)
                                continue;

                            // The start time is that of the first kept record, so the relative
                            // time list begins at 0 even when record 1 was skipped.
                            if (time_ab.Count == 0)
                            {
                                starttime_dt = t._SystemTime.LocalTime();
                            }

                            time_ab.Add(t);
                            time.Add(DateTimeNano.SubTimeNano(starttime_dt, t._SystemTime.LocalTime()));
                            gpsTimeCount.Add(gpscount);
                        }
                    }

                }
                fs.Close();

                // Must run before the theoretical times, so that all lists are strictly ordered
                // and equal in length.
                RemoveWildpoints();

                if (CalculateTheoreticalTimestamp(time, gpsTimeCount))
                {
                    // Real rate equals total count span times GPSPerTimeCountLen (32, or 1 for 1588
                    // stamps) over elapsed time. Example: counts 0 → 8000 over 10 s gives
                    // 8000 * 32 / 10 = 25600. time[0] is 0 by construction, so the last entry is
                    // the elapsed span.
                    samplingrates_real = (gpsTimeCount[gpsTimeCount.Count - 1] - gpsTimeCount[0]) * GPSPerTimeCountLen / time[time.Count - 1];
                    // Row 0 holds theoretical and row 1 measured times. They have equal lengths
                    // because both come from the same kept stamps.
                    framedata[0] = time_theo.ToArray();
                    framedata[1] = time.ToArray();
                    CalcCorrectionFrameData();
                }
                else
                {
                    // Keeps a rate measured from the first two stamps; otherwise falls back to the
                    // header value.
                    if (!isRealsamplate)
                        samplingrates_real = samplingPoints;
                    // With null frames, CreateSignals leaves block size and step unset on the
                    // first channels.
                    framedata = null;
                    correctionFrameData = null;
                }
                // Runs on both paths, so the derived signals exist even without a usable time
                // axis.
                CreateSignals();

                return true;
            }
            catch (Exception)
            {
                Debug.Assert(false);
                return false;
            }
        }

        /// <summary>
        /// Writes a text listing of a 13508-layout file next to it, replacing '.ts' with '_ts.txt'
        /// in the name, and opens the listing. Other layouts produce only the version line. Record
        /// 0 appears only as the 'Is UTC' line, and each later line ends with seconds since the
        /// first listed record. Returns false after a debug assertion on any error.
        /// </summary>
        public static bool GenerateSatelliteStatusfile(string path, bool useUTCFormat)
        {
            try
            {

                StreamWriter sw = null;
                string tspath = string.Empty;
                bool needcomparefile = true;
                if (needcomparefile)
                {
                    tspath = path.Replace(".ts", "_ts.txt");
                    sw = new StreamWriter(tspath);
                }

                int count;
                FileStream fs = new FileStream(path, FileMode.Open);
                DateTimeNano asTime = new DateTimeNano();
                bool firstV = false;
                uint gpscountStart = 0;
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    UInt32 samplingpoints_ts = reader.ReadUInt32();
                    if (sw != null)
                    {
                        sw.Write("version " + samplingpoints_ts.ToString());
                        sw.Write(Environment.NewLine);
                    }
                    if (samplingpoints_ts == 13508)
                    {
                        samplingpoints_ts = (uint)reader.ReadSingle();
                        Boolean gps = System.Convert.ToBoolean(reader.ReadUInt32());
                        byte[] t1 = reader.ReadBytes(32);

                        count = (int)((fs.Length - 44) / 64);

                        if (sw != null)
                        {
                            sw.Write("samplingPoints " + samplingpoints_ts.ToString());
                            sw.Write(Environment.NewLine);
                            sw.Write("flag " + gps.ToString());
                            sw.Write(Environment.NewLine);
                            sw.Write("gpscount " + count.ToString());
                            sw.Write(Environment.NewLine);
                        }
                        for (int i = 0; i < count; i++)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            // Stamps are used as stored and converted to local time only when
                            // useUTCFormat is false.
                            DateTimeNano time = t._SystemTime;
                            if (!useUTCFormat)
                                time = time.LocalTime();
                            UInt32 gpscount = reader.ReadUInt32();
                            UInt32 GPSStatus = reader.ReadUInt32();
                            int lon = reader.ReadInt32();
                            int _lat = reader.ReadInt32();
                            int _height = reader.ReadInt32();
                            UInt32 fixtype = reader.ReadUInt32();
                            UInt32 numSV = reader.ReadUInt32();

                            UInt32 CAScount = reader.ReadUInt32();
                            UInt32 CAS = reader.ReadUInt32();
                            UInt32 DRAN = reader.ReadUInt32();
                            UInt32 tfom = reader.ReadUInt32();
                            UInt32 tmode = reader.ReadUInt32();

                            if (i == 0)
                            {
                                gpscountStart = gpscount;
                                sw.Write("Is UTC " + (!useUTCFormat ? "false" : "true"));
                                sw.Write(Environment.NewLine);

                                continue;
                            }

                            if (!firstV)
                            {
                                firstV = true;
                                asTime = time;
                            }
                            if (sw != null)
                            {
                                if (i != 0)
                                {
                                    sw.Write(i.ToString() + "  ");
                                    sw.Write(time.ToString() + "  ");
                                    sw.Write("nGPSStatus " + GPSStatus.ToString() + "  ");
                                    sw.Write("lon " + lon.ToString() + "  ");
                                    sw.Write("lat " + _lat.ToString() + "  ");
                                    sw.Write("height " + _height.ToString() + "  ");
                                    sw.Write("fixtype " + numSV.ToString() + "  ");
                                    sw.Write("numSV " + CAScount.ToString() + "  ");
                                    // Seconds since the first listed record.
                                    sw.Write(DateTimeNano.SubTimeNano(asTime, time).ToString());
                                    sw.Write(Environment.NewLine);
                                }
                            }
                        }
                    }
                }
                fs.Close();
                if (sw != null)
                {
                    sw.Close();

                    Utility.OpenFile(tspath);
                }
                return true;
            }
            catch (Exception)
            {
                Debug.Assert(false);
                return false;
            }
        }

        /// <summary>
        /// Writes a '_ts_dat.txt' listing of a 13508-layout file and opens it. Each stamp appears
        /// beside the time that GetNanoXDataUseTimeStamp assigns to the same point, both counted
        /// from the signal's generated time.
        /// </summary>
        public static bool GenerateTSandTSDATComparefile(ISignal sig, string path, bool useUTCFormat)
        {
            try
            {
                DateTimeNano starttime = sig.Properties.GeneratedTime;
                if (useUTCFormat)
                {
                    // One tick is 100 ns, so this subtracts the local UTC offset in nanoseconds.
                    starttime = starttime.AddNanoSeconds(-TimeZone.CurrentTimeZone.GetUtcOffset(starttime._DateTime).Ticks * 100);
                }
                StreamWriter sw = null;
                string tspath = string.Empty;
                bool needcomparefile = true;
                if (needcomparefile)
                {
                    tspath = path.Replace(".ts", "_ts_dat.txt");
                    sw = new StreamWriter(tspath);
                }

                int count;
                FileStream fs = new FileStream(path, FileMode.Open);
                DateTimeNano asTime = new DateTimeNano();
                bool firstV = false;
                uint gpscountStart = 0;
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    UInt32 samplingpoints_ts = reader.ReadUInt32();
                    if (sw != null)
                    {
                        sw.Write("version " + samplingpoints_ts.ToString());
                        sw.Write(Environment.NewLine);
                    }
                    if (samplingpoints_ts == 13508)
                    {
                        samplingpoints_ts = (uint)reader.ReadSingle();
                        Boolean gps = System.Convert.ToBoolean(reader.ReadUInt32());
                        byte[] t1 = reader.ReadBytes(32);

                        count = (int)((fs.Length - 44) / 64);

                        if (sw != null)
                        {
                            sw.Write("samplingPoints " + samplingpoints_ts.ToString());
                            sw.Write(Environment.NewLine);
                            sw.Write("flag " + gps.ToString());
                            sw.Write(Environment.NewLine);
                            sw.Write("gpscount " + count.ToString());
                            sw.Write(Environment.NewLine);
                        }
                        for (int i = 0; i < count; i++)
                        {
                            SystemTime t = new SystemTime();
                            t.Read(reader);
                            DateTimeNano time = t._SystemTime;
                            if (!useUTCFormat)
                                time = time.LocalTime();
                            UInt32 gpscount = reader.ReadUInt32();
                            UInt32 GPSStatus = reader.ReadUInt32();
                            int lon = reader.ReadInt32();
                            int _lat = reader.ReadInt32();
                            int _height = reader.ReadInt32();
                            UInt32 fixtype = reader.ReadUInt32();
                            UInt32 numSV = reader.ReadUInt32();

                            UInt32 CAScount = reader.ReadUInt32();
                            UInt32 CAS = reader.ReadUInt32();
                            UInt32 DRAN = reader.ReadUInt32();
                            UInt32 tfom = reader.ReadUInt32();
                            UInt32 tmode = reader.ReadUInt32();

                            if (i == 0)
                            {
                                gpscountStart = gpscount;
                                sw.Write("Start Time " + starttime.ToString());
                                sw.Write(Environment.NewLine);
                                sw.Write("Start GPSTimeCount " + gpscount.ToString());
                                sw.Write(Environment.NewLine);
                                sw.Write("Is UTC " + (!useUTCFormat ? "false" : "true"));
                                sw.Write(Environment.NewLine);
                                continue;
                            }

                            if (!firstV)
                            {
                                firstV = true;
                                asTime = time;
                            }
                            if (sw != null)
                            {
                                if (i != 0)
                                {
                                    sw.Write(i.ToString() + "  ");
                                    sw.Write("GPSTimeCount " + gpscount.ToString() + "  ");
                                    // Point index of this stamp relative to the first record, at
                                    // 32 points per counter step. Example: start 1000 and counter
                                    // 1005 give 5 * 32 = 160.
                                    uint ind = (gpscount - gpscountStart) * GPSPerTimeCountSize;
                                    sw.Write("pointIndex " + ind.ToString() + "  ");
                                    sw.Write("TSTime " + time.ToString() + "  ");
                                    // Nanoseconds from the signal start for point ind, added to
                                    // starttime for comparison with the stamp.
                                    var datatime = GetNanoXDataUseTimeStamp(sig, (ulong)ind, (ulong)(ind + 1));
                                    DateTimeNano rt = starttime.AddNanoSeconds((long)datatime[0]);
                                    sw.Write("TSDATTime " + rt.ToString() + "  ");
                                    sw.Write("nGPSStatus " + GPSStatus.ToString() + "  ");
                                    sw.Write("numSV " + CAScount.ToString() + "  ");
                                    sw.Write(DateTimeNano.SubTimeNano(asTime, time).ToString());
                                    sw.Write(Environment.NewLine);
                                }
                            }
                        }
                    }
                }
                fs.Close();
                if (sw != null)
                {
                    sw.Close();

                    Utility.OpenFile(tspath);
                }
                return true;
            }
            catch (Exception)
            {
                Debug.Assert(false);
                return false;
            }
        }

        /// <summary>
        /// Applies one record to the lists. count is the record's index in the file, not a list
        /// size.
        /// </summary>
        private void SetListsForTS_GPS(int count, SystemTime systime,
            uint gpscount,
            uint gpsstatus,
            int lon, int lat, int height, ref bool isRealsamplate)
        {
            if (IsTimeStamp1588)
            {
                // In the 1588 layout, the first record sets the origin and every record is kept.
                // The early rate is the counter difference over wall-clock seconds between the
                // first two records, without GPSPerTimeCountLen.
                if (count == 0)
                {
                    GPSTimeCountStart = gpscount;
                    starttime_dt = systime._SystemTime.LocalTime();
                }

                var dtn = systime._SystemTime.LocalTime();
                if (time0._DateTime == DateTime.MinValue)
                {
                    time0 = dtn;GPSTimeCountStart_2 = gpscount;
                }
                else if (time1._DateTime == DateTime.MinValue)
                {
                    time1 = dtn;
                    samplingrates_real =
                        (gpscount - GPSTimeCountStart_2)
                        / DateTimeNano.SubTimeNano(time0, time1);
                    isRealsamplate = true;
                }

                time_ab.Add(systime);
                time.Add(DateTimeNano.SubTimeNano(starttime_dt, dtn));
                gpsTimeCount.Add(gpscount);
            }
            else
            {
                // Record 0 only supplies the start counter and a provisional origin; it is never
                // kept.
                if(count == 0)
                {
                    GPSTimeCountStart = gpscount;
                    starttime_dt = systime._SystemTime.LocalTime();
                    Debug.Assert(GPSTimeCountStart != 32);
                    return;
                }

                // Records without GPS status and records with invalid nanosecond times are
                // dropped.
                if (gpsstatus == 0)
                {return;}

                var dtn = systime._SystemTime.LocalTime();
                if (!dtn.IsValidNano)
                    return;

                if (time0._DateTime == DateTime.MinValue)
                {
                    time0 = dtn;GPSTimeCountStart_2 = gpscount;
                }
                else if (time1._DateTime == DateTime.MinValue)
                {
                    time1 = dtn;
                    // Early rate from the first two usable records. Example: counters 1000 and
                    // 1800 one second apart give 800 * 32 / 1 = 25600.
                    samplingrates_real =
                        (gpscount - GPSTimeCountStart_2) * GPSPerTimeCountLen
                        / DateTimeNano.SubTimeNano(time0, time1);
                    isRealsamplate = true;
                }

                // time0 and time1 are set above this check, so a record below the start counter
                // can still set the early rate while not being kept.
                if (gpscount < GPSTimeCountStart)
                {
                    return;
                }

                if (time_ab.Count == 0)
                {
                    // starttime_dt moves from record 0 to the first kept record, so the first
                    // relative time is 0.
                    starttime_dt = dtn;
                }

                // Records stamped before the first kept one are dropped, so no kept stamp precedes
                // it.
                if (time_ab.Count > 0 && systime._SystemTime < time_ab[0]._SystemTime)
                    return;

                // Fixed-point scaling: for example, 1163975000 becomes 116.3975 and 52000 becomes
                // 52.
                lons.Add(lon / 10000000.0);
                lats.Add(lat / 10000000.0);
                heights.Add(height / 1000.0);

                time_ab.Add(systime);
                time.Add(DateTimeNano.SubTimeNano(starttime_dt, dtn));
                gpsTimeCount.Add(gpscount);
            }
        }
        /// <summary>
        /// Drops every stamp whose relative time is not strictly between its neighbours, so that
        /// the time list is strictly increasing. It removes the entry from time, time_ab and
        /// gpsTimeCount together, and from lons, lats and heights when the layout carried GPS
        /// positions, so the lists stay index-aligned. It then recurses until a full pass removes
        /// nothing.
        /// </summary>
        private void RemoveWildpoints()
        {
            int num = 0;
            // The loop stops when one element is left, since each comparison needs a neighbour.
            for (int i = 0; i <= time.Count - 1 && time.Count > 1; ++i)
            {
                if (i == 0)
                {
                    if (time[i] < time[i + 1])
                        continue;
                }
                else if (i == time.Count - 1)
                {
                    if (time[i] > time[i - 1])
                        continue;
                }
                else if (time[i] < time[i + 1] && time[i] > time[i - 1])
                    continue;
                time.RemoveAt(i);
                time_ab.RemoveAt(i);
                gpsTimeCount.RemoveAt(i);
                if (includeGPS)
                {
                    lons.RemoveAt(i);
                    lats.RemoveAt(i);
                    heights.RemoveAt(i);
                }
                // i-- makes the next pass of the loop examine the element that moved into slot i.
                // Example: times 0, 1, 0.5, 2 drop 1 because it is not below 0.5; then 0.5 is
                // checked against 0 and 2 and kept.
                i--;
                num++;
            }
            if (num != 0)
                RemoveWildpoints();
        }
        /// <summary>
        /// 利用时间戳获得时间帧
        /// </summary>
        public static double[][] GetFrameDataUseTimeStamp(ISignal sig, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            // Reads the frame and, when a timestamp recording can be bound, overwrites row 0 with
            // interpolated times since the signal start divided by the unit factor. Otherwise the
            // frame comes back unchanged.
            double[][] rv = sig.GetFrame<double>(frameIndex, sig.DisplayFormat, zQtt);
            if (PrePareTimeStampFie(sig))
            {
                IRecording ts_rec1;
                if (TimeStampDic.TryGetValue(sig, out ts_rec1))
                {
                    // Factor between seconds and the unit of the signal's first axis; every
                    // computed time is divided by it.
                    double unitFactor = SensitivityController.GetUnitFactor(CommonConstant.WellKnownTime, CommonSignal.GetValueUnitName(sig.GetUnit(0)));
                    TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;

                    int framesize = (int)sig.FrameSize;
                    ulong startpoint = (ulong)frameIndex * (ulong)framesize;
                    ulong endpoint = (ulong)(frameIndex + 1) * (ulong)framesize - 1;
                    ulong pointnumber = 0;
                    double gpssame = tr.GPSPerSignalPointSize;
                    decimal everyTime = 0;
                    decimal totalTime = 0;
                    decimal deltime = 0, time = 0;
                    DateTimeNano ttime1 = sig.Properties.GeneratedTime;
                    // The fixed-rate fallback below is allowed only when the reader found two
                    // valid nanosecond stamps.
                    bool bIsValidNano = tr.time1.IsNanoTime && tr.time0.IsNanoTime;

                    // No kept stamps: the frame's own x values stay when the recording is longer
                    // than 120 s or the first stamps lie too far from the start or from each
                    // other. Otherwise points are spaced 1 / Samplingpoints_Real apart.
                    if (tr.GPSCount.Count == 0)
                    {
                        int gpslosttime_dtor = 120;
                        if (sig.Properties.duration> gpslosttime_dtor||!bIsValidNano)
                            return rv;
                        else if (sig.Properties.duration <= gpslosttime_dtor)
                        {
                            double constant_time2 = DateTimeNano.SubTimeNano(tr.time1, ttime1);
                            double constant_time1 = DateTimeNano.SubTimeNano(tr.time0, tr.time1);
                            if (constant_time2 > 0 && constant_time2 + sig.Properties.duration <= gpslosttime_dtor && constant_time1 <= gpslosttime_dtor)
                            {
                                // Fixed-rate spacing: point startpoint lands at startpoint /
                                // Samplingpoints_Real seconds.
                                decimal sametime = (decimal)1.0 / (decimal)tr.Samplingpoints_Real;
                                time = (decimal)startpoint * sametime;
                                time -= sametime;
                                for (ulong i = startpoint; i <= endpoint; i++)
                                {
                                    time += sametime;
                                    rv[0][pointnumber++] = (double)(double)time / unitFactor;
                                }
                                return rv;
                            }
                            else return rv;

                        }
                        else return rv;

                    }
                    // Segment 0 runs from the signal start to the first stamp. everyTime is its
                    // length in points, deltime its length in seconds, and eachtimeinterval the
                    // seconds per point. Example: counters 100 to 110 at 16 points per step give
                    // 160 points, and 0.01 s over 160 points is 62.5 µs.
                    everyTime = (decimal)((tr.GPSCount[0] - tr.GPSTimeCountStart) * gpssame);
                    deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, tr.time_ab[0]._SystemTime.LocalTime());
                    totalTime += everyTime;
                    int gpsNumber = tr.GPSCount.Count;
                    decimal eachtimeinterval = deltime / everyTime;
                    // time starts one interval before startpoint so the first increment lands on
                    // it. Example: startpoint 100 gives 99 * 62.5 µs, so the first value is 6.25
                    // ms. Frames that start after segment 0 begin from its full duration.
                    if ((decimal)startpoint <= everyTime)
                    {
                        time += eachtimeinterval * startpoint;
                        time -= eachtimeinterval;
                    }
                    else time += deltime;
                    // Writes the points inside segment 0 until either the segment or the frame
                    // ends.
                    while (((decimal)(startpoint + pointnumber) <= everyTime) && (startpoint + pointnumber <= endpoint))
                    {
                        time += eachtimeinterval;
                        rv[0][pointnumber++] = (double)(double)time / unitFactor;
                    }
                    if (startpoint + pointnumber > endpoint)
                        return rv;

                    // Each later segment spans two consecutive stamps. The segment holding
                    // startpoint adds the partial offset and writes the first value, while
                    // segments wholly before startpoint add their full duration. The points inside
                    // the segment are then written one interval apart.
                    for (int i = 1; i < gpsNumber; ++i)
                    {
                        everyTime = (decimal)((tr.GPSCount[i] - tr.GPSCount[i - 1]) * gpssame);
                        deltime = (decimal)DateTimeNano.SubTimeNano(tr.time_ab[i - 1]._SystemTime.LocalTime(), tr.time_ab[i]._SystemTime.LocalTime());
                        eachtimeinterval = deltime / everyTime;
                        if ((decimal)startpoint <= totalTime + everyTime && (decimal)startpoint > totalTime)
                        {
                            time += eachtimeinterval * ((decimal)startpoint - totalTime);
                            rv[0][pointnumber++] = (double)(double)time / unitFactor;
                        }
                        else if ((decimal)startpoint >= everyTime + totalTime)
                            time += deltime;

                        while (((decimal)(startpoint + pointnumber) <= everyTime + totalTime) && (startpoint + pointnumber <= endpoint))
                        {
                            time += eachtimeinterval;
                            rv[0][pointnumber++] = (double)(double)time / unitFactor;
                        }
                        if (startpoint + pointnumber > endpoint)
                            return rv;
                        // totalTime is the point index at the end of the segments processed so
                        // far.
                        totalTime += everyTime;

                    }
                    // Points after the last stamp keep the seconds per point of the final segment.
                    // With a single stamp they keep the segment-0 interval.
                    if (gpsNumber >= 2)
                    {
                        deltime = (decimal)DateTimeNano.SubTimeNano(tr.time_ab[gpsNumber - 2]._SystemTime.LocalTime(), tr.time_ab[gpsNumber - 1]._SystemTime.LocalTime());
                        eachtimeinterval = deltime / everyTime;
                    }
                    if ((decimal)startpoint > totalTime)
                    {
                        time += eachtimeinterval * ((decimal)startpoint - totalTime);
                        rv[0][pointnumber++] = (double)(double)time / unitFactor;
                    }
                    for (ulong i = pointnumber; i < (ulong)framesize; ++i)
                    {
                        time += eachtimeinterval;
                        rv[0][i] = (double)(double)time / unitFactor;
                    }
                    return rv;
                }
            }
            return rv;
        }

        /// <summary>
        /// Converts an inclusive frame range to an inclusive point range. Example: frame size 1024
        /// and frames 2 to 3 give points 2048 to 4095.
        /// </summary>
        public static ulong[] GetNanoXDataUseTimeStamp(ISignal sig, int frameIndexStart, int frameIndexEnd)
        {
            int framesize = (int)sig.FrameSize;
            ulong startpoint = (ulong)frameIndexStart * (ulong)framesize;
            ulong endpoint = (ulong)(frameIndexEnd + 1) * (ulong)framesize - 1;
            return GetNanoXDataUseTimeStamp(sig, startpoint, endpoint);
        }
        /// <summary>
        /// Writes a tsdat header from the recording's first signal. The fields are a zero index,
        /// the file GUID, the master serial, the start time shifted to UTC and split into fields,
        /// the rate, frame size and frame count, followed by 182 zero bytes.
        /// </summary>
        public static bool WriteTsdatheader(IRecording rec, BinaryWriter bw)
        {
            ///作为TsDatReader头
            short index = 0;
            byte[] guid = (new Guid(rec.RecordingProperty.FileGUID)).ToByteArray();
            TimeSpan time = TimeZone.CurrentTimeZone.GetUtcOffset(rec.Signals[0].Properties.GeneratedTime._DateTime);
            // Ticks * 100 converts the UTC offset to nanoseconds.
            DateTimeNano systime = rec.Signals[0].Properties.GeneratedTime.AddNanoSeconds(-time.Ticks * 100);
            bw.Write(index);
            bw.Write(guid);
            bw.Write(rec.RecordingProperty.MasterSN);
            bw.Write(systime.Year);
            bw.Write(systime.Month);
            bw.Write(systime.Day);
            bw.Write(systime.Hour);
            bw.Write(systime.Minute);
            bw.Write(systime.Second);
            bw.Write(systime.ms_us_ns);
            bw.Write(rec.Signals[0].Properties.samplingRate);
            bw.Write(rec.Signals[0].FrameSize);
            bw.Write(rec.Signals[0].FrameCount);
            int res = 182; //total 256
            bw.Write(new byte[res]);

            return true;
        }
        /// <summary>
        /// Streams the same interpolated nanosecond times as the array overload of
        /// GetNanoXDataUseTimeStamp into bw, one ulong per point from pIndexStart to pIndexEnd. It
        /// returns false only when there are no stamps and the fixed-rate fallback is not allowed.
        /// When no timestamp recording can be bound, nothing is written and true is returned.
        /// </summary>
        public static bool GetFrameDataUseTimeStamp(ISignal sig, ulong pIndexStart, ulong pIndexEnd,
            BinaryWriter bw)
        {
            ///该方法可以单独使用时间戳数据显示//api
            ulong datalen = pIndexEnd - pIndexStart + 1;
            ulong[] result = new ulong[datalen];

            if (PrePareTimeStampFie(sig))
            {
                IRecording ts_rec1;
                if (TimeStampDic.TryGetValue(sig, out ts_rec1))
                {
                    TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;

                    ulong datanum = 0;
                    double gpssame = tr.GPSPerSignalPointSize;
                    decimal everyTime = 0;
                    decimal totalTime = 0;
                    decimal deltime = 0, time = 0;

                    result = new ulong[datalen];
                    DateTimeNano ttime1 = sig.Properties.GeneratedTime;
                    bool bIsValidNano = tr.time1.IsNanoTime && tr.time0.IsNanoTime;
                    if (tr.GPSCount.Count == 0)
                    {
                        int gpslosttime_dtor = 120;
                        if (sig.Properties.duration> gpslosttime_dtor||!bIsValidNano)
                            return false;
                        else if (sig.Properties.duration <= gpslosttime_dtor)
                        {
                            double constant_time2 = DateTimeNano.SubTimeNano(tr.time1, ttime1);
                            double constant_time1 = DateTimeNano.SubTimeNano(tr.time0, tr.time1);
                            if (constant_time2 > 0 && constant_time2 + sig.Properties.duration <= gpslosttime_dtor && constant_time1 <= gpslosttime_dtor)
                            {
                                decimal sametime = (decimal)1.0 / (decimal)tr.Samplingpoints_Real;
                                time = (decimal)pIndexStart * sametime;
                                time -= sametime;
                                for (ulong i = pIndexStart; i <= pIndexEnd; i++)
                                {
                                    time += sametime;
                                    // Each value is written as a ulong of nanoseconds, truncated
                                    // toward zero.
                                    bw.Write((ulong)(time * 1000000000));
                                    datanum++;
                                }
                                return true;
                            }
                            else return false;
                        }
                        else return false;

                    }
                    everyTime = (decimal)((tr.GPSCount[0] - tr.GPSTimeCountStart) * gpssame);
                    deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, tr.time_ab[0]._SystemTime.LocalTime());
                    totalTime += everyTime;
                    int gpsNumber = tr.GPSCount.Count;
                    decimal eachtimeinterval = deltime / everyTime;
                    // Same start placement as the array overload: one interval before pIndexStart
                    // when inside segment 0, otherwise the end of segment 0.
                    if (pIndexStart <= totalTime)
                    {
                        time += eachtimeinterval * pIndexStart;
                        time -= eachtimeinterval;
                    }
                    else time += deltime;
                    while ((pIndexStart + datanum) <= (totalTime) && (pIndexStart + datanum <= pIndexEnd))
                    {
                        time += eachtimeinterval;
                        bw.Write((ulong)(time * 1000000000));
                        datanum++;
                    }
                    if (pIndexStart + datanum > pIndexEnd)
                        return true;

                    for (int i = 1; i < gpsNumber; ++i)
                    {
                        everyTime = (decimal)((tr.GPSCount[i] - tr.GPSCount[i - 1]) * gpssame);
                        deltime = (decimal)DateTimeNano.SubTimeNano(tr.time_ab[i - 1]._SystemTime.LocalTime(), tr.time_ab[i]._SystemTime.LocalTime());
                        eachtimeinterval = deltime / everyTime;
                        if ((decimal)pIndexStart <= totalTime + everyTime && pIndexStart > totalTime)
                        {
                            time += eachtimeinterval * ((decimal)pIndexStart - totalTime);
                            bw.Write((ulong)(time * 1000000000));
                            datanum++;
                        }
                        else if ((decimal)pIndexStart >= everyTime + totalTime)
                            time += deltime;

                        while (((decimal)(pIndexStart + datanum) <= everyTime + totalTime) && (pIndexStart + datanum <= pIndexEnd))
                        {
                            time += eachtimeinterval;
                            bw.Write((ulong)(time * 1000000000));
                            datanum++;
                        }
                        if (pIndexStart + datanum > pIndexEnd)
                            return true;
                        totalTime += everyTime;
                    }
                    if (gpsNumber >= 2)
                    {
                        deltime = (decimal)DateTimeNano.SubTimeNano(tr.time_ab[gpsNumber - 2]._SystemTime.LocalTime(), tr.time_ab[gpsNumber - 1]._SystemTime.LocalTime());
                        eachtimeinterval = deltime / everyTime;
                    }
                    if (pIndexStart > totalTime)
                    {
                        time += eachtimeinterval * ((decimal)pIndexStart - totalTime);
                        bw.Write((ulong)(time * 1000000000));
                        datanum++;
                    }
                    for (ulong i = datanum; i < datalen; ++i)
                    {
                        time += eachtimeinterval;
                        bw.Write((ulong)(time * 1000000000));
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Signals that already carry timestamp data return row 1 of their frame directly; others
        /// are computed over the frame's point range.
        /// </summary>
        public static ulong[] GetNanoXDataUseTimeStamp(ISignal sig, int frameIndex)
        {
            ulong[] rv = null;
            if (sig is TimeStampDataSignal)
            {
                rv = sig.GetFrame<ulong>(frameIndex, DisplayFormat.Orignal, ZAxisQuantity.NotUsed)[1];
                return rv;
            }
            else
            {
                int framesize = (int)sig.FrameSize;
                ulong startpoint = (ulong)frameIndex * (ulong)framesize;
                ulong endpoint = (ulong)(frameIndex + 1) * (ulong)framesize - 1;
                rv = GetNanoXDataUseTimeStamp(sig, startpoint, endpoint);
            }
            return rv;
        }

        /// <summary>
        /// Covers the whole signal, points 0 to BlockSize - 1.
        /// </summary>
        public static ulong[] GetNanoXDataUseTimeStamp(ISignal sig)
        {
            ulong signalsize = sig.Properties.BlockSize;
            return GetNanoXDataUseTimeStamp(sig, 0, signalsize - 1);
        }
        /// <summary>
        /// Core index-to-time routine. For each point it returns nanoseconds since the signal's
        /// GeneratedTime, interpolated linearly inside each segment between stamps and extrapolated
        /// after the last one. It returns null when no timestamp recording is bound, or when there
        /// are no stamps and the 120 s fixed-rate fallback does not apply. Values are truncated
        /// toward zero by the ulong cast.
        /// </summary>
        public static ulong[] GetNanoXDataUseTimeStamp(ISignal sig, ulong pIndexStart, ulong pIndexEnd)
        {
            ulong datalen = pIndexEnd - pIndexStart + 1;
            ulong[] result = null;

            if (PrePareTimeStampFie(sig))
            {
                IRecording ts_rec1;
                if (TimeStampDic.TryGetValue(sig, out ts_rec1))
                {
                    TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;

                    ulong datanum = 0;
                    double gpssame = tr.GPSPerSignalPointSize;
                    decimal everyTime = 0;
                    decimal totalTime = 0;
                    decimal deltime = 0, time = 0;

                    result = new ulong[datalen];
                    DateTimeNano ttime1 = sig.Properties.GeneratedTime;
                    bool bIsValidNano = tr.time1.IsNanoTime && tr.time0.IsNanoTime;
                    if (tr.GPSCount.Count == 0)
                    {
                        int gpslosttime_dtor = 120;
                        if (sig.Properties.duration > gpslosttime_dtor || !bIsValidNano)
                            return null;
                        else if (sig.Properties.duration <= gpslosttime_dtor)
                        {
                            double constant_time2 = DateTimeNano.SubTimeNano(tr.time1, ttime1);
                            double constant_time1 = DateTimeNano.SubTimeNano(tr.time0, tr.time1);
                            if (constant_time2 > 0 && constant_time2 + sig.Properties.duration <= gpslosttime_dtor && constant_time1 <= gpslosttime_dtor)
                            {
                                // Fallback example: a real rate of 25600 and pIndexStart 25600
                                // give a first value of 1 s, that is 1000000000 ns.
                                decimal sametime = (decimal)1.0 / (decimal)tr.Samplingpoints_Real;
                                time = (decimal)pIndexStart * sametime ;
                                time -= sametime;
                                for (ulong i = pIndexStart; i <= pIndexEnd; i++)
                                {
                                    time += sametime;
                                    result[datanum++] = (ulong)(time * 1000000000);
                                }
                                return result;
                            }
                            else return null;
                        }
                        else return null;

                    }
                    everyTime = (decimal)((tr.GPSCount[0] - tr.GPSTimeCountStart) * gpssame);
                    deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, tr.time_ab[0]._SystemTime.LocalTime());
                    totalTime += everyTime;
                    int gpsNumber = tr.GPSCount.Count;
                    decimal eachtimeinterval = deltime / everyTime;
                    if (pIndexStart <= totalTime)
                    {
                        time += eachtimeinterval * pIndexStart;
                        time -= eachtimeinterval;
                    }
                    else time += deltime;
                    // Writes the points of segment 0.
                    while ((pIndexStart + datanum) <= (totalTime) && (pIndexStart + datanum <= pIndexEnd))
                    {
                        time += eachtimeinterval;
                        result[datanum++] = (ulong)(time * 1000000000);
                    }
                    if (pIndexStart + datanum > pIndexEnd)
                        return result;

                    for (int i = 1; i < gpsNumber; ++i)
                    {
                        everyTime = (decimal)((tr.GPSCount[i] - tr.GPSCount[i - 1]) * gpssame );
                        deltime = (decimal)DateTimeNano.SubTimeNano(tr.time_ab[i - 1]._SystemTime.LocalTime(), tr.time_ab[i]._SystemTime.LocalTime());
                        eachtimeinterval = deltime / everyTime;
                        // A segment containing pIndexStart adds the partial offset of (pIndexStart
                        // - totalTime) intervals before writing; a segment wholly before it adds
                        // its full seconds. Example: totalTime 160, pIndexStart 200 and 20 µs per
                        // point add 40 * 20 µs = 0.8 ms.
                        if ((decimal)pIndexStart <= totalTime + everyTime  && pIndexStart > totalTime )
                        {
                            time += eachtimeinterval * ((decimal)pIndexStart - totalTime );
                            result[datanum++] = (ulong)(time * 1000000000);
                        }
                        else if ((decimal)pIndexStart >= everyTime + totalTime)
                            time += deltime;

                        while (((decimal)(pIndexStart + datanum) <= everyTime + totalTime) && (pIndexStart + datanum <= pIndexEnd))
                        {
                            time += eachtimeinterval;
                            result[datanum++] = (ulong)(time * 1000000000);
                        }
                        if (pIndexStart + datanum > pIndexEnd)
                            return result;
                        totalTime += everyTime;
                    }
                    if (gpsNumber >= 2)
                    {
                        deltime = (decimal)DateTimeNano.SubTimeNano(tr.time_ab[gpsNumber - 2]._SystemTime.LocalTime(), tr.time_ab[gpsNumber - 1]._SystemTime.LocalTime());
                        eachtimeinterval = deltime / everyTime;
                    }
                    if (pIndexStart > totalTime)
                    {
                        time += eachtimeinterval * ((decimal)pIndexStart - totalTime);
                        result[datanum++] = (ulong)(time * 1000000000);
                    }
                    // The remaining points continue at the last segment's seconds per point until
                    // datalen values are filled.
                    for (ulong i = datanum; i < datalen; ++i)
                    {
                        time += eachtimeinterval;
                        result[i] = (ulong)(time * 1000000000);
                    }
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the bound source signal whose GetSourceName equals the given string and returns
        /// the real time of the point. Only signals already in TimeStampDic are searched; when none
        /// matches, DateTimeNano.MinValue is returned.
        /// </summary>
        public static DateTimeNano RealTime(string origSig, ulong refpointIndex)
        {
            foreach (var signaltts in TimeStampDic)
            {
                if (GetSourceName(signaltts.Key).Equals(origSig))
                {
                    ISignal currentsig = signaltts.Key;
                    TimeStampReader tr = ((signaltts.Value.Signals[0]) as TimeStampSignal).Header;
                    return RealTime(currentsig, tr, refpointIndex);
                }
            }
            return DateTimeNano.MinValue;

        }

        /// <summary>
        /// Binds the timestamp file if needed; returns DateTimeNano.MinValue when none is
        /// available.
        /// </summary>
        public static DateTimeNano RealTime(ISignal sig, ulong refpointIndex)
        {
            if (PrePareTimeStampFie(sig))
            {
                IRecording ts_rec1;
                if (TimeStampDic.TryGetValue(sig, out ts_rec1))
                {
                    TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                    return RealTime(sig, tr, refpointIndex);
                }
            }
            return DateTimeNano.MinValue;
        }

        /// <summary>
        /// Returns the absolute time of one point. Without stamps it is the start plus index /
        /// Samplingpoints_Real seconds. Inside segment 0 it scales the start-to-first-stamp
        /// duration, and inside a later segment it counts from that segment's first stamp. After
        /// the last stamp it extrapolates from the last stamp.
        /// </summary>
        public static DateTimeNano RealTime(ISignal sig, TimeStampReader header, ulong refpointIndex)
        {
            double gpssame = header.GPSPerSignalPointSize;
            decimal everyTime = 0;
            decimal totalTime = 0;
            decimal deltime = 0;
            long nano = 0;
            if (header.GPSCount.Count == 0)
            {
                // Example: index 25600 at a real rate of 25600 adds 1 s.
                nano = (long)(refpointIndex / header.Samplingpoints_Real * 1000000000);
                return sig.Properties.GeneratedTime.AddNanoSeconds(nano);
            }
            // Points in segment 0, which runs from the signal start to the first stamp.
            everyTime = (decimal)((header.GPSCount[0] - header.GPSTimeCountStart) * gpssame);
            deltime = (decimal)DateTimeNano.SubTimeNano(sig.Properties.GeneratedTime,header.time_ab[0]._SystemTime.LocalTime());
            totalTime += everyTime;
            int gpsNumber = header.GPSCount.Count;
            if ((decimal)refpointIndex <= totalTime)
            {
                nano = (long)((deltime / everyTime * (decimal)refpointIndex) * 1000000000);
                return sig.Properties.GeneratedTime.AddNanoSeconds(nano);
            }
            // This real-rate interval is used only when there is a single stamp, since the block
            // after the loop replaces it otherwise.
            decimal eachtimeinterval = (decimal)1.0 / (decimal)header.Samplingpoints_Real;

            for (int i = 1; i < gpsNumber; ++i)
            {
                everyTime = (decimal)((header.GPSCount[i] - header.GPSCount[i - 1]) * gpssame);
                if ((decimal)refpointIndex <= totalTime + everyTime)
                {
                    var stime = header.time_ab[i - 1]._SystemTime.LocalTime();
                    deltime = (decimal)DateTimeNano.SubTimeNano(stime, header.time_ab[i]._SystemTime.LocalTime());
                    eachtimeinterval = deltime / everyTime;
                    // Example: for a 160-point segment spanning 0.01 s, a point 40 past its start
                    // adds 40 * 62.5 µs = 2.5 ms to the earlier stamp.
                    nano = (long)(eachtimeinterval * ((decimal)refpointIndex - totalTime) * 1000000000);
                    return header.time_ab[i - 1]._SystemTime.LocalTime().AddNanoSeconds(nano);
                }
                totalTime += everyTime;
            }
            // After the last stamp, the interval comes from the last two stamps.
            if (gpsNumber >= 2)
            {
                var stime = header.time_ab[gpsNumber - 2]._SystemTime.LocalTime();
                deltime = (decimal)DateTimeNano.SubTimeNano(stime, header.time_ab[gpsNumber - 1]._SystemTime.LocalTime());
                eachtimeinterval = deltime / everyTime;
            }

            // Points past the stamped part, counted from the last stamp.
            everyTime = (decimal)refpointIndex - totalTime;
            nano = (long)(eachtimeinterval * everyTime * 1000000000);
            return header.time_ab.Last()._SystemTime.LocalTime().AddNanoSeconds(nano);
        }



        /// <summary>
        /// Maps a point of a named reference signal to its real time, then to the nearest point of
        /// origSig.
        /// </summary>
        public static ulong FindPointIndex(ISignal origSig, string refSig, ulong refpointIndex, ref double timeDiff)
        {

            DateTimeNano time = RealTime(refSig, refpointIndex);
            return FindPointIndex(origSig, time, ref timeDiff);
        }

        /// <summary>
        /// Inverse of RealTime: returns the point of origSig nearest to time, and sets timeDiff to
        /// time minus that point's time in seconds. Times at or before the start give 0, and times
        /// past the last point give the last index. If origSig has no cached timestamp recording,
        /// the result is 0 and timeDiff is untouched.
        /// </summary>
        public static ulong FindPointIndex(ISignal origSig, DateTimeNano time, ref double timeDiff)
        {
            IRecording ts_rec1;
            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;

                decimal gpssame = (decimal)tr.GPSPerSignalPointSize;
                decimal everyTime = 0;
                decimal deltime = 0;
                decimal interval = 0;
                DateTimeNano ttime1 = origSig.Properties.GeneratedTime;
                DateTimeNano ttime2;
                decimal result = 0;
                timeDiff = 0;
                // samplate here holds seconds per point, not points per second.
                decimal samplate = (decimal)1 / (decimal)origSig.Properties.samplingRate;
                if (tr.GPSCount.Count <= 1)
                {
                    samplate = (decimal)1.0 / (decimal)tr.Samplingpoints_Real;
                }

                if (time <= ttime1)
                {
                    // As used throughout, SubTimeNano(a, b) gives the seconds from a to b, so
                    // timeDiff here is zero or negative.
                    timeDiff =  - DateTimeNano.SubTimeNano(time, ttime1);
                    return 0;
                }

                if (tr.GPSCount.Count == 0)
                {
                    // Without stamps, the end is (BlockSize - 1) periods after the start, using
                    // the real-rate period set above.
                    ttime2 = ttime1.AddNanoSeconds((long)(((decimal)origSig.Properties.BlockSize - 1) * samplate * (decimal)1000000000));
                    if (time >= ttime2)
                    {
                        timeDiff = DateTimeNano.SubTimeNano(ttime2, time);
                        return origSig.Properties.BlockSize - 1;
                    }

                    deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, time);

                    decimal reference = deltime / samplate ;
                    result += reference;
                    // Math.Round on decimal rounds halves to even, so 12.5 points gives 12.
                    // Example: 0.0123456 s at 1 ms per point gives 12.3456, so the index is 12 and
                    // timeDiff is 0.0003456 s.
                    ulong returndex = (ulong)Math.Round(result);
                    timeDiff = (double)((result - returndex) * samplate);
                    return returndex;
                }
                // Segment 0 runs from the signal start (ttime1) to the first stamp (ttime2).
                everyTime = (decimal)(((decimal)tr.GPSCount[0] - (decimal)tr.GPSTimeCountStart) * gpssame);
                ttime2 = tr.time_ab[0]._SystemTime.LocalTime();
                // Walks the segments, with result counting the points up to the current segment's
                // start; it stops early once result reaches BlockSize.
                for (int i = 0; i < tr.GPSCount.Count; ++i)
                {
                    if (i != 0)
                    {
                        ttime1 = ttime2;
                        ttime2 = tr.time_ab[i]._SystemTime.LocalTime();
                        everyTime = (decimal)(((decimal)tr.GPSCount[i] - (decimal)tr.GPSCount[i - 1]) * gpssame);
                    }


                    if ((time >= ttime1 && time <= ttime2))
                    {

                        interval = (decimal)DateTimeNano.SubTimeNano(ttime1, ttime2);
                        deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, time);
                        // Seconds per point inside this segment.
                        samplate = interval / everyTime;
                        decimal reference = deltime / samplate ;
                        result += reference;
                        ulong returndex = (ulong)Math.Round(result);
                        timeDiff = (double)((result - returndex) * samplate);
                        return returndex;
                    }
                    result += everyTime;
                    if (result >= (decimal)origSig.Properties.BlockSize)
                    {
                        break;
                    }

                }

                // Past the last processed stamp, extrapolation uses the last segment's seconds per
                // point, up to FrameCount * FrameSize - 1.
                interval = (decimal)DateTimeNano.SubTimeNano(ttime1, ttime2);
                deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, time);
                samplate = interval / everyTime;

                // Points left between the end of the walked segments and the last data point.
                decimal time1 = (decimal)origSig.FrameCount * (decimal)origSig.FrameSize - (decimal)1.0 - result;
                deltime = time1 * samplate;
                decimal nano = deltime * (decimal)1000000000;
                ttime1 = ttime2;
                ttime2 = ttime1.AddNanoSeconds((long)nano);
                if (time <= ttime2)
                {

                    deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, time);
                    decimal reference = deltime / samplate;
                    result += reference;
                    ulong returndex = (ulong)Math.Round(result);
                    timeDiff = (double)((result - returndex) * samplate);
                    return returndex;
                }
                // time lies beyond the extrapolated last point, so the last index is returned with
                // the seconds past it.
                result = origSig.FrameCount * origSig.FrameSize - 1;
                timeDiff = DateTimeNano.SubTimeNano(ttime2, time);
                return (ulong)result;
            }
            return 0;
        }

        /// <summary>
        /// Same mapping as the overload above, with extra outputs. indexoffset is the fractional
        /// part (exact minus rounded), or -10000 / 10000 when time lies before the start or after
        /// the last point. samplate comes back as points per second and timeDiff is decimal. Inside
        /// stamp segments, the incoming indexoffset is added to the elapsed seconds.
        /// </summary>
        public static ulong FindPointIndex(ISignal origSig, DateTimeNano time, ref decimal indexoffset, ref decimal samplate, ref decimal timeDiff)
        {
            timeDiff = 0;
            IRecording ts_rec1;
            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;

                decimal gpssame = (decimal)tr.GPSPerSignalPointSize;
                decimal everyTime = 0;
                decimal deltime = 0;
                decimal interval = 0;
                DateTimeNano ttime1 = origSig.Properties.GeneratedTime;
                DateTimeNano ttime2;
                decimal result = 0;
                timeDiff = 0;
                decimal samplate_2 = (decimal)1 / (decimal)origSig.Properties.samplingRate;
                if (tr.GPSCount.Count <= 1)
                {
                    samplate_2 = (decimal)1.0 / (decimal)tr.Samplingpoints_Real;
                }

                if (time <= ttime1)
                {
                    timeDiff = (decimal)( - DateTimeNano.SubTimeNano(time, ttime1));
                    // Sentinel offsets mark a time before the start (-10000) or after the end
                    // (10000).
                    indexoffset = -10000;
                    samplate = 1 / samplate_2;
                    return 0;
                }

                if (tr.GPSCount.Count == 0)
                {
                    ttime2 = ttime1.AddNanoSeconds((long)(((decimal)origSig.Properties.BlockSize - 1) * samplate_2 * (decimal)1000000000));
                    if (time >= ttime2)
                    {
                        timeDiff = (decimal)DateTimeNano.SubTimeNano(ttime2, time);
                        indexoffset =10000;
                        samplate = 1 / samplate_2;
                        return origSig.Properties.BlockSize - 1;
                    }

                    deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, time);

                    decimal reference = deltime / samplate_2;
                    result += reference;
                    ulong returndex = (ulong)Math.Round(result);
                    indexoffset = result - returndex;
                    timeDiff = (result - returndex) * samplate_2;
                    samplate = 1 / samplate_2;
                    return returndex;
                }
                everyTime = (decimal)(((decimal)tr.GPSCount[0] - (decimal)tr.GPSTimeCountStart) * gpssame);
                ttime2 = tr.time_ab[0]._SystemTime.LocalTime();
                for (int i = 0; i < tr.GPSCount.Count; ++i)
                {
                    if (i != 0)
                    {
                        ttime1 = ttime2;
                        ttime2 = tr.time_ab[i]._SystemTime.LocalTime();
                        everyTime = (decimal)(((decimal)tr.GPSCount[i] - (decimal)tr.GPSCount[i - 1]) * gpssame);
                    }


                    if ((time >= ttime1 && time <= ttime2))
                    {

                        interval = (decimal)DateTimeNano.SubTimeNano(ttime1, ttime2);
                        deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, time);
                        deltime += indexoffset;
                        samplate_2 = interval / everyTime;
                        decimal reference = deltime / samplate_2;
                        result += reference;
                        ulong returndex = (ulong)Math.Round(result);
                        indexoffset = result - returndex;
                        samplate = 1 / samplate_2;
                        timeDiff = (result - returndex) * samplate_2;
                        return returndex;
                    }
                    result += everyTime;
                    if (result >= origSig.Properties.BlockSize)
                    {
                        break;
                    }

                }

                interval = (decimal)DateTimeNano.SubTimeNano(ttime1, ttime2);
                deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, time);
                samplate_2 = interval / everyTime;

                decimal time1 = (decimal)origSig.FrameCount * (decimal)origSig.FrameSize - (decimal)1.0 - result;
                deltime = time1 * samplate_2;
                decimal nano = deltime * 1000000000;
                ttime1 = ttime2;
                ttime2 = ttime1.AddNanoSeconds((long)nano);
                if (time <= ttime2)
                {

                    deltime = (decimal)DateTimeNano.SubTimeNano(ttime1, time);
                    deltime += indexoffset;
                    decimal reference = deltime / samplate_2;
                    result += reference;
                    ulong returndex = (ulong)Math.Round(result);
                    indexoffset = result -  returndex;
                    samplate = 1 / samplate_2;
                    timeDiff = (result - returndex) * samplate_2;
                    return returndex;
                }
                result = origSig.FrameCount * origSig.FrameSize - 1;
                indexoffset = 10000;
                samplate = 1 / samplate_2;
                timeDiff = (decimal)DateTimeNano.SubTimeNano(ttime2, time);
                return (ulong)result;
            }
            else return 0;

        }



        /// <summary>
        /// Estimates the time of the signal's last sample. With at most two stamps it uses the
        /// start plus (BlockSize - 1) periods of the signal's own rate. Otherwise it extrapolates
        /// from the last stamp lying within the data, using the adjacent segment's seconds per
        /// point. Without a cached timestamp recording it returns a default DateTimeNano.
        /// </summary>
        public static DateTimeNano FindEndTime(ISignal origSig)
        {
            DateTimeNano time = new DateTimeNano();
            IRecording ts_rec1;
            DateTimeNano ttime1 = origSig.Properties.GeneratedTime;

            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;

                decimal gpssame = (decimal)tr.GPSPerSignalPointSize;
                decimal timediff = 0;
                decimal samplate = (decimal)1 / (decimal)origSig.Properties.samplingRate;
                int count = tr.GPSCount.Count;
                if (count > 2)
                {
                    samplate = (decimal)1.0 / (decimal)tr.Samplingpoints_Real;
                }

                // Example: BlockSize 25601 at 25600 per s ends 1 s after the start.
                if (count <= 2)
                {
                    time = ttime1.AddNanoSeconds((long)(((decimal)origSig.Properties.BlockSize - 1) * samplate * (decimal)1000000000));
                    return time;
                }
                // Points after the last stamp; this is negative when the last stamp's counter lies
                // beyond the data.
                decimal result = (decimal)origSig.Properties.BlockSize - ((decimal)tr.GPSCount.Last() - (decimal)tr.GPSTimeCountStart) * gpssame;
                ttime1 = tr.time_ab.Last()._SystemTime.LocalTime();
                if (result < 0)
                {
                    // Walks back to the latest stamp inside the data, with offset ending one below
                    // it. Example: counts 110, 120, 130, start 100, 16 points per step and
                    // BlockSize 400 give -80 for the last stamp and 80 for the middle one. The end
                    // is then stamp 1 plus 80 points at the rate of the segment from stamp 1 to
                    // stamp 2.
                    int offset = tr.GPSCount.Count - 2;
                    while (result < 0 && offset >= 0)
                    {
                        result = (decimal)origSig.Properties.BlockSize - ((decimal)tr.GPSCount[offset] - (decimal)tr.GPSTimeCountStart) * gpssame;
                        offset--;
                    }
                    if (result < 0)
                    {
                        // No stamp lies inside the data, so the whole block is extrapolated from
                        // the start using segment 0's rate.
                        ttime1 = origSig.Properties.GeneratedTime;
                        decimal everyTime = ((decimal)tr.GPSCount[0] - (decimal)tr.GPSTimeCountStart) * gpssame;
                        timediff = (decimal)DateTimeNano.SubTimeNano(ttime1, tr.time_ab[0]._SystemTime.LocalTime());
                        samplate = timediff / everyTime;
                        result = origSig.Properties.BlockSize;
                    }
                    else
                    {
                        // offset + 1 is the latest stamp inside the data, and the segment to
                        // offset + 2 supplies the rate.
                        ttime1 = tr.time_ab[offset + 1]._SystemTime.LocalTime();
                        decimal everyTime = ((decimal)tr.GPSCount[offset + 2] - (decimal)tr.GPSCount[offset + 1]) * gpssame;
                        timediff = (decimal)DateTimeNano.SubTimeNano(tr.time_ab[offset + 1]._SystemTime.LocalTime(), tr.time_ab[offset + 2]._SystemTime.LocalTime());
                        samplate = timediff / everyTime;
                    }
                    timediff = result * samplate;
                    decimal nano = timediff * 1000000000;
                    time = ttime1.AddNanoSeconds((long)nano);
                }
                else
                {
                    if (count == 1)
                    {
                        time = ttime1.AddNanoSeconds((long)(result * samplate * (decimal)1000000000));
                        return time;
                    }
                    // Rate of the last segment, applied to the points remaining after the last
                    // stamp.
                    decimal everyTime = ((decimal)tr.GPSCount[count - 1] - (decimal)tr.GPSCount[count - 2]) * gpssame;
                    timediff = (decimal)DateTimeNano.SubTimeNano(tr.time_ab[count - 2]._SystemTime.LocalTime(), tr.time_ab[count - 1]._SystemTime.LocalTime());
                    samplate = timediff / everyTime;
                    timediff = result * samplate;
                    decimal nano = timediff * 1000000000;
                    time = ttime1.AddNanoSeconds((long)nano);
                }


            }
            return time;
        }
        /// <summary>
        /// Builds the key that RealTime(string, ...) searches for: the recording file name without
        /// extension, '_', and the signal name. Without a recording it is just the name.
        /// </summary>
        static public string GetSourceName(ISignal sig)
        {
            if (sig.Recording == null)
                return sig.Name;
            else
                return string.Format("{0}_{1}", Path.GetFileNameWithoutExtension(sig.Recording.RecordingProperty.RecordingPath), sig.Name);
        }
        /// <summary>
        /// Fills time_theo with the first measured time followed by (count[i] - count[0]) * 32 /
        /// samplingPoints. With no time or fewer than two counts, it returns false and adds
        /// nothing. Example: counts 1000 and 9000 with 25600 header points give 8000 * 32 / 25600 =
        /// 10 s.
        /// </summary>
        bool CalculateTheoreticalTimestamp(List<double> time, List<double> count)
        {
            if (time == null || count == null || time.Count == 0 || count.Count <= 1)
            {
                return false;
            }
            double timediff = time[0];
            time_theo.Add(timediff);
            for (int i = 1; i < count.Count; ++i)
            {
                timediff = ((count[i] - count[0]) * 32 / samplingPoints);
                time_theo.Add(timediff);
            }
            return true;
        }
        /// <summary>
        /// Population variance of the per-step difference between y increments and counter
        /// increments scaled by 3 / 1920, rounded to 11 decimals. The first counter is subtracted
        /// in place up to the first differing element, so the caller's array changes. Steps start
        /// after that element. With no steps left, Average on the empty array throws
        /// InvalidOperationException.
        /// </summary>
        static public double CalcVariance(double[] gpsCount, double[] y)
        {
            int offset = 0;
            double GPSTimeCountStart = gpsCount[0];
            for (int i = 0; i < gpsCount.Length; ++i)
            {
                gpsCount[i] -= GPSTimeCountStart;
                if (gpsCount[i] != 0)
                {
                    offset = i + 1;
                    break;
                }

            }
            int len = gpsCount.Length - offset - 1;
            double[] x = new double[len];
            for (int j = 0; j < len; ++j)
            {
                double distance = y[j + offset + 1] - y[j + offset];
                double time = (gpsCount[j + offset + 1] - gpsCount[j + offset]) / 1920 * 3;
                x[j] = (distance - time);
            }
            double Avgtime = x.Average();
            double Var = 0;
            for (int i = 0; i < len; ++i)
            {
                Var += ((x[i] - Avgtime) * (x[i] - Avgtime));
            }
            Var /= len;
            return Math.Round(Var, 11);
        }
        /// <summary>
        /// Derives deltaFrameData (measured minus theoretical), countFrameData (counters from the
        /// first) and correctionFrameData. The last subtracts from the deviation the straight line
        /// through its first and last points. It needs framedata filled with at least two points,
        /// as Read ensures before calling.
        /// </summary>
        public void CalcCorrectionFrameData()
        {
            int offset = 0;
            // offset is always 0, so the whole series is used.
            int count = framedata[0].Length;
            double[][] temp = new double[2][];
            temp[0] = new double[count];
            temp[1] = new double[count];
            Array.Copy(framedata[0], temp[0], count);
            Array.Copy(framedata[1], temp[1], count);
            for (int i = 0; i < count; ++i)
            {
                // Row 1 becomes measured minus theoretical time.
                temp[1][i] = temp[1][i] - temp[0][i];
            }
            deltaFrameData = new double[count];
            Array.Copy(temp[1], deltaFrameData, count);

            countFrameData = new double[count];
            for (int i = 0; i < count; ++i)
            {
                // GPSCount has the same length as framedata, because both come from the kept
                // stamps.
                countFrameData[i] = ((GPSCount[i] - GPSCount[0]));
            }

            count -= offset;
            double[][] n = new double[2][];
            n[0] = new double[count];
            n[1] = new double[count];
            // Example: deviations of 0 at 0 s and 0.002 at 10 s give K0 = 0.0002, so a deviation
            // of 0.0013 at 5 s becomes 0.0013 - 0.001 = 0.0003.
            double K0 = (temp[1][count + offset - 1] - temp[1][offset]) / (temp[0][count + offset - 1] - temp[0][offset]);
            for (int i = 0; i < count; ++i)
            {
                n[0][i] = temp[0][i + offset];
                double y = (n[0][i] - temp[0][offset]) * K0 + temp[1][offset];
                n[1][i] = temp[1][i + offset] - y;
            }
            double[][] m = new double[2][];
            m[0] = new double[count];
            m[1] = new double[count];
            Array.Copy(n[0], m[0], count);
            Array.Copy(n[1], m[1], count);
            correctionFrameData = m;
        }

        /// <summary>
        /// Number of kept stamps, binding on first use; 0 when no timestamp file opens.
        /// </summary>
        static public int FindGRSCount(ISignal origSig)
        {
            IRecording ts_rec1;
            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                return tr.GPSCount.Count;
            }
            else
            {

                string ts;
                if (FindTimeStampFile(origSig, out ts))
                {
                    IRecording recTss;
                    if (RecordingManager.Manager.OpenRecording(ts, out recTss) == true)
                    {
                        BindSignalTimestampRecording(origSig, recTss);
                        TimeStampReader tr = ((recTss.Signals[0]) as TimeStampSignal).Header;
                        return tr.GPSCount.Count;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Caches the pairing, then sets the reader's nominal rate to the source signal's rate and
        /// adds SamplingStartCorrection to GPSTimeCountStart. It marks the signal as a timestamp
        /// source when a second usable stamp was seen. The correction is added to the current
        /// value, not to a stored original.
        /// </summary>
        static public void BindSignalTimestampRecording(ISignal origSig, IRecording ts_rec1)
        {
            TimeStampDic[origSig] = ts_rec1;
            var tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
            // From here on, Samplingpoints_Real and GPSPerSignalPointSize work with this nominal
            // rate.
            tr.samplingPoints_norminal = origSig.Properties.samplingRate;
            tr.GPSTimeCountStart += SamplingStartCorrection(tr.samplingPoints_norminal, tr.SamplingPoints);
            // time1 is set only after a second usable stamp was read, so a reader with fewer
            // stamps leaves the flag false.
            origSig.Properties.isTimeStampSourceSignal = tr.time1._DateTime != DateTime.MinValue;
        }

        static public int FindStartOffset(ISignal origSig, ISignal refsig)
        {
            DateTimeNano time = origSig.Properties.GeneratedTime;
            DateTimeNano refTime = refsig.Properties.GeneratedTime;
            double timeDiff = 0;
            if (time > refTime)
            {
                ulong pindex = FindPointIndex(refsig, time, ref timeDiff);
                return -(int)pindex;
            }
            else
            {
                ulong pindex = FindPointIndex(origSig, refTime, ref timeDiff);
                return (int)pindex;
            }
        }

        public static bool HaveValidNanoSeconds(ISignal origSig)
        {
            return PrePareTimeStampFie(origSig) && origSig.Properties.isTimeStampSourceSignal;
        }
        /// <summary>
        /// Returns true when origSig has, or now gets, a cached timestamp recording. Null, live and
        /// non-time signals, signals without a recording, and timestamp or GPS signals themselves
        /// are refused.
        /// </summary>
        static public bool PrePareTimeStampFie(ISignal origSig)
        {
            if (origSig == null ||
                origSig is ILiveSignal ||
                origSig is ISpiderLiveSignal ||
                origSig.Recording == null ||
                origSig.Properties.signalType != SignalType.Time ||
                origSig is TimeStampSignal || origSig is GPSSignal)
                return false;

            IRecording ts_rec1;
            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                return true;
            }
            else
            {
                string ts;
                if (FindTimeStampFile(origSig, out ts))
                {
                    IRecording recTss;
                    if (RecordingManager.Manager.OpenRecording(ts, out recTss) == true)
                    {
                        BindSignalTimestampRecording(origSig, recTss);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Also returns the timestamp file's name without extension.
        /// </summary>
        static public bool PrePareTimeStampFie(ISignal origSig, out string tsName)
        {
            tsName = string.Empty;
            if (PrePareTimeStampFie(origSig))
            {
                // A true result means TimeStampDic holds the signal, so the indexer finds it.
                tsName = Path.GetFileNameWithoutExtension(TimeStampDic[origSig].RecordingProperty.RecordingPath);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Timestamp data signals qualify on their own and use their own name.
        /// </summary>
        static public bool IsSupportExportTSData(ISignal origSig, out string tsName)
        {
            tsName = string.Empty;
            if(PrePareTimeStampFie(origSig, out tsName))
            {
                return true;
            }
            else if (origSig is TimeStampDataSignal)
            {
                tsName = origSig.Name;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Splits a time range into spans flagged 1 (stamps closer than invalidDuration seconds) or
        /// 0 (GPS lost). The intervals run from the start to the first stamp, between stamps, and
        /// from the last stamp to the end, clipped to RangeStart and RangeEnd. Parts of the range
        /// outside the signal are flagged 0. Adjacent 1 spans are merged. Example: stamps 5 s apart
        /// with invalidDuration 60 give one merged 1 span, and a 90 s gap adds a separate 0 span.
        /// </summary>
        public static List<Tuple<DateTimeNano, DateTimeNano, int>> GetInvalidGPSTime(ISignal origSig, int invalidDuration, DateTimeNano RangeStart, DateTimeNano RangeEnd)
        {
            List<Tuple<DateTimeNano, DateTimeNano, int>> res = new List<Tuple<DateTimeNano, DateTimeNano, int>>();
            if (RangeStart > RangeEnd)
                return res;

            double samplate = origSig.Properties.samplingRate;
            // When binding fails, the method returns the empty list.
            if (!TimeStampDic.ContainsKey(origSig))
            {
                PrePareTimeStampFie(origSig);
            }
            IRecording ts_rec1;
            DateTimeNano start = origSig.Properties.GeneratedTime, end, sTime, eTime;
            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                uint count = (uint)tr.time_ab.Count;
                end = FindEndTime(origSig);

                #region range time
                // Clips the signal start to RangeStart, or records the part of the range before
                // the signal as lost.
                if (start < RangeStart)
                    start = RangeStart;
                else if (start > RangeStart)
                {
                    res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(RangeStart, start, 0));
                }
                if (end > RangeEnd)
                    end = RangeEnd;
                #endregion

                bool bIsValidNano = tr.time1.IsNanoTime && tr.time0.IsNanoTime;
                // With no stamps, the whole span is 1 only if three things hold: the recording is
                // no longer than invalidDuration, a second usable stamp came after the start, and
                // that stamp's offset plus the duration fits within invalidDuration.
                if (count == 0)
                {
                    if (origSig.Properties.duration> invalidDuration)
                        res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(start, end, 0));
                    else if (origSig.Properties.duration <= invalidDuration)
                    {
                        double constant_time2 = DateTimeNano.SubTimeNano(tr.time1, start);
                        if (constant_time2 > 0 && constant_time2 + origSig.Properties.duration <= invalidDuration && bIsValidNano)
                            res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(start, end, 1));
                        else
                            res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(start, end, 0));
                    }
                }
                else
                {
                    bool valid = false;
                    bool lastresult = false;
                    for (int i = 0; i <= count; ++i)
                    {
                        if (i == 0)
                        {
                            sTime = start;eTime = tr.time_ab[i]._SystemTime.LocalTime();
                        }
                        else if (i == count)
                        {
                            sTime = tr.time_ab[i - 1]._SystemTime.LocalTime();
                            // Until a span is kept, a stamp before the clipped start is replaced
                            // by the start. Spans that are still reversed are skipped.
                            if (!valid && start > sTime)
                                sTime = start;
                            eTime = end;
                        }
                        else
                        {
                            sTime = tr.time_ab[i - 1]._SystemTime.LocalTime();
                            if (!valid && start > sTime)
                                sTime = start;
                            eTime = tr.time_ab[i]._SystemTime.LocalTime();
                        }
                        if (sTime > eTime)
                            continue;
                        // A span crossing the range end is cut there, and the loop stops after
                        // storing it.
                        if (eTime > end && end > sTime)
                        {
                            eTime = end;
                            lastresult = true;
                        }
                        valid = true;
                        double timediff = DateTimeNano.SubTimeNano(sTime, eTime);
                        // Example: a 60 s gap with invalidDuration 60 gives 0, while a 59.9 s gap
                        // gives 1.
                        int result = (timediff >= invalidDuration) ? 0 : 1;
                        // Segment 0 is forced invalid when the reader never found two valid
                        // nanosecond stamps.
                        if (i == 0 && !bIsValidNano)
                            result = 0;
                        //连续的结果类型应该是一样的
                        if (res.Count > 0 && res.Last().Item3 == result && result == 1)
                        {
                            Tuple<DateTimeNano, DateTimeNano, int> last_t = res.Last();
                            res.RemoveAt(res.Count - 1);
                            res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(last_t.Item1, eTime, result));
                        }
                        else
                            res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(sTime, eTime, result));
                        if (lastresult)
                        {
                            break;
                        }
                    }
                }
                // Extends a trailing 0 span to RangeEnd, or appends a 0 span when the last span
                // was valid.
                if (end < RangeEnd)
                {
                    if (res.Count > 0 && res.Last().Item3 == 0)
                    {
                        Tuple<DateTimeNano, DateTimeNano, int> last_t = res.Last();
                        res.RemoveAt(res.Count - 1);
                        res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(last_t.Item1, RangeEnd, 0));
                    }
                    else
                        res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(end, RangeEnd, 0));
                }
            }


            return res;
        }
        /// <summary>
        /// Same classification over the whole signal, from GeneratedTime to FindEndTime, without
        /// clipping.
        /// </summary>
        public static List<Tuple<DateTimeNano, DateTimeNano, int>> GetInvalidGPSTime(ISignal origSig, int invalidDuration)
        {
            List<Tuple<DateTimeNano, DateTimeNano, int>> res = new List<Tuple<DateTimeNano, DateTimeNano, int>>();

            double samplate = origSig.Properties.samplingRate;
            if (!TimeStampDic.ContainsKey(origSig))
            {
                PrePareTimeStampFie(origSig);
            }
            IRecording ts_rec1;
            DateTimeNano start, end, sTime, eTime;
            if (TimeStampDic.TryGetValue(origSig, out ts_rec1))
            {
                TimeStampReader tr = ((ts_rec1.Signals[0]) as TimeStampSignal).Header;
                uint count = (uint)tr.time_ab.Count;
                start = origSig.Properties.GeneratedTime;
                end = FindEndTime(origSig);

                bool bIsValidNano = tr.time1.IsNanoTime && tr.time0.IsNanoTime;
                if (count == 0)
                {
                    if (origSig.Properties.duration > invalidDuration)
                        res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(start, end, 0));
                    else if (origSig.Properties.duration <= invalidDuration)
                    {
                        double constant_time2 = DateTimeNano.SubTimeNano(tr.time1, start);
                        if (constant_time2 > 0 && constant_time2 + origSig.Properties.duration <= invalidDuration && bIsValidNano)
                            res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(start, end, 1));
                        else
                            res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(start, end, 0));
                    }
                }
                else
                {
                    // Makes count + 1 intervals: before the first stamp, between stamps, and after
                    // the last.
                    for (int i = 0; i <= count; ++i)
                    {
                        if (i == 0)
                        {
                            sTime = start;eTime = tr.time_ab[i]._SystemTime.LocalTime();
                        }
                        else if (i == count)
                        {
                            sTime = tr.time_ab[i - 1]._SystemTime.LocalTime();
                            eTime = end;
                        }
                        else
                        {
                            sTime = tr.time_ab[i - 1]._SystemTime.LocalTime();
                            eTime = tr.time_ab[i]._SystemTime.LocalTime();
                        }

                        double timediff = DateTimeNano.SubTimeNano(sTime, eTime);
                        int result = (timediff >= invalidDuration)?0:1;
                        if (i == 0 && !bIsValidNano)
                            result = 0;
                        //连续的结果类型应该是一样的
                        if (res.Count > 0 && res.Last().Item3 == result && result == 1)
                        {
                            Tuple<DateTimeNano, DateTimeNano, int> last_t = res.Last();
                            res.RemoveAt(res.Count - 1);
                            res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(last_t.Item1, eTime, result));
                        }
                        else
                            res.Add(new Tuple<DateTimeNano, DateTimeNano, int>(sTime, eTime, result));
                    }
                }
            }


            return res;
        }
        /// <summary>
        /// For a timestamp signal, finds its bound source signal either by membership in the cached
        /// recording or by path. For the path test, the signal's path minus three characters must
        /// equal the source path minus five, as with run.ts and run.atfx. Returns true when the
        /// first stamp is at least gpsLostTimeIsBad seconds after the source start, or when there
        /// are no stamps.
        /// </summary>
        public static bool IsGPSLostInFront(ISignal signal, int gpsLostTimeIsBad)
        {
            if ((signal as TimeStampSignal) != null)
            {
                foreach (var ts in TimeStampDic)
                {
                    string so_path = signal.Recording.RecordingProperty.RecordingPath;
                    string ts_path = ts.Key.Recording.RecordingProperty.RecordingPath;
                    if (ts.Value.Signals.Contains(signal) ||
                        so_path.Substring(0, so_path.Length - 3) == ts_path.Substring(0, ts_path.Length - 5))
                    {
                        ISignal currentsig = ts.Key;
                        TimeStampReader tr = ((signal) as TimeStampSignal).Header;
                        int count = tr.time_ab.Count;
                        DateTimeNano start = currentsig.Properties.GeneratedTime;
                        if (count > 0)
                        {
                            double timediff = DateTimeNano.SubTimeNano(start, tr.time_ab.First()._SystemTime.LocalTime());
                            if (timediff >= gpsLostTimeIsBad)
                                return true;
                            else
                                return false;
                        }
                        else
                            return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Same lookup as IsGPSLostInFront. Returns true when the source's FindEndTime is at least
        /// gpsLostTimeIsBad seconds after the last stamp, or when there are no stamps.
        /// </summary>
        public static bool IsGPSLostInLast(ISignal signal, int gpsLostTimeIsBad)
        {
            if ((signal as TimeStampSignal) != null)
            {
                foreach (var ts in TimeStampDic)
                {
                    string so_path = signal.Recording.RecordingProperty.RecordingPath;
                    string ts_path = ts.Key.Recording.RecordingProperty.RecordingPath;
                    if (ts.Value.Signals.Contains(signal) ||
                        so_path.Substring(0, so_path.Length - 3) == ts_path.Substring(0, ts_path.Length - 5))
                    {
                        ISignal currentsig = ts.Key;
                        TimeStampReader tr = ((signal) as TimeStampSignal).Header;
                        int count = tr.time_ab.Count;
                        DateTimeNano end = FindEndTime(currentsig);
                        if (count > 0)
                        {
                            double timediff = DateTimeNano.SubTimeNano(tr.time_ab.Last()._SystemTime.LocalTime(), end);
                            if (timediff >= gpsLostTimeIsBad)
                                return true;
                            else
                                return false;
                        }
                        else
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Switches the signal between the real and nominal rates according to isUseTimeStamp,
        /// keeping xStep the reciprocal.
        /// </summary>
        public static void UpdateSignalSamp(IRecording ts_rec, ISignal signal)
        {
            TimeStampReader tr = ((ts_rec.Signals[0]) as TimeStampSignal).Header;
            if (signal.Properties.isUseTimeStamp)
            {
                signal.Properties.samplingRate = tr.Samplingpoints_Real;
                signal.Properties.xStep = 1 / tr.Samplingpoints_Real;
            }
            else
            {
                signal.Properties.samplingRate = tr.Samplingpoints_Norminal;
                signal.Properties.xStep = 1 / tr.Samplingpoints_Norminal;
            }
        }
        /// <summary>
        /// Shared cache from each source signal to its opened timestamp recording, read by every
        /// static helper. Within this class, entries are only added, through
        /// BindSignalTimestampRecording.
        /// </summary>
        public static Dictionary<ISignal, IRecording> TimeStampDic = new Dictionary<ISignal, IRecording>();
    }
}
