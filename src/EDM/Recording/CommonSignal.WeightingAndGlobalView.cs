/*
 * Turns a signal's stored frames into display-ready x/y arrays, and applies acoustic weighting,
 * RPM scaling and unit-name mapping. The main GetGlobalViewData overload maps an x range onto
 * frame and in-frame point indices. It computes them arithmetically when IsXstepSame confirms
 * uniform spacing, or scans with GetFrameAndPointIndex otherwise. It then copies points from a
 * min/max cache, or from frames loaded through OnFrameDataRequired with Recording.GetSignalFrame
 * as fallback. The copy is min/max-reduced and handed to ApplyDataSettings. Throughout, values[0]
 * holds x and values[1] holds y at matching indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Common;
using System.Runtime;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    public abstract partial class CommonSignal : EDM.RecordingInterface.ISignal, EDM.RecordingInterface.IDisplayName, EDM.RecordingInterface.IAnnotatable, IDisposable
    {
        /// <summary>
        /// find the human loudness parameters by frequency 
        /// </summary>
        /// <param name="freq"></param>
        /// <param name="af"></param>
        /// <param name="lu"></param>
        /// <param name="tf"></param>
        /// <returns></returns>
        private bool FindLoudnessParamForFreq(double freq, out double af, out double lu, out double tf)
        {
            // Linear scan over the parallel loudness tables; the first entry within the tolerance
            // wins, so the tables must share one index order and length at least that of
            // LoudnessFreq.
            for (int i = 0; i < LoudnessFreq.Length; i++)
            {
                // Matches with an exclusive ±0.1 tolerance so that computed frequencies with
                // rounding noise still hit a table entry. For example, 999.95 matches a table
                // value of 1000, but 999.9 does not.
                if (freq + 0.1 > LoudnessFreq[i] && freq - 0.1 < LoudnessFreq[i])
                {
                    af = LoudnessAlphaf[i];
                    lu = LoudnessLu[i];
                    tf = LoudnessTf[i];
                    return true;
                }
            }
            // No entry matched: all three outputs are zero and the false return tells the caller
            // not to use them.
            af = 0;
            lu = 0;
            tf = 0;
            return false;
        }

        /// <summary>
        /// Wraps the signal's current DisplayFormat in a fresh SignalDataSetting so callers without
        /// their own setting go through the same path as the overload that takes one.
        /// </summary>
        protected virtual void ApplyDisplayformatSetting(double[][] values)
        {
            ApplyDisplayformatSetting(values, new SignalDataSetting() { DisplayFormat = this.DisplayFormat });
        }

        /// <summary>
        /// Converts y values in place: only when the format is RPMFrequency is each y divided by
        /// 60, so 1200 becomes 20. Other formats leave the array untouched, and a null array is
        /// ignored. values[1] must exist when the format matches.
        /// </summary>
        protected virtual void ApplyRPMDisplayformatSetting(double[][] values, EDM.RecordingInterface.DisplayFormat dataType)
        {
            if (values == null) return;

            if (dataType == EDM.RecordingInterface.DisplayFormat.RPMFrequency)
            {
                for (int pointInFrame = 0; pointInFrame < values[1].Length; pointInFrame++)
                {
                    values[1][pointInFrame] /= 60f;
                }
            }
        }

        /// <summary>
        /// Same RPM conversion, using the signal's own DisplayFormat as the target format.
        /// </summary>
        protected virtual void ApplyRPMDisplayformatSetting(double[][] values)
        {
            ApplyRPMDisplayformatSetting(values, this.DisplayFormat);
        }

        /// <summary>
        /// Sums y values over a frequency window into two totals. weightingValue is the plain sum
        /// of the y values as given. linearValue divides each y by the weight factor at its x
        /// before adding, which reverses a weighting that CalculateWeightFactor would apply. For an
        /// Unknown weighting only linearValue is filled, and weightingValue stays NaN.
        /// </summary>
        private void CalculateWeightValue(_AcousticWeighting weightingType, double[][] values, out double linearValue, out double weightingValue, SignalDataSetting sds)
        {
            // NaN marks "not computed"; for Unknown weighting weightingValue keeps this value on
            // return.
            linearValue = Double.NaN;
            weightingValue = Double.NaN;
            double? indStartFreq =null;
            double? indEndFreq = null;
            // Window source priority: an explicit NumericFreqRange in the setting wins, then the
            // RMS frequency range, then the x range stored for RMS display. Without any of them
            // both bounds stay null and every x is included.
            if (IsRMSFrequencyRangeEnabled || IsRMSFrequencyDispEnabled || sds.NumericFreqRange != null)
            {
                if (sds.NumericFreqRange != null)
                {
                    indStartFreq = sds.NumericFreqRange.Item1;
                    indEndFreq = sds.NumericFreqRange.Item2;
                }
                else if (IsRMSFrequencyRangeEnabled == true)
                {
                    indStartFreq = RMSStartFrequency;
                    indEndFreq = RMSEndFrequency;
                }
                else if (IsRMSFrequencyDispEnabled == true)
                {
                    indStartFreq = sigProperties.startXforRMS;
                    indEndFreq = sigProperties.endXforRMS;
                }
            }
            //_AcousticWeighting.Unknown
            if (weightingType == _AcousticWeighting.Unknown)
            {
                linearValue = 0;
                for (int i = 0; i < values[0].Length; i++)
                {
                    // Skips non-finite y values and points outside the inclusive window. With x =
                    // {10, 20, 30} and a 15..25 window, only the point at 20 is summed.
                    if (Double.IsNaN(values[1][i]) || Double.IsInfinity(values[1][i]) ||
                        (indStartFreq != null && values[0][i] < indStartFreq) ||
                        (indEndFreq != null && values[0][i] > indEndFreq))
                    {
                        continue;
                    }
                    linearValue += values[1][i];
                }
            }
            else
            {
                linearValue = 0;
                weightingValue = 0;
                for (int i = 0; i < values[0].Length; i++)
                {
                    if (Double.IsNaN(values[1][i]) || Double.IsInfinity(values[1][i]) ||
                        (indStartFreq != null && values[0][i] < indStartFreq) ||
                        (indEndFreq != null && values[0][i] > indEndFreq))
                    {
                        continue;
                    }
                    weightingValue += values[1][i];
                    // Dividing by the factor at this x reverses the weighting, so a y of 4 with a
                    // factor of 2 adds 4 to weightingValue and 2 to linearValue.
                    linearValue += values[1][i] / (CalculateWeightFactor(values[0][i], weightingType));
                }
            }
        }

        /// <summary>
        /// Calculate weight factor
        /// </summary>
        /// <param name="midFrequency"></param>
        /// <param name="weightingType"></param>
        /// <returns></returns>
        private double CalculateWeightFactor(double midFrequency, _AcousticWeighting weightingType)
        {
            // Computes a squared frequency-dependent factor for the given weighting; Unknown and
            // any type not listed in the switch give 1, so the value is left unchanged.
            double weighting = 1;
            double kafactor = 1e9;
            // All weighting curves are evaluated in angular frequency, so a midFrequency of 1
            // gives an omega of about 6.283.
            double omega = 2 * Math.PI * midFrequency;
            switch (weightingType)
            {
                case _AcousticWeighting.Unknown:
                    weighting = 1;
                    break;
                case _AcousticWeighting.A:
                    kafactor *= 7.39705;
                    weighting = kafactor * omega * omega * omega * omega;
                    weighting /= (omega * omega + 16744.36);
                    weighting /= (omega * omega + 5.875989025e9);
                    weighting /= Math.Sqrt(omega * omega + 457922.8900000001);
                    weighting /= Math.Sqrt(omega * omega + 2.1492496e7);
                    // The curve ratio is squared before return, so the factor multiplies squared
                    // quantities; the B, C and D branches end the same way.
                    weighting *= weighting;
                    break;
                case _AcousticWeighting.B:
                    kafactor *= 5.99185;
                    weighting = kafactor * omega * omega * omega;
                    weighting /= (omega * omega + 16744.36);
                    weighting /= (omega * omega + 5.875989025e9);
                    weighting /= Math.Sqrt(omega * omega + 991816.8099999999);
                    weighting *= weighting;
                    break;
                case _AcousticWeighting.C:
                    kafactor *= 5.91797;
                    weighting = kafactor * omega * omega;
                    weighting /= (omega * omega + 16744.36);
                    weighting /= (omega * omega + 5.875989025e9);
                    weighting *= weighting;
                    break;
                case _AcousticWeighting.D:
                    // D replaces the shared 1e9 base with its own constant instead of scaling it,
                    // unlike the A, B and C branches.
                    kafactor = 91104.32;
                    weighting = kafactor * omega;
                    weighting *= Math.Sqrt((4.0975e7 - omega * omega) * (4.0975e7 - omega * omega) + 6532 * omega * (6532 * omega));
                    weighting /= Math.Sqrt(3.15524169e6 + omega * omega);
                    weighting /= Math.Sqrt(5.312223225e7 + omega * omega);
                    weighting /= Math.Sqrt((3.8836e8 - omega * omega) * (3.8836e8 - omega * omega) + 21514 * omega * (21514 * omega));
                    weighting *= weighting;
                    break;
            }
            return weighting;
        }


        /// <summary>
        /// Applies the chosen weighting in place to y values, scaling each by the factor at its
        /// frequency. This only happens for SPL spectrum signals outside VDC mode; in every other
        /// case the data is left as it is.
        /// </summary>
        protected virtual void ApplyAPSWeightingType(double[][] values, _AcousticWeighting weightingType)
        {
            if (RecordingManager.Manager.SoftwareMode.IsVDC())
            {
                return;
            }

            if (Properties.NvhType != _NVHType.SPLSpectrum)
            {
                return;
            }


            // Needs both an x and a y array; a shorter jagged array, a null row or a length
            // mismatch leaves the data unchanged.
            if (values == null || values.Length < 2) return;
            double[] freqList = values[0];
            double[] valueList = values[1];

            if (freqList == null || valueList == null) return; //no value to calculate
            if (freqList.Length != valueList.Length) return; //invalid value array

            for (int i = 0; i < freqList.Length; i++)
            {
                // Each y is scaled by the factor at the x of the same index, so the array order
                // must match x order.
                valueList[i] = valueList[i] * CalculateWeightFactor(freqList[i], weightingType);
            }
        }

        /// <summary>
        /// Generic wrapper: the "as" cast gives null whenever T[][] is not the double[][] returned
        /// by the main overload.
        /// </summary>
        [Obsolete()]
        public virtual T[][] GetGlobalViewData<T>(int reduceFactorCount, double startx1, double endx1)
        {
            return GetGlobalViewData(reduceFactorCount, startx1, endx1) as T[][];
        }

        /// <summary>
        /// Finds the first point whose x is strictly greater than value, returning its frame index
        /// and in-frame index. Frames are scanned in order, so x must increase across frames. A
        /// value below the first x of frame 0 returns (0, 0). If no point is larger, or any
        /// exception occurs, the result is null.
        /// </summary>
        public virtual Tuple<ulong, ulong> GetFrameAndPointIndex(double value)
        {
            try
            {
                ulong i;
                for (i = 0; i < FrameCount; i++)
                {
                    // Each frame comes from OnFrameDataRequired first; the recording is only asked
                    // when that gives null and a recording is attached. Frames still null are
                    // skipped.
                    var frameData = OnFrameDataRequired((int)i);
                    if (frameData == null && Recording != null)
                    {
                        frameData = Recording.GetSignalFrame(this, (int)i);
                    }
                    if (frameData != null)
                    {
                        if (i == 0)
                        {
                            var xStart = frameData[0][0];
                            if (value < xStart)
                            {
                                return new Tuple<ulong, ulong>(0, 0);
                            }
                        }
                        for (ulong j = 0; j < (ulong)(frameData[0].Length); j++)
                        {
                            // Strict comparison: with frames x {0,1,2} and {3,4,5}, a value of 3.5
                            // gives (1, 1), a value of 3 also gives (1, 1), and 2.5 gives (1, 0).
                            if (frameData[0][j] > value)
                            {
                                return new Tuple<ulong, ulong>(i, j);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Reports whether consecutive x values are spaced by |tempXstep| within 1e-6. The check
        /// looks at up to the first 100 frames, including the gap across each frame boundary. A
        /// true result is cached in isXstepSame and returned at once on later calls. A false result
        /// is recomputed each time. Any exception during the check returns false.
        /// </summary>
        public bool IsXstepSame(double tempXstep)
        {
            try
            {
                if (isXstepSame) return true;
                // xprevious carries over between frames, so the first point of each later frame is
                // compared with the last point of the frame before it.
                double xprevious = 0.0;
                for (ulong i = 0; i < FrameCount && i < 100; i++)
                {
                    var frameData = OnFrameDataRequired((int)i);
                    if (frameData == null && Recording != null)
                    {
                        frameData = Recording.GetSignalFrame(this, (int)i);
                    }
                    if (frameData != null)
                    {
                        if (i == 0)
                        {
                            xprevious = frameData[0][0];
                        }
                        for (int k = 0; k < frameData[0].Length; k++)
                        {
                            // The very first x has no predecessor, so only frame 0 point 0 is
                            // skipped.
                            if (i == 0 && k == 0)
                            {
                                continue;
                            }
                            else
                            {
                                // Compares absolute spacing with the absolute step, so descending
                                // x also passes. With step 0.001 and x = 0, 0.001, 0.0025, the
                                // second gap of 0.0015 misses by 0.0005 and returns false.
                                var ndabs = Math.Abs(Math.Abs(frameData[0][k] - xprevious) - Math.Abs(tempXstep));
                                if (ndabs > 10E-07)
                                {
                                    isXstepSame = false;
                                    return false;
                                }
                                xprevious = frameData[0][k];
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;

            }
            isXstepSame = true;
            return true;

        }

        /// <summary>
        /// Convenience overload that always asks for the original point range, which keeps the
        /// first and last points around the reduced data.
        /// </summary>
        public virtual double[][] GetGlobalViewData(int reduceFactorCount, double startx1, double endx1)
        {
            return GetGlobalViewData(reduceFactorCount, startx1, endx1, true);
        }

        /// <summary>
        /// Expands the abbreviations h, m and s, matched in any letter case, to Hours, Minutes and
        /// Seconds. Any other input is returned unchanged, and null gives an empty string.
        /// </summary>
        public static string GetValueUnitName(string displayUnitName)
        {
            var retVal = string.Empty;
            if (displayUnitName == null) return retVal;

            switch (displayUnitName.ToLower())
            {
                case "h":
                    retVal = "Hours";
                    break;
                case "m":
                    retVal = "Minutes";
                    break;
                case "s":
                    retVal = "Seconds";
                    break;
                default:
                    retVal = displayUnitName;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Inverse mapping of GetValueUnitName, matched in any letter case, that also maps
        /// millisecond to ms. Unknown names pass through unchanged, and null gives an empty string.
        /// </summary>
        public static string GetDisplayUnitName(string valueUnitName)
        {
            var retVal = string.Empty;
            if (valueUnitName == null) return retVal;

            switch (valueUnitName.ToLower())
            {
                case "hours":
                    retVal = "h";
                    break;
                case "minutes":
                    retVal = "m";
                    break;
                case "seconds":
                    retVal = "s";
                    break;
                case "millisecond":
                    retVal = "ms";
                    break;
                default:
                    retVal = valueUnitName;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Runs the name through GetValueUnitName and then compares case-sensitively. As a result,
        /// h, m and s match in any case, "ms", "millisecond", "Seconds", "Minutes" and "Hours"
        /// match only as written, and "MS" or "seconds" do not match.
        /// </summary>
        public static bool IsTimeUnit(string unitName)
        {
            var name = GetValueUnitName(unitName);
            return name == "ms" || name == "millisecond" || name == "Seconds" || name == "Minutes" || name == "Hours";
        }
        /// <summary>
        /// Case-insensitive check; unitName must not be null because ToLower is called on it
        /// directly, and the same holds for the three checks below.
        /// </summary>
        public static bool IsMilliSecondUnit(string unitName)
        {
            var name = unitName.ToLower();
            return name == "ms" || name == "millisecond";
        }

        public static bool IsSecondUnit(string unitName)
        {
            var name = unitName.ToLower();
            return name == "s" || name == "seconds";
        }
        public static bool IsMinuteUnit(string unitName)
        {
            var name = unitName.ToLower();
            return name == "m" || name == "minutes";
        }
        public static bool IsHourUnit(string unitName)
        {
            var name = unitName.ToLower();
            return name == "h" || name == "hours";
        }
        /// <summary>
        /// Builds display data for the x range startx1..endx1, reduced so that about
        /// numberOfEntries / reduceFactorCount points are requested. Only plain time signals take
        /// the windowed path, and every other kind returns frame 0 unchanged. Any exception inside
        /// yields null instead of partial data.
        /// </summary>
        public virtual double[][] GetGlobalViewData(int reduceFactorCount, double startx1, double endx1, bool isOrignalRange)
        {
            try
            {
                double[][] values;
                if (this.Type == SignalType.Time &&
                    this.Properties.nvhType != _NVHType.CPB &&
                    this.Properties.nvhType != _NVHType.OverallLevel &&
                    this.Properties.nvhType != _NVHType.OverallLevel1 &&
                    this.Properties.isSLMSignal == false &&
                    this.Properties.isSLMHistogram == false &&
                    this.Properties.isHistogram == false)
                {
                    // Live PA signals with no recording, or whose name contains TACH, give no
                    // global view at all.
                    if (this.Properties.liveSignalType == LiveSignalType.PA && (this.Recording == null || name.Contains("TACH")))
                    {
                        return null;
                    }
                    // Marks ODS NVH ATF XML recordings with a documentation major version of 2 or
                    // more; together with frames under 3 points this enables the cache paths
                    // further down.
                    var is2DataPointODSNVH = (this.Recording is ODSNVHATFXMLRecording) && ((this.Recording as ODSNVHATFXMLRecording).Documentation.DocVersion.Major >= 2);
                    var fs = FrameSize;
                    var fc = FrameCount;
                    var startx = startx1;
                    var endx = endx1;

                    var xstart = sigProperties.xStart;

                    var step = sigProperties.xStep;
                    // A step that is zero or nearly zero is replaced by the sampling period, so a
                    // sampling rate of 1000 gives a step of 0.001.
                    if (!(Math.Abs(step) > 10E-07))
                    {
                        step = 1 / sigProperties.samplingRate;
                    }
                    var unitName = GetUnit(0);
                    // For time x units the stored start is divided by 1000, 3600000 or 60000 for
                    // millisecond, hour and minute units before index arithmetic; second units are
                    // left as they are.
                    if (this.Type == SignalType.Time && IsTimeUnit(unitName))
                    {
                        if (IsMilliSecondUnit(unitName))
                        {
                            xstart /= 1000;
                        }
                        else if (IsHourUnit(unitName))
                        {
                            xstart /= 3600000;
                        }
                        else if (IsMinuteUnit(unitName))
                        {
                            xstart /= 60000;
                        }
                    }
                    // Keeps original endpoints either on request or when the window spans about
                    // one block. For example, blockSize 1024, step 0.001 and a width of 1.023 give
                    // 1023 steps, which is within 2 and so counts.
                    var isOrignalPointCount = isOrignalRange || Math.Abs(Properties.blockSize - (endx - startx) / step) < 2;
                    ulong fsOfStart, fsOfEnd;
                    ulong frameIndexOfStartx;
                    ulong frameIndexOfEndx;
                    ulong numberOfEntries;
                    // With uniform spacing, frame and point indices come straight from arithmetic.
                    // Otherwise frames are scanned point by point.
                    if (IsXstepSame(step))
                    {
                        try
                        {
                            // The start frame is the truncated count of whole frames before
                            // startx, clamped to the last frame. With xstart 0, step 0.001, fs
                            // 1000 and startx 2.5, it is frame 2.
                            if (startx >= xstart)
                                fsOfStart = (ulong)((startx - xstart) / step / fs);
                            else
                                fsOfStart = 0;
                            if (fsOfStart >= fc)
                            {
                                fsOfStart = fc - 1;
                            }
                        }
                        catch (OverflowException)
                        {
                            fsOfStart = 0;
                        }
                        try
                        {
                            if (endx >= xstart)
                                fsOfEnd = (ulong)(Math.Floor((double)(endx - xstart) / step / fs));
                            else
                                fsOfEnd = 0;
                            if (fsOfEnd >= fc)
                            {
                                fsOfEnd = fc - 1;
                            }
                        }
                        catch (OverflowException)
                        {
                            fsOfEnd = 0;
                        }
                        // An inverted window collapses to the end frame so the entry count below
                        // cannot go negative.
                        if (fsOfStart > fsOfEnd)
                        {
                            Trace.WriteLine("warning: frameIndexOfStartx > frameIndexOfEndx");
                            fsOfStart = fsOfEnd;
                        }

                        // Convert.ToUInt64 rounds to the nearest integer rather than truncating.
                        // In the example above, 2500 - 2000 gives point 500 of frame 2, and a
                        // negative offset throws OverflowException and falls back to 0.
                        try
                        {
                            if (startx >= xstart)
                                frameIndexOfStartx = System.Convert.ToUInt64((startx - xstart) / step - (fsOfStart * fs));
                            else
                                frameIndexOfStartx = 0;
                        }
                        catch (OverflowException)
                        {
                            frameIndexOfStartx = 0;
                        }
                        try
                        {
                            if (endx >= xstart)
                                frameIndexOfEndx = System.Convert.ToUInt64((endx - xstart) / step - (fsOfEnd * fs));
                            else
                                frameIndexOfEndx = 0;
                            // The end point is clamped into its frame, since rounding can reach
                            // fs.
                            if (frameIndexOfEndx >= fs)
                                frameIndexOfEndx = fs - 1;
                        }
                        catch (OverflowException)
                        {
                            frameIndexOfEndx = 0;
                        }

                        // Within one frame, the count is inclusive of both ends. If both indices
                        // are 0, the count becomes the entire signal, fs × fc points.
                        if (fsOfStart == fsOfEnd)
                        {
                            numberOfEntries = (ulong)(frameIndexOfEndx - frameIndexOfStartx + 1);
                            if (frameIndexOfEndx == frameIndexOfStartx && frameIndexOfEndx == 0)
                            {
                                numberOfEntries = fs * fc;
                                Trace.WriteLine("change real point count");
                            }
                        }
                        else
                        {
                            // Counts the start frame tail, whole middle frames and the end frame
                            // head. With fs 1000, start 2/500 and end 4/99: 1000 + 500 + 100 =
                            // 1600.
                            numberOfEntries = (ulong)((fsOfEnd - fsOfStart - 1) * fs + (fs - frameIndexOfStartx) + frameIndexOfEndx + 1);
                        }
                        // ulong arithmetic cannot go below zero, so this only catches a zero
                        // count.
                        if (numberOfEntries < 1)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        // Non-uniform spacing: indices come from scanning the actual x values in
                        // every frame.
                        Tuple<ulong, ulong> startIndex = GetFrameAndPointIndex(startx1);
                        Tuple<ulong, ulong> endIndex = GetFrameAndPointIndex(endx1);
                        if (startIndex != null)
                        {
                            fsOfStart = startIndex.Item1;
                            frameIndexOfStartx = (ulong)startIndex.Item2;
                            //Include the first data in orignal data because the start range is not the same as display range
                            if (frameIndexOfStartx != 0)
                                frameIndexOfStartx -= 1;
                        }
                        else
                        {
                            // An unresolved start falls back to the first point of frame 0.
                            fsOfStart = fsOfEnd = 0;
                            frameIndexOfStartx = fsOfEnd;
                        }
                        if (endIndex != null)
                        {
                            fsOfEnd = endIndex.Item1;
                            frameIndexOfEndx = (ulong)endIndex.Item2;
                        }
                        else
                        {
                            // An unresolved end falls back to the last point of the last frame, so
                            // the copy runs to the end of the data.
                            fsOfEnd = fc - 1;
                            frameIndexOfEndx = fs - 1;
                        }
                        if (fsOfStart == fsOfEnd)
                        {
                            numberOfEntries = (ulong)(frameIndexOfEndx - frameIndexOfStartx + 1);
                        }
                        else
                        {
                            numberOfEntries = (ulong)((fsOfEnd - fsOfStart - 1) * fs + (fs - frameIndexOfStartx) + frameIndexOfEndx + 1);
                        }
                    }
                    //reset the x range value.
                    startx = startx1;
                    endx = endx1;

                    // Points per output bucket; 1,000,000 entries with a reduceFactorCount of 1000
                    // gives 1000.
                    double requestDataCount = (double)numberOfEntries / (double)reduceFactorCount;
                    double[][] rawdata = new double[2][];
                    bool isCached = false;
                    if ((requestDataCount > 1 || (fs < 3 && is2DataPointODSNVH)) && minmaxDataCache != null)
                    {
                        int[] cacheFrameKeyList = new int[minmaxDataCache.Keys.Count];
                        int keyIndex = 0;
                        int cachedMinMaxKey = 0;
                        foreach (var newKey in minmaxDataCache.Keys)
                        {
                            cacheFrameKeyList[keyIndex++] = newKey;
                        }
                        // Keys are sorted ascending, so the first key not above requestDataCount
                        // is the smallest key. With keys {10, 100, 1000} and a request of 500, key
                        // 10 is used. If even the smallest key exceeds the request, the key stays
                        // 0.
                        Array.Sort(cacheFrameKeyList);
                        foreach (var newKey in cacheFrameKeyList)
                        {
                            if (requestDataCount >= newKey)
                            {
                                cachedMinMaxKey = newKey;
                                break;
                            }
                        }

                        // Key 0 reaches the extractor only in the two-point ODS NVH case.
                        if (cachedMinMaxKey != 0 || (fs < 3 && is2DataPointODSNVH))
                        {
                            double[][] cachedValues = globalDataExtractor.GetExtractResult(cachedMinMaxKey);
                            if (cachedValues != null)
                            {
                                // Cached y values are handed to ScaleFrameData with the signal's
                                // scale factor before any copying, so every cache branch below
                                // works on that output.
                                CommonRecordingReader.ScaleFrameData(cachedValues[1], this.Properties.scaleFactor, 0.0, false);
                                if (!isOrignalPointCount)
                                {
                                    int firstIndex, endIndex;
                                    firstIndex = endIndex = 0;
                                    // Counts cached x values below startx and below endx. The
                                    // half-open range [firstIndex, endIndex) is the part that gets
                                    // copied. With startx=2, endx=5 and x={1,2,3,4,5,6},
                                    // firstIndex=1, endIndex=4 and length=3.
                                    foreach (var xValue in cachedValues[0])
                                    {
                                        if (xValue < startx)
                                        {
                                            firstIndex++;
                                        }
                                        if (xValue < endx)
                                        {
                                            endIndex++;
                                        }
                                    }
                                    var length = endIndex - firstIndex;
                                    if (length <= 0)
                                    {
                                        return null;
                                    }
                                    rawdata[0] = new double[length];
                                    rawdata[1] = new double[length];

                                    Array.Copy(cachedValues[0], firstIndex, rawdata[0], 0, length);
                                    Array.Copy(cachedValues[1], firstIndex, rawdata[1], 0, length);
                                    // Arrays over 10485760 elements trigger a full collection once
                                    // the reference is dropped; the same pattern recurs below
                                    // after each large copy.
                                    var isLargeData = cachedValues[0].LongLength > 10485760;
                                    cachedValues = null;
                                    if (isLargeData)
                                        GC.Collect();
                                }
                                else if (fs < 3 && is2DataPointODSNVH)
                                {
                                    int firstIndex, endIndex;
                                    firstIndex = endIndex = 0;
                                    int length = 0;
                                    double prevValue = Double.NaN;
                                    foreach (var xValue in cachedValues[0])
                                    {
                                        if (xValue < startx)
                                        {
                                            firstIndex++;
                                        }
                                        if (xValue <= endx)
                                        {
                                            endIndex++;
                                        }
                                        // In the two-point-per-frame format, each x value can
                                        // appear twice in a row. Only the first point of each run
                                        // of equal x values inside [startx, endx] is kept,
                                        // and the length is counted the same way in both passes so
                                        // the arrays match exactly.
                                        if (xValue >= startx && xValue <= endx)
                                        {
                                            if (prevValue != xValue)
                                            {
                                                length++;
                                                prevValue = xValue;
                                            }
                                        }
                                    }
                                    if (length <= 0)
                                    {
                                        return null;
                                    }

                                    int plot2Index = 0;
                                    rawdata[0] = new double[length];
                                    rawdata[1] = new double[length];
                                    prevValue = Double.NaN;
                                    // Runs over the same index span and applies the same rule as
                                    // the counting pass, so plot2Index ends exactly at length.
                                    for (int i = firstIndex; i < endIndex; i++)
                                    {
                                        if (cachedValues[0][i] >= startx && cachedValues[0][i] <= endx)
                                        {
                                            if (prevValue != cachedValues[0][i])
                                            {
                                                rawdata[0][plot2Index] = cachedValues[0][i];
                                                rawdata[1][plot2Index++] = cachedValues[1][i];
                                                prevValue = cachedValues[0][i];
                                            }
                                        }
                                    }
                                    var isLargeData = cachedValues[0].LongLength > 10485760;
                                    cachedValues = null;
                                    if (isLargeData)
                                        GC.Collect();
                                }
                                else
                                {
                                    // Endpoint-preserving requests take the whole cached result
                                    // with no range trimming.
                                    rawdata = cachedValues;
                                }
                                isCached = true;
                            }
                        }
                    }
                    // No usable cache: points are copied from frames over the computed index span.
                    if (!isCached)
                    {
                        if (numberOfEntries != 0)
                        {
                            bool hasInsufficientMemory = false;
                            MemoryFailPoint failpoint = null;
                            try
                            {
                                // Estimates megabytes for two arrays of 8-byte doubles. 10,000,000
                                // entries need 160,000,000 bytes, which is 152 MB; under 1 MB no
                                // check is made.
                                int memoryToBeExpected = Convert.ToInt32(numberOfEntries * 2 * 8 / 1024 / 1024);
                                if (memoryToBeExpected > 0)
                                {
                                    failpoint = new MemoryFailPoint(memoryToBeExpected);
                                }
                            }
                            catch (InsufficientMemoryException)
                            {
                                hasInsufficientMemory = true;
                            }
                            // If the memory check fails, only fs-sized arrays are allocated, and
                            // only the start frame's tail is copied into them. Any slots after
                            // that tail stay zero.
                            if (hasInsufficientMemory)
                            {
                                rawdata[0] = rawdata[1] = null;
                                if (numberOfEntries > 10485760)
                                    GC.Collect();
                                rawdata[0] = new double[fs];
                                rawdata[1] = new double[fs];
                            }
                            else
                            {
                                rawdata[0] = new double[numberOfEntries];
                                rawdata[1] = new double[numberOfEntries];
                            }
                            double[][] tempFrameData = null;
                            if (hasInsufficientMemory)
                            {
                                tempFrameData = OnFrameDataRequired((int)fsOfStart);
                                if (tempFrameData == null)
                                {
                                    tempFrameData = Recording.GetSignalFrame(this, (int)fsOfStart);
                                }
                                if (tempFrameData != null)
                                {
                                    checked
                                    {
                                        Array.Copy(tempFrameData[0], (long)frameIndexOfStartx, rawdata[0], 0, (long)(fs - frameIndexOfStartx));
                                        Array.Copy(tempFrameData[1], (long)frameIndexOfStartx, rawdata[1], 0, (long)(fs - frameIndexOfStartx));
                                    }
                                    var isLargeFrame = tempFrameData[0].LongLength > 10485760;
                                    tempFrameData = null;
                                    if (isLargeFrame)
                                        GC.Collect();
                                }
                            }
                            else
                            {
                                if (fsOfStart == fsOfEnd)
                                {
                                    tempFrameData = OnFrameDataRequired((int)fsOfStart);
                                    if (tempFrameData == null && Recording != null)
                                    {

                                        tempFrameData = Recording.GetSignalFrame(this, (int)fsOfStart);
                                    }
                                    if (tempFrameData != null)
                                    {
                                        // The count is clamped so the copy cannot read past the
                                        // loaded frame, which may hold fewer points than fs.
                                        if (numberOfEntries > (ulong)(tempFrameData[0].Length - (int)frameIndexOfStartx))
                                        {
                                            numberOfEntries = (ulong)tempFrameData[0].Length - frameIndexOfStartx;
                                        }
                                        if (numberOfEntries != 0)
                                        {
                                            checked
                                            {
                                                Array.Copy(tempFrameData[0], (long)frameIndexOfStartx, rawdata[0], 0, (long)numberOfEntries);
                                            }
                                            checked
                                            {
                                                Array.Copy(tempFrameData[1], (long)frameIndexOfStartx, rawdata[1], 0, (long)numberOfEntries);
                                            }
                                            var isLargeFrame = tempFrameData[0].LongLength > 10485760;
                                            tempFrameData = null;
                                            if (isLargeFrame)
                                                GC.Collect();
                                        }
                                    }
                                }
                                else
                                {
                                    // pnfPosition is the write cursor into rawdata and, at the
                                    // end, the number of points actually written.
                                    long pnfPosition = 0;
                                    tempFrameData = OnFrameDataRequired((int)fsOfStart);
                                    if (tempFrameData == null)
                                    {
                                        tempFrameData = Recording.GetSignalFrame(this, (int)fsOfStart);
                                    }
                                    if (tempFrameData != null)
                                    {
                                        checked
                                        {
                                            Array.Copy(tempFrameData[0], (long)frameIndexOfStartx, rawdata[0], pnfPosition, (long)fs - (long)frameIndexOfStartx);
                                        }

                                        checked
                                        {
                                            Array.Copy(tempFrameData[1], (long)frameIndexOfStartx, rawdata[1], pnfPosition, (long)fs - (long)frameIndexOfStartx);
                                        }
                                        var isLargeFrame = tempFrameData[0].LongLength > 10485760;
                                        tempFrameData = null;
                                        if (isLargeFrame)
                                            GC.Collect();
                                        pnfPosition += ((long)fs - (long)frameIndexOfStartx);
                                        tempFrameData = null;

                                        // Three-dimensional data, and two-dimensional data with a
                                        // set recording type, load middle frames one at a time.
                                        // Other signals fetch all middle frames as one block,
                                        // which may hold a different number of points.
                                        if (Dimension == 3 || (Dimension == 2 && this.Recording.RecordingProperty.RecordingType != default(RecordingType)))
                                        {
                                            for (ulong i = fsOfStart + 1; i < fsOfEnd; i++)
                                            {
                                                tempFrameData = OnFrameDataRequired((int)i);
                                                if (tempFrameData == null)
                                                {
                                                    tempFrameData = Recording.GetSignalFrame(this, (int)i);
                                                }
                                                if (tempFrameData != null)
                                                {
                                                    Array.Copy(tempFrameData[0], 0, rawdata[0], pnfPosition, (long)fs);
                                                    Array.Copy(tempFrameData[1], 0, rawdata[1], pnfPosition, (long)fs);
                                                    isLargeFrame = tempFrameData[0].LongLength > 10485760;
                                                    tempFrameData = null;
                                                    if (isLargeFrame)
                                                        GC.Collect();
                                                    pnfPosition += (long)fs;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The block request covers frames strictly between
                                            // start and end, so adjacent start and end frames skip
                                            // it.
                                            if (fsOfStart < fsOfEnd - 1)
                                            {
                                                tempFrameData = OnFramesDataRequired((int)(fsOfStart + 1), (int)(fsOfEnd - 1));
                                                if (tempFrameData == null)
                                                {
                                                    tempFrameData = Recording.GetSignalFrame(this, (int)(fsOfStart + 1), (int)(fsOfEnd - 1));
                                                }
                                                if (tempFrameData != null && tempFrameData[0].Length != 0)
                                                {
                                                    int length = tempFrameData[0].Length;

                                                    Array.Copy(tempFrameData[0], 0, rawdata[0], pnfPosition, length);
                                                    Array.Copy(tempFrameData[1], 0, rawdata[1], pnfPosition, length);
                                                    isLargeFrame = tempFrameData[0].LongLength > 10485760;
                                                    tempFrameData = null;
                                                    if (isLargeFrame)
                                                        GC.Collect();
                                                    pnfPosition += length;
                                                }
                                            }
                                        }

                                        tempFrameData = OnFrameDataRequired((int)fsOfEnd);
                                        if (tempFrameData == null)
                                        {
                                            tempFrameData = Recording.GetSignalFrame(this, (int)fsOfEnd);
                                        }
                                        if (tempFrameData != null)
                                        {
                                            var sourceDataRemainingCount = tempFrameData[0].Length;
                                            // The end frame contributes its head up to
                                            // frameIndexOfEndx inclusive, limited to the points
                                            // the frame actually has.
                                            var length = (long)frameIndexOfEndx + 1;
                                            if (sourceDataRemainingCount < length)
                                                length = sourceDataRemainingCount;
                                            Array.Copy(tempFrameData[0], 0, rawdata[0], pnfPosition, (long)length);
                                            if (tempFrameData[1] != null)
                                                Array.Copy(tempFrameData[1], 0, rawdata[1], pnfPosition, (long)length);
                                            isLargeFrame = tempFrameData[0].LongLength > 10485760;
                                            tempFrameData = null;
                                            if (isLargeFrame)
                                                GC.Collect();
                                            pnfPosition += length;
                                        }

                                        // The peak and valley are filled only while both still
                                        // hold their sentinel extremes, i.e. on the first
                                        // multi-frame load, from the y values copied in this call.
                                        if (Properties.yPeak == Double.MinValue && Properties.yValley == Double.MaxValue)
                                        {
                                            double[] tempVal = new double[rawdata[1].Length];
                                            rawdata[1].CopyTo(tempVal, 0);

                                            var tempPeak = Properties.yPeak;
                                            var tempValley = Properties.yValley;

                                            foreach (var val in tempVal)
                                            {
                                                if (val > tempPeak)
                                                {
                                                    tempPeak = val;
                                                }
                                                if (val < tempValley)
                                                {
                                                    tempValley = val;
                                                }
                                            }

                                            Properties.yPeak = tempPeak;
                                            Properties.yValley = tempValley;
                                        }
                                        // Missing or shorter frames leave the cursor short of the
                                        // planned count, so the arrays are cut to the points
                                        // actually written.
                                        if (pnfPosition != (long)numberOfEntries)
                                        {
                                            double[][] tempRawData = new double[2][];
                                            tempRawData[0] = new double[pnfPosition];
                                            tempRawData[1] = new double[pnfPosition];
                                            Array.Copy(rawdata[0], 0, tempRawData[0], 0, pnfPosition);
                                            Array.Copy(rawdata[1], 0, tempRawData[1], 0, pnfPosition);
                                            isLargeFrame = rawdata[0].LongLength > 10485760;
                                            rawdata = null;
                                            if (isLargeFrame)
                                                GC.Collect();
                                            rawdata = tempRawData;
                                        }
                                        tempFrameData = null;
                                    }
                                }
                            }

                        }
                    }
                    double xStart = 0;
                    double yStart = 0;
                    double xEnd = 0;
                    double yEnd = 0;
                    // The first and last raw points are saved before reduction so the plot can
                    // still show the exact range ends afterwards.
                    if (isOrignalPointCount && rawdata[0].Length > 2)
                    {
                        var rawDataLength = rawdata[0].Length;
                        xStart = rawdata[0][0];
                        yStart = rawdata[1][0];
                        xEnd = rawdata[0][rawDataLength - 1];
                        yEnd = rawdata[1][rawDataLength - 1];
                    }
                    //too long, extract again.
                    long prevLength = 0;
                    // Reduces repeatedly until the data fits the display limit, stopping if a pass
                    // no longer shrinks it.
                    while (rawdata != null && rawdata[0].Length > MinMaxExtractor.MaxDisplayCount)
                    {
                        prevLength = rawdata[0].Length;
                        if (internalExtractor == null)
                        {
                            internalExtractor = new MinMaxExtractor();
                        }
                        rawdata = internalExtractor.InternalExtract(rawdata, -1);
                        if (prevLength == rawdata[0].Length)
                        {
                            break;
                        }
                    }
                    // Puts the saved endpoints back around the reduced data, adding two points,
                    // unless x values are explicit.
                    if (isOrignalPointCount && !Properties.isXDataExplicit)
                    {
                        long length = rawdata[0].Length + 2;
                        double[][] newrawdata = new double[2][];
                        newrawdata[0] = new double[length];
                        newrawdata[1] = new double[length];
                        newrawdata[0][0] = xStart;
                        newrawdata[1][0] = yStart;
                        newrawdata[0][length - 1] = xEnd;
                        newrawdata[1][length - 1] = yEnd;
                        Array.Copy(rawdata[0], 0, newrawdata[0], 1, length - 2);
                        Array.Copy(rawdata[1], 0, newrawdata[1], 1, length - 2);
                        var isLargeData = rawdata[0].LongLength > 10485760;
                        rawdata = null;
                        if (isLargeData)
                            GC.Collect();
                        rawdata = newrawdata;
                    }

                    // Counts trailing points whose x equals the first x within 1e-6. These are
                    // dropped, so x = {0, 1, 2, 0, 0} keeps 3 points. If every x is equal, the
                    // arrays become empty.
                    int pointCount = rawdata[0].Length;
                    var valueOfFirstX = rawdata[0][0];
                    int lastPointCount = 0;
                    while (!(--pointCount < 0))
                    {
                        if (Math.Abs(valueOfFirstX - rawdata[0][pointCount]) < 10E-07)
                        {
                            lastPointCount++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (lastPointCount > 0)
                    {
                        double[][] newrawdata = new double[2][];
                        newrawdata[0] = new double[rawdata[0].Length - lastPointCount];
                        Array.Copy(rawdata[0], newrawdata[0], newrawdata[0].Length);

                        newrawdata[1] = new double[rawdata[1].Length - lastPointCount];
                        Array.Copy(rawdata[1], newrawdata[1], newrawdata[1].Length);
                        var isLargeData = rawdata[0].LongLength > 10485760;
                        rawdata = null;
                        if (isLargeData)
                            GC.Collect();
                        rawdata = newrawdata;
                    }
                    // Signal-specific data settings are applied to the final arrays only, after
                    // all trimming and reduction.
                    ApplyDataSettings(rawdata);

                    values = rawdata;
                }
                else
                {
                    // Non-windowed signal types return their first frame as-is.
                    values = GetFrame(0);
                }
                return values;
            }
            catch (Exception)
            {

            }
            return null;
        }
    }
}
