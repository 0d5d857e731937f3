/*
 * Writes the samples of time signals that fall between two x values into a tab-separated text
 * file. ExportSegment uses the single signal given to the constructor. ExportSegments writes
 * columns for every candidate registered through the constructor or AddExportCandidate, using
 * frame bounds from CalculateTimeRange and rows assembled by GetLine. Both methods find the first
 * frame starting at or after the start and the last frame starting at or before the stop. They
 * then write the frame before that range, the frames within it and the frame after it, dropping
 * samples outside the requested times. Each returns false when the file cannot be created or
 * writing throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using EDM.RecordingInterface;
using EDM.Utils;

namespace EDM.Recording
{
    public class TimeSegmentExporter
    {
        /// <summary>
        /// Signal used by ExportSegment; it stays null with the parameterless constructor, so
        /// ExportSegment then returns false.
        /// </summary>
        private ISignal timeSig;
        /// <summary>
        /// Signals written by ExportSegments, in the order they were added and without duplicates;
        /// only time signals are accepted.
        /// </summary>
        private List<ISignal> timeSigs;
        /// <summary>
        /// When true, ExportSegments writes only y values and y column headers.
        /// </summary>
        private bool bOnlyY;
        public TimeSegmentExporter()
        {
            timeSigs = new List<ISignal>();
        }

        public TimeSegmentExporter(ISignal _timeSig) 
            : this()
        {
            // Rejects null and non-time signals with an exception, where AddExportCandidate
            // returns false instead.
            if(_timeSig == null || _timeSig.Type != SignalType.Time)
                throw new Exception("Source signal is null or it's not a time signal.");
            this.timeSig = _timeSig;
            AddExportCandidate(_timeSig);
        }

        public bool AddExportCandidate(ISignal _timeSig)
        {
            // A signal already in the list is not added again, but the call still returns true.
            if (_timeSig == null || _timeSig.Type != SignalType.Time) return false;
            if(!timeSigs.Contains(_timeSig))
                timeSigs.Add(_timeSig);
            return true;
        }

        public bool OnlyY
        {
            get { return bOnlyY; }
            set { bOnlyY = value; }
        }

        /// <summary>
        /// Computes the overall range and the averages over all candidates. For example, two
        /// signals with xStep 0.001, FrameSize 1024 and FrameCount 10, starting at 0 and 1, end at
        /// 10.24 and 11.24. That gives start 0, stop 11.24, startAvg 0.5, stepAvg 0.001 and stopAvg
        /// 10.74. The averages divide by the list count, so the list must not be empty.
        /// </summary>
        private void CalculateTimeRange(out double start, out double stop,
            out double startAvg, out double stepAvg, out double stopAvg,
            out double frameSzAvg, out double frameCntAvg)
        {
            start = double.MaxValue;
            stop = double.MinValue;

            startAvg = 0d;
            stepAvg = 0d;
            stopAvg = 0d;
            frameSzAvg = 0d;
            frameCntAvg = 0d;

            foreach (var ts in timeSigs)
            {
                if (ts.Properties.xStart < start) start = ts.Properties.xStart;
                // Total number of samples in the signal; multiplied by xStep it gives the signal's
                // length in x units.
                UInt64 nFrameSizeCount = ts.FrameSize * ts.FrameCount;
                if (ts.Properties.xStart + (ts.Properties.xStep * nFrameSizeCount) > stop )
                    stop = ts.Properties.xStart + (ts.Properties.xStep * nFrameSizeCount);
       
                startAvg += ts.Properties.xStart;
                stepAvg += ts.Properties.xStep;
                stopAvg += ts.Properties.xStart + (ts.Properties.xStep * nFrameSizeCount);
                frameSzAvg += ts.FrameSize;
                frameCntAvg += ts.FrameCount;
            }

            startAvg = startAvg / (double)timeSigs.Count;
            stepAvg = stepAvg / (double)timeSigs.Count;
            stopAvg = stopAvg / (double)timeSigs.Count;
            frameSzAvg = frameSzAvg / timeSigs.Count;
            frameCntAvg = frameCntAvg / timeSigs.Count;
        }


        // Exports time segment to specified file.
        // Returns false if export is failed.
        // Time segment may contains incomplete block.
        public bool ExportSegment(string path, double startTime, double stopTime)
        {
            // Only the constructor that takes a signal sets timeSig; candidates added later are
            // not used here.
            if (timeSig == null) return false;

            if (startTime > stopTime)
            {
                double tmp = startTime;
                startTime = stopTime;
                stopTime = tmp;
            }
            // The start is raised to the signal's first x, and the stop is capped at that start
            // plus the signal length, FrameSize * FrameCount * xStep.
            if (startTime < timeSig.Properties.xStart) startTime = timeSig.Properties.xStart;
            UInt64 nFrameSizeCount = timeSig.FrameSize * timeSig.FrameCount;
            if (stopTime > startTime + timeSig.Properties.xStep * nFrameSizeCount)
                stopTime = startTime + timeSig.Properties.xStep * nFrameSizeCount;
            int startFrameIdx = 0;
            // Finds the first frame whose first x is at or after startTime. For example, xStart 0,
            // xStep 0.001 and FrameSize 1000 give frames starting at 0, 1, 2, 3 and so on. A
            // startTime of 2.5 then yields 3, and a stopTime of 5.5 yields a stopFrameIdx of 5 in
            // the loop below.
            while (timeSig.Properties.xStart + startFrameIdx * (int)timeSig.FrameSize * timeSig.Properties.xStep < startTime)
            {
                ++startFrameIdx;
            }
            int stopFrameIdx = (int)timeSig.FrameCount - 1;
            // Walks back from the last frame to the last one whose first x is at or before
            // stopTime.
            while (timeSig.Properties.xStart + stopFrameIdx * (int)timeSig.FrameSize * timeSig.Properties.xStep > stopTime)
            {
                --stopFrameIdx;
            }
            if (startFrameIdx - stopFrameIdx > 1)
            {
                // no time included in this time interval.
                return false;
            }

            FileStream fs = null;
            try
            {
                // FileMode.Create replaces an existing file, and FileShare.Read lets others read
                // it while it is written. If the file cannot be opened, the error is logged and
                // nothing is written.
                fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            catch (Exception ex)
            {
                Utility.Log(ex);
                return false;
            }
            StreamWriter sw = new StreamWriter(fs);

            try
            {
                // A single title line, followed by one row per sample with x to five decimals and
                // y in exponent form, separated by a tab.
                sw.WriteLine(string.Format("Exported Time Segment"));
                sw.Flush();

                double[][] blk = null;
                string txtLine = null;
                // The frame before the first whole frame can hold leading samples inside the
                // range, so only samples from startTime on are written. Frame 0 has none before it.
                // Single frames are read as one-frame ranges, which give each sample its absolute x.
                blk = startFrameIdx - 1 >= 0 ? timeSig.GetFrame(startFrameIdx - 1, startFrameIdx - 1) : null;
                // In the example above, frame 2 covers 2.0 to 2.999, and only its samples from 2.5
                // on are written.
                if (blk != null)
                {
                    for (var ln = 0; ln < blk[0].Length; ++ln )
                    {
                        if (blk[0][ln] < startTime) continue;

                        if (blk[0][ln] > stopTime) break;

                        txtLine = string.Format("{0:F5}\t{1:E12}", blk[0][ln], blk[1][ln]);

                        sw.WriteLine(txtLine);
                    }
                }
                sw.Flush();
                // Frames between the two indices are written up to stopTime: the last of them
                // starts at or before stopTime but may run past it.
                blk = timeSig.GetFrame(startFrameIdx, stopFrameIdx);
                // In the example, frames 3 to 5 are written up to 5.5, so the samples after 5.5 in
                // frame 5 are dropped.
                if (blk != null)
                {
                    for (var ln = 0; ln < blk[0].Length; ++ln)
                    {
                        if (blk[0][ln] > stopTime) break;

                        txtLine = string.Format("{0:F5}\t{1:E12}", blk[0][ln], blk[1][ln]);

                        sw.WriteLine(txtLine);
                    }
                }
                sw.Flush();
                // The frame after the last whole frame is cut at stopTime; the last frame has none
                // after it.
                blk = stopFrameIdx + 1 < (int)timeSig.FrameCount ? timeSig.GetFrame(stopFrameIdx + 1, stopFrameIdx + 1) : null;
                // In the example, frame 6 starts at 6.0, past the stop of 5.5, so its loop ends at
                // the first sample.
                if (blk != null)
                {
                    for (var ln = 0; ln < blk[0].Length; ++ln)
                    {
                        if (blk[0][ln] > stopTime) break;

                        txtLine = string.Format("{0:F5}\t{1:E12}", blk[0][ln], blk[1][ln]);

                        sw.WriteLine(txtLine);
                    }
                }
                sw.Flush();
            }
            catch (Exception ex)
            {
                Utility.Log(ex);
                return false;
            }
            finally
            {
                // Closing the writer also closes the file stream, on success and on failure.
                sw.Close();
            }

            return true;
        }

        // Exports time segments to specified file.
        // Returns false if export is failed.
        // Time segment may contains incomplete block.
        public bool ExportSegments(string path, double startTime, double stopTime)
        {
            // Returning here on an empty list also keeps CalculateTimeRange from dividing by zero
            // and GetLine from getting no signals.
            if (timeSigs.Count == 0) return false;

            if (startTime > stopTime)
            {
                double tmp = startTime;
                startTime = stopTime;
                stopTime = tmp;
            }

            double start = 0;
            double stop = 0;

            double startAvg = 0;
            double stepAvg = 0;
            double stopAvg = 0;
            double frameSzAvg = 0;
            double frameCntAvg = 0;

            CalculateTimeRange(out start, out stop, 
                out startAvg, out stepAvg, out stopAvg, 
                out frameSzAvg, out frameCntAvg);

            // The request is clipped to the union of all signals' ranges, not to each signal's own
            // range; the per-sample check below drops values a signal does not cover.
            if (startTime < start) startTime = start;

            if (stopTime > stop) stopTime = stop;

            int startFrameIdx = 0;
            // Frame bounds come from averaged values, with the average frame size truncated to
            // int, so they fit each signal only when all signals share start, step and frame size.
            // For example, frame sizes 1024 and 2048 average to 1536.
            while (startAvg + startFrameIdx * (int)frameSzAvg * stepAvg < startTime)
            {
                ++startFrameIdx;
            }
            int stopFrameIdx = (int)frameCntAvg - 1;
            while (startAvg + stopFrameIdx * (int)frameSzAvg * stepAvg > stopTime)
            {
                --stopFrameIdx;
            }
            if (startFrameIdx - stopFrameIdx > 1)
            {
                // no time included in this time interval.
                return false;
            }

            FileStream fs = null;
            try
            {
                fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            catch (Exception ex)
            {
                Utility.Log(ex);
                return false;
            }
            StreamWriter sw = new StreamWriter(fs);

            try
            {
                // The header block holds a time stamp, details from the first signal's recording
                // when it has one, and the first signal's properties, which stand for all columns.
                sw.WriteLine(string.Format("Exported Time Segment @ {0}", DateTime.Now));

                #region Write signal descriptions
                if (timeSigs[0].Recording != null)
                {
                    RecordingProperty recProp = timeSigs[0].Recording.RecordingProperty;
                    sw.WriteLine(string.Format("{0}\t{1}", "Software Used:", "DalreDex EDMSoftware Ver." + recProp.SavingVersion.ToString()));
                    sw.WriteLine(string.Format("{0}\t{1}", "Instrument Used:", recProp.Instruments));
                    sw.WriteLine(string.Format("{0}\t{1}", "Test Notes:", recProp.TestNote));
                    sw.WriteLine(string.Format("{0}\t{1}", "User:", recProp.User));
                }
                SignalProperties prop = timeSigs[0].Properties;
                sw.WriteLine(string.Format("{0}\t{1}", "Data Acquisition Time:", prop.GeneratedTime));
                sw.WriteLine(string.Format("{0}\t{1}", "Sample Rate:", prop.samplingRate));
                sw.WriteLine(string.Format("{0}\t{1}", "Block Size:", prop.blockSize));
                Common.NVHTypeList nvhTypeLst = new Common.NVHTypeList();
                sw.WriteLine(string.Format("{0}\t{1}", "NVH Type:", nvhTypeLst.Find(prop.nvhType)));
                Common.AcqCalcMethodList acqCalcMethodLst = new Common.AcqCalcMethodList();
                sw.WriteLine(string.Format("{0}\t{1}", "Acquisition/Calculation Method:", acqCalcMethodLst.Find(prop.acqCalcMethod)));
                sw.WriteLine(string.Format("{0}\t{1}", "X Axis Start Value:", prop.xStart));
                sw.WriteLine(string.Format("{0}\t{1}", "X Axis Step:", prop.xStep));
                sw.WriteLine(string.Format("{0}\t{1}", "X Axis Unit:", prop.xUnit));
                sw.WriteLine(string.Format("{0}\t{1}", "Y Axis Unit:", prop.yUnit));
                #endregion
                #region Write column name-unit
                string txtLine = null;
                // Writes one header cell per signal, or an x unit cell plus a y cell per signal.
                // The signal name and y unit are joined with no separator, and every cell ends
                // with a tab.
                foreach (var ts in timeSigs)
                {
                    if(bOnlyY)
                        txtLine += string.Format("{0}{1}\t", ts.Name, ts.Properties.yUnit);
                    else
                        txtLine += string.Format("{0}\t{1}{2}\t", ts.Properties.xUnit, ts.Name, ts.Properties.yUnit);
                }
                sw.WriteLine(txtLine);
#endregion
                sw.Flush();

                #region Write data 
                // frame[s] holds the current block of signal s, with [0] as x values and [1] as y
                // values, as GetLine expects.
                double[][][] frame = new double[timeSigs.Count][][];
                txtLine = null;
                for (var sgi = 0; sgi < timeSigs.Count; ++sgi)
                {
                    // With startFrameIdx 0 there is no frame before it, so no leading partial
                    // frame is read (frame 0 follows as a whole frame). A one-frame range gives
                    // absolute x.
                    frame[sgi] = startFrameIdx - 1 >= 0 ? timeSigs[sgi].GetFrame(startFrameIdx - 1, startFrameIdx - 1) : new double[0][];
                }
                int lnIdx = 0;
                double[][][] data = null;
                // X values are compared with the requested range as they are, in the signals' x
                // units like the start, step and frame bounds above.
                // A row is written only while every signal still has a sample at this index, so
                // the output stops at the shortest signal.
                while (GetLine(frame, lnIdx, out data))
                {
                    txtLine = null;
                    // data[ln] is signal ln's sample at this row: [0][0] is its x and [1][0] is
                    // its y.
                    for (var ln = 0; ln < data.Length; ++ln )
                    {
                        // Each row holds one sample per signal; a signal outside the range
                        // leaves its cells empty, so the later ones stay in their columns.
                        if (data[ln][0][0] < startTime || data[ln][0][0] > stopTime)
                            txtLine += bOnlyY ? "\t" : "\t\t";
                        else if (bOnlyY)
                            txtLine += string.Format("{1:E12}\t", data[ln][0][0], data[ln][1][0]);
                        else
                            txtLine += string.Format("{0:F5}\t{1:E12}\t", data[ln][0][0], data[ln][1][0]);
                    }
                    // A row whose cells are all empty holds only tabs, which count as white space,
                    // so rows where no signal is in range are not written.
                    if (!string.IsNullOrWhiteSpace(txtLine))
                        sw.WriteLine(txtLine);
                    ++lnIdx;
                }
                sw.Flush();
                for (var sgi = 0; sgi < timeSigs.Count; ++sgi)
                {
                    // Every signal reads the same frame indices, although those indices came from
                    // averaged values.
                    frame[sgi] = timeSigs[sgi].GetFrame(startFrameIdx, stopFrameIdx);
                }
                lnIdx = 0;
                // GetLine returns false as soon as any signal's block has no sample at the row. A
                // signal with an empty block therefore stops the pass at row 0, and nothing from
                // this block is written.
                while (GetLine(frame, lnIdx, out data))
                {
                    txtLine = null;
                    for (var ln = 0; ln < data.Length; ++ln)
                    {
                        if (data[ln][0][0] < startTime || data[ln][0][0] > stopTime)
                            txtLine += bOnlyY ? "\t" : "\t\t";
                        else if (bOnlyY)
                            txtLine += string.Format("{1:E12}\t", data[ln][0][0], data[ln][1][0]);
                        else
                            txtLine += string.Format("{0:F5}\t{1:E12}\t", data[ln][0][0], data[ln][1][0]);
                    }
                    if(!string.IsNullOrWhiteSpace(txtLine))
                        sw.WriteLine(txtLine);
                    ++lnIdx;
                }
                sw.Flush();
                for (var sgi = 0; sgi < timeSigs.Count; ++sgi)
                {
                    // Trailing partial frame; rows are cut at the stop time like the other blocks.
                    // The last frame has none after it.
                    frame[sgi] = stopFrameIdx + 1 < (int)timeSigs[sgi].FrameCount ? timeSigs[sgi].GetFrame(stopFrameIdx + 1, stopFrameIdx + 1) : new double[0][];
                }
                lnIdx = 0;
                // If any one signal has no frame after stopFrameIdx, its empty block ends GetLine
                // at row 0, and this trailing pass writes nothing for any signal.
                while (GetLine(frame, lnIdx, out data))
                {
                    txtLine = null;
                    for (var ln = 0; ln < data.Length; ++ln)
                    {
                        if (data[ln][0][0] < startTime || data[ln][0][0] > stopTime)
                            txtLine += bOnlyY ? "\t" : "\t\t";
                        else if (bOnlyY)
                            txtLine += string.Format("{1:E12}\t", data[ln][0][0], data[ln][1][0]);
                        else
                            txtLine += string.Format("{0:F5}\t{1:E12}\t", data[ln][0][0], data[ln][1][0]);
                    }
                    if (!string.IsNullOrWhiteSpace(txtLine))
                        sw.WriteLine(txtLine);
                    ++lnIdx;
                }
                sw.Flush(); 
	            #endregion
            }
            catch (Exception ex)
            {
                Utility.Log(ex);
                return false;
            }
            finally
            {
                // Closing the writer closes the underlying file as well.
                sw.Close();
            }

            return true;
        }

        //data[signal_index][x/y][value]
        //return false while no more data, else return true.
        private bool GetLine(double[][][] frame, int line, out double[][][] data)
        {
            // exit while for signals' lines count do not equals or one of it reach the end.
            bool lnCountNE = false;
            bool eof = false;

            // One entry per signal, each later holding one-value x and y arrays; on a false return
            // it may be only partly filled.
            data = new double[frame.Length][][];

            int sig = 0;
            for (sig = 0; sig < frame.Length; ++sig)
            {
                // Only the first two arrays, x and y, are read; any further arrays in a block are
                // ignored.
                int size = frame[sig].Length <= 2 ? frame[sig].Length : 2;

                // no data avaible for this signal.
                if (size < 1)
                {
                    lnCountNE = true;
                    break;
                }

                data[sig] = new double[2][];

                int xOrY = 0;
                for (xOrY = 0; xOrY < size && xOrY < data[sig].Length; ++xOrY)
                {
                    int lnCnt = frame[sig][xOrY].Length;

                    // A row past this array's end stops the inner loop early, and the xOrY check
                    // below turns that into eof.
                    if (line >= lnCnt) break;

                    data[sig][xOrY] = new double[1];

                    data[sig][xOrY][0] = frame[sig][xOrY][line];
                }
                // xOrY falls short of size only when the loop broke on a short array, meaning this
                // signal has no sample at the row.
                if (xOrY < size)
                {
                    eof = true;
                    break;
                }
            }

            if (sig < frame.Length)
                lnCountNE = true;

            // Returns true only when every signal supplied both x and y at this row. For example,
            // blocks of 1000 and 800 rows give true for rows 0 to 799 and false at row 800.
            if (lnCountNE ||eof) return false;

            return true;
        }
    }
}
