/*
 * Turns a signal's samples into display data and display text. For time signals it picks rows from
 * a min/max reduced copy for a requested x range, and for block signals it serves and caches
 * reduced data keyed by reduce factor. It also builds the unit and axis-label strings shown with a
 * signal. MinMaxExtract starts a MinMaxExtractor whose completion callback fills minmaxDataCache
 * and globalDataExtractor, and GetMinMaxExtractData reads both fields, so it returns null while
 * minmaxDataCache is null. The block-signal path creates minmaxDataCache itself, and once that
 * dictionary exists MinMaxExtract starts no extraction. Unit text flows from GetDisplayUnit
 * through RemoveParenthesisInRatioExpression and FindAdjacentCommonUnit, while the two
 * FormatVDCLabel methods combine GetUnit, the integration mode and the display format.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;


namespace EDM.Recording
{
    using EDM.RecordingInterface;
    using Common;

    /// <summary>
    /// Define the signal class, use for process the signal data.
    /// </summary>
    public abstract partial class CommonSignal : ISignal, IDisplayName, IAnnotatable, IDisposable
    {
        /// <summary>
        /// generate the min max extracted data of a signal.
        /// </summary>
        /// <param name="startx1">double, the start time of the data</param>
        /// <param name="endx1">double, the end time of the data</param>
        /// <returns>double array array, a two dimension array, include x and y</returns>
        public virtual double[][] GetMinMaxExtractData(double startx1, double endx1)
        {
            // An empty range, with start equal to end, yields null before any other work, so
            // callers must treat null as no data.
            if (startx1 == endx1) return null;
            // Only ODSNVHATFXMLRecording recordings whose documentation major version is at least
            // 2 qualify; every other recording falls through to the final null.
            bool is2DataPointODSNVH = (this.Recording is ODSNVHATFXMLRecording &&
                ((this.Recording as ODSNVHATFXMLRecording).Documentation.DocVersion.Major >= 2));
            // The reduced path runs only for time signals that are not block signals and whose
            // FrameSize is 1 or 2; all other cases return null from the else branch.
            if ((this.Type == SignalType.Time) && (Properties.nvhType != _NVHType.BlockSignal) && (FrameSize == 1 || FrameSize == 2) && is2DataPointODSNVH)
            {
                int i, j, m, n;
                ulong dimCount;
                // FrameSize is used as samples per frame and FrameCount as the frame count, so
                // sample index k lies in frame k / reduceFactor at offset k % reduceFactor.
                int reduceFactor = (int)FrameSize;
                int fc = (int)FrameCount;
                double startx = startx1;
                double endx = endx1;
                double dpChannelStart = sigProperties.xStart;
                double dpChannelStep = sigProperties.xStep;
                {
                    // A step whose magnitude is at most 1e-6, or that is NaN (the negated
                    // comparison is true for NaN), is replaced by the sampling period 1 /
                    // samplingRate.
                    if (!(Math.Abs(dpChannelStep) > 1e-6))
                    {
                        dpChannelStep = 1.0 / sigProperties.samplingRate;
                    }
                }
                bool bEqu1 = Math.Abs(Properties.blockSize - (endx - startx) / dpChannelStep) < 2.0;
                {
                    // i and m are the frames holding the first and last requested samples, clamped
                    // into 0..fc-1; a negative m is set to fc - 1.
                    i = (int)((startx - dpChannelStart) / dpChannelStep / reduceFactor);
                    m = (int)((endx - dpChannelStart) / dpChannelStep / reduceFactor);
                    if (i < 0) i = 0;
                    if (!(i < fc)) i = fc - 1;
                    if (!(m < fc))
                        m = fc - 1;
                    if (m < 0) m = (fc - 1);

                    // j and n are the sample offsets inside frames i and m; n is capped at
                    // reduceFactor - 1 so it stays inside its frame.
                    j = (int)((startx - dpChannelStart) / dpChannelStep - i * reduceFactor);
                    n = (int)((endx - dpChannelStart) / dpChannelStep - m * reduceFactor);
                    if (j < 0) j = 0;
                    if (n < 0) n = 0;
                    if (!(n < reduceFactor)) n = reduceFactor - 1;

                    // dimCount counts samples from (i, j) to (m, n) inclusive. Example with
                    // reduceFactor 2, xStart 0, step 0.5, startx 1.0, endx 4.0 and at least 5
                    // frames: samples 2 and 8 give i 1, j 0, m 4, n 0, so dimCount = (4-1-1)*2 +
                    // (2-0) + 0 + 1 = 7, matching samples 2 through 8.
                    if (i == m)
                    {
                        dimCount = (ulong)(n - j + 1);
                    }
                    else
                    {
                        dimCount = (ulong)(m - i - 1) * (ulong)reduceFactor + (ulong)(reduceFactor - j) + (ulong)n + 1;
                    }

                    // A zero count means there is nothing to draw.
                    if (dimCount < 1) return null;
                }

                startx = startx1;
                endx = endx1;
                // The sample count is the ratio that is compared against the reduce-factor keys of
                // the cache.
                double reducedBlockDataRatio = (double)dimCount;
                double[][] dataItemExtractResult = new double[2][];

                // Without a cache, both result rows stay null and the check after this block
                // returns null.
                if (minmaxDataCache != null)
                {
                    int[] keys = new int[minmaxDataCache.Keys.Count];
                    int keyIndex = 0;
                    int smallestFittingKey = 0;
                    foreach (int key in minmaxDataCache.Keys)
                    {
                        keys[keyIndex++] = key;
                    }
                    // Keys are sorted ascending, so the loop picks the smallest key when it does
                    // not exceed the sample count, and otherwise leaves 0. Example: keys 4, 16 and
                    // 64 with a count of 7 pick 4, while a count of 2 matches none and passes 0.
                    Array.Sort(keys);
                    foreach (int key in keys)
                    {
                        if (reducedBlockDataRatio >= key)
                        {
                            smallestFittingKey = key;
                            break;
                        }
                    }

                    // The keys come from minmaxDataCache but the rows come from
                    // globalDataExtractor, and mme_ExtractingProgressChanged sets both together.
                    // Row 0 holds x values and row 1 the matching y values.
                    double[][] extractData = globalDataExtractor.GetExtractResult(smallestFittingKey);
                    if (extractData != null)
                    {
                        int cnt, index;
                        cnt = index = 0;
                        int countValid = 0;
                        // prevX starts as NaN, which never equals any x, so the first in-range x
                        // is always counted.
                        double prevX = double.NaN;

                        // First pass: cnt counts x values below startx and index counts x values
                        // not above endx. This assumes extractData[0] is ascending, so [cnt, index) is
                        // the slice inside the range.
                        foreach (double x in extractData[0])
                        {
                            if (x < startx) cnt++;//start
                            if (x <= endx) index++;//end

                            if (startx == endx)
                            {
                                if (x > startx && prevX < startx)
                                {
                                    //取上一点
                                    if ((startx - prevX) < (x - startx))
                                        cnt--;
                                    index = cnt + 1;
                                    countValid++;
                                    break;
                                }
                                else
                                {
                                    prevX = x;
                                }
                            }
                            else if (x >= startx && x <= endx && prevX != x)
                            {
                                // countValid counts in-range x values that differ from the
                                // previously counted one, so a run of equal x counts once; the
                                // copy loop applies the same rule, which sizes the output exactly.
                                countValid++;
                                prevX = x;
                            }
                        }

                        // No x inside the range returns null.
                        if (countValid <= 0)
                            return null;

                        int pIndex = 0;
                        dataItemExtractResult[0] = new double[countValid];
                        dataItemExtractResult[1] = new double[countValid];
                        // prevX is reset so that the copy loop starts its duplicate check afresh.
                        prevX = double.NaN;

                        // Points with x exactly equal to endx are counted above and fall inside
                        // [cnt, index), so every counted slot is filled.
                        for (int i1 = cnt; i1 < index; i1++)
                        {
                            // For consecutive equal x values, only the first y is kept and the
                            // later points are dropped.
                            if (prevX != extractData[0][i1])
                            {
                                dataItemExtractResult[0][pIndex] = extractData[0][i1];
                                dataItemExtractResult[1][pIndex++] = extractData[1][i1];
                                prevX = extractData[0][i1];
                            }
                        }

                        // The local reference is dropped and a collection is forced only when the
                        // source row is longer than 10485760 values; shorter rows are left to
                        // normal collection.
                        bool lTooLong = extractData[0].Length > 10485760;
                        extractData = null;
                        if (lTooLong)
                            GC.Collect();
                    }
                }

                // Reached with null rows when no cache existed or GetExtractResult returned null.
                if (dataItemExtractResult[0] == null || dataItemExtractResult[1] == null) return null;

                //去重复增加数据
                int lengthOfX = dataItemExtractResult[0].Length;
                // The loop scans backwards from the end of the x row and counts values equal to
                // the first x within 1e-6, stopping at the first one that differs; a one-point
                // result is skipped. Example: x of 0, 1, 2, 0, 0 counts 2 and keeps 0, 1, 2. If
                // every x equals the first, index 0 is counted too and the trimmed rows are empty.
                double valueOfFirstX = dataItemExtractResult[0][0];
                int countSameValueX = 0;
                while (--lengthOfX >= 0 && dataItemExtractResult[0].Length > 1)
                {
                    if (Math.Abs(valueOfFirstX - dataItemExtractResult[0][lengthOfX]) < (1e-6))
                    {
                        countSameValueX++;
                    }
                    else
                    {

                        break;
                    }
                }

                // Both rows are shortened by the same count, which keeps x and y paired, and
                // Array.Copy takes the leading elements.
                if (countSameValueX > 0)
                {
                    double[][] extractResultWithoutDuplicateX = new double[2][];
                    extractResultWithoutDuplicateX[0] = new double[dataItemExtractResult[0].Length - countSameValueX];
                    Array.Copy(dataItemExtractResult[0], extractResultWithoutDuplicateX[0], extractResultWithoutDuplicateX[0].Length);
                    extractResultWithoutDuplicateX[1] = new double[dataItemExtractResult[1].Length - countSameValueX];
                    Array.Copy(dataItemExtractResult[1], extractResultWithoutDuplicateX[1], extractResultWithoutDuplicateX[1].Length);

                    // The untrimmed result gets the same large-array collection before it is
                    // replaced.
                    bool lTooLong = dataItemExtractResult[0].Length > 10485760;
                    dataItemExtractResult = null;
                    if (lTooLong)
                        GC.Collect();
                    dataItemExtractResult = extractResultWithoutDuplicateX;
                }

                return dataItemExtractResult;
            }
            else
                return null;
        }

        /// <summary>
        /// Generate the global view original signal data of the block signal.
        /// </summary>        
        /// <param name="reduceFactorCount">to which extent the original signal data is reduced, this parameter is used for check out whether there is any cache data.</param>
        /// <param name="startx">double, the start time of the data</param>
        /// <param name="endx">double, the end time of the data</param>
        /// <param name="usingCacheData">bool, whether using the cached data.</param>
        /// <returns>double array array, a two dimension array, include x and y</returns>
        public double[][] Get3DBlockSignalGlobalViewData(int reduceFactorCount, double startx, double endx, bool usingCacheData)
        {
            // Only time block signals are handled; anything else returns null.
            if (this.Type == SignalType.Time && this.Properties.NvhType == _NVHType.BlockSignal)
            {
                double[][] blockSignalResult = null;
                // The extractor is built with the given reduce factor, 4096 and threading off, and
                // here it only cuts ranges or extracts a range directly.
                MinMaxExtractor mme = new MinMaxExtractor(this, reduceFactorCount, 4096, false);

                // With cache use, the full reduced result is fetched or built by
                // Cache3DSignalExtrationResult and then cut to startx..endx. Without it, only the
                // requested range is reduced and nothing is cached.
                if (usingCacheData)
                {
                    blockSignalResult = Cache3DSignalExtrationResult(reduceFactorCount);
                    blockSignalResult = mme.CutDataWithRange(blockSignalResult, startx, endx);
                }
                else
                {
                    blockSignalResult = mme.Get3DBlockSignaExtractResult(startx, endx);
                }
                // ApplyDataSettings runs on whichever result was produced, after any range
                // cutting.
                ApplyDataSettings(blockSignalResult);
                return blockSignalResult;
            }
            else
                return null;
        }

        /// <summary>
        /// Generate the global view original signal data of the block signal.
        /// </summary>
        /// <param name="reduceFactorCount">to which extent the original signal data is reduced, this parameter is used for check out whether there is any cache data.</param>
        /// <returns>double array array, a two dimension array, include x and y</returns>
        public double[][] Get3DBlockSignalGlobalViewData(int reduceFactorCount)
        {
            // Uses the same signal-type gate as the ranged overload, but returns the whole cached
            // result without cutting it to a range.
            if (this.Type == SignalType.Time && this.Properties.NvhType == _NVHType.BlockSignal)
            {
                //对一个minmaxblockminmax从缓存中取
                double[][] blockSignalResult = Cache3DSignalExtrationResult(reduceFactorCount);

                // The result is a shallow clone of a cache entry, so its x and y arrays are the
                // ones stored in minmaxDataCache, and later cache hits see whatever
                // ApplyDataSettings does to them.
                ApplyDataSettings(blockSignalResult);
                return blockSignalResult;
            }
            else
                return null;
        }

        /// <summary>
        /// Cache the extract BlockSignal's minmax result.
        /// </summary>
        /// <param name="reduceFactorCount">int, the time of reduce.</param>
        /// <returns>double array array, the the extract minmax result.</returns>
        private double[][] Cache3DSignalExtrationResult(int reduceFactorCount)
        {
            // The dictionary is created lazily. Once it exists, MinMaxExtract treats the signal as
            // already extracted and returns without starting an extractor.
            if (minmaxDataCache == null)
            {
                minmaxDataCache = new Dictionary<int, double[][]>();
            }
            double[][] result;
            // A hit returns Array.Clone of the stored double[][], which copies only the outer
            // array; the inner x and y arrays stay shared with the cache.
            if (minmaxDataCache.TryGetValue(reduceFactorCount, out result))
            {
                result = result.Clone() as double[][];
            }
            else
            {
                // A miss runs a full-signal block extraction for this reduce factor and stores a
                // clone, so each distinct factor is extracted once per dictionary. Replacing
                // elements of the returned outer array does not change the entry.
                MinMaxExtractor mme = new MinMaxExtractor(this, reduceFactorCount, 4096, false);
                result = mme.Get3DBlockSignaExtractResult();
                minmaxDataCache[reduceFactorCount] = result.Clone() as double[][];
            }
            return result;
        }

        /// <summary>
        /// Extract the signal data with the given averaging level, the level is defined by the reduceFactorCount parameter.
        /// </summary>
        /// <param name="reduceFactorCount">int, the time of reduce.</param>
        /// <param name="minReduceCount">int, the minimum reduce time, this value is used to determine whether to extract the data, small value will increase time.</param>
        /// <param name="bThread">bool, whether using thread to extract the data.</param>
        /// <returns>bool, true or false to indicate extracting success.</returns>
        public virtual bool MinMaxExtract(int reduceFactorCount, int minReduceCount, bool bThread)
        {
            // Every path returns true, so the return value does not report whether an extraction
            // ran or succeeded.
            if (this.Type == SignalType.Time)
            {
                // SLM histograms and SLM signals are never reduced.
                if (Properties.isSLMHistogram || Properties.isSLMSignal)
                {
                    return true;
                }
                else if (this.minmaxDataCache != null)
                {
                    // An existing cache stops a second extraction, whether it came from a
                    // completed extraction or from the block-signal path.
                    return true;
                }
                else
                {
                    // Completion is reported through ExtractingProgressChanged; only that handler
                    // fills the cache fields, not the return of this method.
                    MinMaxExtractor mme = new MinMaxExtractor(this, reduceFactorCount, minReduceCount, bThread);
                    mme.ExtractingProgressChanged += new ExtractingProgressChangedHandler(mme_ExtractingProgressChanged);
                    mme.Extracting();
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Extract the signal data with the given averaging level, the level is defined by the reduceFactorCount parameter.
        /// </summary>
        /// <param name="reduceFactorCount">int, the time of reduce.</param>
        /// <param name="minReduceCount">int, the minimum reduce time, this value is used to determine whether to extract the data, small value will increase time.</param>
        /// <param name="bThread">bool, whether using thread to extract the data.</param>
        /// <param name="method">EventHandler, the method which used for notify the signal extracting progress.</param>
        /// <returns>bool, true or false to indicate extracting success.</returns>
        public virtual bool MinMaxExtract(int reduceFactorCount, int minReduceCount, bool bThread, EventHandler method = null )
        {
            // Works like the three-argument overload but can attach a progress handler. A call
            // with only three arguments binds to the other overload, because C# prefers the
            // candidate that needs no default arguments, so method is used only when passed
            // explicitly.
            if (this.Type == SignalType.Time)
            {
                if (Properties.isSLMHistogram || Properties.isSLMSignal)
                {
                    return true;
                }
                else if (this.minmaxDataCache != null)
                {
                    return true;
                }
                else
                {
                    MinMaxExtractor mme = new MinMaxExtractor(this, reduceFactorCount, minReduceCount, bThread);
                    if (method != null)
                    {
                        // Removing before adding leaves the handler attached exactly once, even if
                        // it was already subscribed.
                        mme.ExtractProgressHandler -= method;
                        mme.ExtractProgressHandler += method;
                    }
                    mme.ExtractingProgressChanged += new ExtractingProgressChangedHandler(mme_ExtractingProgressChanged);
                    mme.Extracting();
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        // at the end of the extraction, when all is done, store the extractingResult in the minmaxDataCache
        void mme_ExtractingProgressChanged(IMinMaxExtractor extractor)
        {
            // Steps other than CompleteExtract are ignored. Keeping the extractor as
            // globalDataExtractor matters because GetMinMaxExtractData reads its rows from it and
            // takes only the keys from minmaxDataCache; a later completion replaces both fields.
            if (extractor.Step == ExtractStep.CompleteExtract)
            {
                this.minmaxDataCache = extractor.ExtractingResult;
                this.globalDataExtractor = extractor;
            }
        }

        /// <summary>
        /// the index of this signal in the measurement.
        /// </summary>
        [Browsable(false)]
        public virtual ulong SignalIndex
        {
            get
            {
                return signalIndex;
            }
            set
            {
                signalIndex = value;
            }
        }

        /// <summary>
        /// Get a logical value to indicate whether the signal is complexible.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsComplexData
        {
            get
            {
                // The value is computed on first read and stored; while the flag stays set, later
                // reads return it without calling InternalIsComplexData again.
                if (!this.isComplexDataChecked)
                {
                    this.isComplexData = this.InternalIsComplexData();
                    this.isComplexDataChecked = true;
                }
                return (this.isComplexData);
            }
        }

        /// <summary>
        /// Get the displaying unit with the given input--Unit, the original signal's unit is defined in the ODS file, but for the displaying use, we need some difference with this original unit.
        /// </summary>
        /// <param name="unit">string, the unit of a signal.</param>
        /// <param name="dimension">the current dimension of the signal</param>
        /// <returns>the displaying unit string</returns>
        protected virtual string GetDisplayUnit(string unit,int dimension)
        {
            // A null unit displays as an empty string. An empty string goes on, and unless an
            // earlier branch returns it, RemoveParenthesisInRatioExpression turns it into "Unknown
            // Unit".
            if (unit == null)
            {
                return "";
            }


            // Time units skip all scaling rules and take their text from GetDisplayUnitName.
            if (IsTimeUnit(unit))
            {
                return GetDisplayUnitName(unit);
            }

            // Readings keep their raw unit for every dimension. SLM signals and units containing
            // "RPM" are special only on dimension 0, where an SLM unit stays raw and an RPM unit
            // collapses to just "RPM".
            if (Properties.isReadings)
                return unit;
            else if (Properties.isSLMSignal && dimension==0)
            {
                return unit;
            }
            else if (unit.Contains("RPM") && dimension == 0)
            {
                return "RPM";
            }

            unit = this.CompressUnit(unit);

            unit = this.RemoveParenthesisInRatioExpression(unit);

            DisplayFormatX spectrumX;
            DisplayFormatY spectrumY;
            _SpectrumScalingType spectrumScalingType;
            // The display format decides squaring. Amplitude RMS and peak drop a trailing square
            // after ')', the power-style scalings listed below turn "^2" into "²", and all other
            // scalings leave the unit as is.
            CommonRecording.GetFormat(out spectrumX, out spectrumY, out spectrumScalingType, this.DisplayFormat);
            if (spectrumScalingType == _SpectrumScalingType.AmplitudeRMS ||
               spectrumScalingType == _SpectrumScalingType.AmplitudePeak)
            {
                // Example: "(m/s)^2" under AmplitudeRMS loses its last two characters and becomes
                // "(m/s)", and "(m/s)²" loses one character with the same result.
                if (unit.EndsWith(")^2"))
                {
                    unit = unit.Remove(unit.Length - 2);
                }
                if (unit.EndsWith(")²"))
                {
                    unit = unit.Remove(unit.Length - 1);
                }
            }
            else
            {
                if (spectrumScalingType == _SpectrumScalingType.VibrationRMS ||
                    spectrumScalingType == _SpectrumScalingType.PSD ||
                    spectrumScalingType == _SpectrumScalingType.ESD ||
                    spectrumScalingType == _SpectrumScalingType.CrossPowerAtFrequency ||
                    spectrumScalingType == _SpectrumScalingType.AutoSpectrumAtFrequency)
                {
                    // Example: "(m/s)^2" under PSD becomes "(m/s)²".
                    unit = unit.Replace("^2", "²");
                }
            }

            return unit;
        }

        private string CompressUnit(string unitString)
        {
            return unitString;
        }

        /// <summary>
        /// Strips parentheses where two units meet at a '/' and FindAdjacentCommonUnit finds a
        /// shared piece, then repeats on its own output until a pass strips nothing. Example:
        /// "(N)/(N)" shares "(N)", both sides lose their parentheses to give "N/N", and the next
        /// pass returns that unchanged. "(m)/(s)" shares nothing and comes back as given.
        /// </summary>
        private string RemoveParenthesisInRatioExpression(string unitString)
        {
            // Null or empty input yields the literal "Unknown Unit" rather than an empty string.
            if (string.IsNullOrEmpty(unitString))
            {
                return "Unknown Unit";
            }
            string[] fractionParts = unitString.Split(new char[] { '/' });
            int fractionCount = fractionParts.Length - 1;
            // A unit with no '/' is returned untouched.
            if (fractionCount == 0)
                return unitString;

            string former = fractionParts[0];
            string later = null;
            // former accumulates the rebuilt string, so each later boundary compares the whole
            // rebuilt left side with the next piece, and only its ending matters to
            // FindAdjacentCommonUnit.
            string newStyleString = former;
            int removeParenthesisCount = 0;
            for (int i = 0; i < fractionCount; i++)
            {
                later = fractionParts[i + 1];
                string fc = FindAdjacentCommonUnit(former, later);
                if (fc != null)
                {
                    // A match guarantees that the left '(' and the right ')' exist, because the
                    // shared piece starts with '(' and ends with ')'. The left side loses its
                    // final ')' and its last '(', and the right side loses its first '(' and first
                    // ')'.
                    if (former[former.Length - 1] == ')' && later[0] == '(')
                    {

                        former = former.Remove(former.Length - 1, 1);

                        int indOfBak = former.LastIndexOf('(');
                        former = former.Remove(indOfBak, 1);
                        later = later.Remove(0, 1);
                        int posOfBak = later.IndexOf(')');
                        later = later.Remove(posOfBak, 1);
                        removeParenthesisCount++;
                    }
                }

                newStyleString = string.Format("{0}/{1}", former, later);//使用指定的分内容显示新的样式
                former = newStyleString;
            }

            // A pass that removed nothing ends the recursion. Each match removes four characters,
            // so the recursion is bounded by the string length.
            if (removeParenthesisCount == 0)
            {
                //没有去除括号，则说明unit为恒等式
                return newStyleString;
            }

            return RemoveParenthesisInRatioExpression(newStyleString);
        }
        //unit  (N(s²)) 
        private string FindAdjacentCommonUnit(string former, string later)
        {
            if (string.IsNullOrEmpty(former) || string.IsNullOrEmpty(later))
                return null;
            int minLen = Math.Min(former.Length, later.Length);
            if (minLen == former.Length)
            {
                later = later.Substring(0, former.Length);
            }
            else
            {
                former = former.Substring(former.Length - later.Length);
            }

            while (string.Compare(former, later) != 0)
            {
                if (former.Length > 1)
                {
                    former = former.Substring(1);
                    later = later.Substring(0, former.Length);
                }
                else
                {
                    return null;
                }
            }
            return former;
        }

        /// <summary>
        /// Get the displaying label with the given input--Label, the original signal's unit is defined in the ODS file, but for the displaying use, we need some difference with this original unit.
        /// </summary>
        /// <param name="label">string, the signal's original label.</param>
        /// <returns>string, the displaying label</returns>
        protected virtual string GetDisplayLabel(string label)
        {
            return label;
        }

        /// <summary>
        /// get the VDC based label with the given input--label.
        /// </summary>
        /// <param name="label">string, the source label string.</param>
        /// <param name="dimension">the current dimension of the signal.</param>
        /// <returns>the VDC based label string</returns>
        protected string FormatVDCLabel(string label, int dimension)
        {
            string format = string.Empty;
            // GetUnit supplies the stored unit. For dimension 1, an integration mode of
            // acceleration, displacement or velocity replaces it with the Name that
            // SensitivityController.GetVDCSelectedEU returns for that quantity's constant, wrapped
            // in parentheses.
            string unit = GetUnit(dimension);
            if (dimension == 1)
            {
                //需要把原单位替换成VDC转换后的单位
                if (Properties.integrationMode == IntegrationMode.Acceleration)
                {
                    unit = string.Format("({0})",
                        SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownAcceleration).Name);
                }
                else if (Properties.integrationMode == IntegrationMode.Displacement)
                {
                    unit = string.Format("({0})",
                        SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownDisplacement).Name);
                }
                else if (Properties.integrationMode == IntegrationMode.Velocity)
                {
                    unit = string.Format("({0})",
                        SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownVelocity).Name);
                }
            }

            // An empty unit produces an empty result for every dimension, with no label text at
            // all.
            if (string.IsNullOrEmpty(unit))
            {
                return string.Empty;
            }
            // signalType selects the layout: time signals use plain unit text, and other signals
            // build spectrum-style labels from the display format.
            if (signalType == SignalType.Time)
            {
                if (dimension == 0)
                {
                    // Dimension 0 gives "label (unit)", with the label "Ms" lowered to "ms";
                    // example: label "Time" and unit "s" give "Time (s)".
                    if (label == "Ms")
                        label = "ms";
                    format = string.Format("{1} ({0})", unit, label);
                }
                else if (dimension == 1)
                {

                    // Example: the unit "(Pa)²" becomes "dB (Pa)".
                    if (Properties.isOctaveTrace || Properties.isSLMTimeTrace || Properties.isSLMSignal)
                    {
                        // A trailing "²" after ")" is removed before the dB prefix is added,
                        // because dB values are not shown squared.
                        int iplace = unit.LastIndexOf(")²");
                        if (iplace > -1 && iplace == (unit.Length - 2))
                        {
                            unit = unit.Substring(0, unit.Length - 1);
                        }
                        format = string.Format("dB {0}", unit);
                    }
                    else
                    {
                        format = string.Format("{0}", unit);
                    }
                }
                else
                {
                    // Time signals give an empty label for dimensions other than 0 and 1.
                    format = string.Empty;
                }
            }
            else
            {
                if (dimension == 0)
                {
                    format = string.Format("{1} ({0})", unit, label);
                }
                else if (dimension == 2)
                {
                    // Dimension 2 shows the unit alone.
                    format = unit;
                }
                else if (dimension == 1)
                {
                    DisplayFormatX spectrumX;
                    _SpectrumScalingType spectrumScalingType;
                    DisplayFormatY yType;
                    // sp is Properties cast to FrequencyDomainSignalProperties. Its octaveType is
                    // read in the dBMag and VibrationRMS cases, and a value above 0 counts as
                    // octave data.
                    FrequencyDomainSignalProperties sp = this.Properties as FrequencyDomainSignalProperties;
                    CommonRecording.GetFormat(out spectrumX, out yType, out spectrumScalingType, displayFormat);


                    // format2 places a prefix, the unit and a scaling suffix. Mag switches to a
                    // pattern without the first space, so its empty prefix leaves no leading
                    // blank, while dBMag with one of the four ASD or VSD scalings still starts
                    // with a space.
                    string format2 = "{0} {1} {2}";
                    string strFormat = string.Empty;
                    string unitForEffective = string.Empty;
                    string effNotation = "²";
                    switch (yType)
                    {
                        case DisplayFormatY.Mag:
                            strFormat = "";
                            format2 = "{0}{1} {2}";
                            break;
                        case DisplayFormatY.dBMag:
                            if (sp.octaveType > 0)
                            {
                                strFormat = "dB";
                            }
                            else
                            {
                                // For non-octave dB data, the four ASD and VSD scalings replace
                                // the unit with fixed text and leave the prefix empty; every other
                                // scaling keeps the unit and gets the "dB" prefix.
                                if (spectrumScalingType == _SpectrumScalingType.ASDSI)
                                {
                                    unit = "adB (SI)";
                                }
                                else if (spectrumScalingType == _SpectrumScalingType.ASDUS)
                                {
                                    unit = "adB (US)";
                                }
                                else if (spectrumScalingType == _SpectrumScalingType.VSDSI)
                                {
                                    unit = "vdB (SI)";
                                }
                                else if (spectrumScalingType == _SpectrumScalingType.VSDUS)
                                {
                                    unit = "vdB (US)";
                                }
                                else
                                {
                                    strFormat = "dB";
                                }
                            }
                            break;
                        case DisplayFormatY.LogMag:
                            strFormat = "Log";
                            break;
                        case DisplayFormatY.Real:
                            strFormat = "Real";
                            break;
                        case DisplayFormatY.Imaginary:
                            strFormat = "Imaginary";
                            break;
                        // The phase formats force the unit to "(Degree)" and clear effNotation, so
                        // none of the squaring or unsquaring steps below can apply.
                        case DisplayFormatY.Phase:
                            strFormat = "Phase";
                            unit = "(Degree)";
                            effNotation = string.Empty;
                            break;
                        case DisplayFormatY.UnwrapPhase:
                            strFormat = "Unwrap Phase";
                            unit = "(Degree)";
                            effNotation = string.Empty;
                            break;
                    }

                    // A prefix the unit already contains, compared without case, is dropped so it
                    // does not show twice.
                    if (unit.IndexOf(strFormat, StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        strFormat = string.Empty;
                    }
                    // Order-type signals get no scaling suffix and no change to squaring.
                    if (Properties.nvhType == _NVHType.Orders ||
                        Properties.nvhType == _NVHType.OrderCut)
                    {
                        format = string.Format(format2, strFormat, unit, string.Empty);
                    }
                    else
                    {
                        switch (spectrumScalingType)
                        {
                            // Example for non-octave VibrationRMS with Mag and unit "m/s": with no
                            // ')' the unit becomes "(m/s)" and then "(m/s)²", giving "(m/s)²
                            // (RMS)".
                            case _SpectrumScalingType.VibrationRMS:
                                if (sp.octaveType <= 0 && unit.LastIndexOf(effNotation) == -1)
                                {
                                    if (unit.LastIndexOf(")") == -1)
                                    {
                                        unit = "(" + unit + ")";
                                    }
                                    unit += effNotation;
                                }
                                format = string.Format(format2, strFormat, unit, "(RMS)");
                                break;
                            case _SpectrumScalingType.Amplitude_Peak_Peak://峰峰值
                                // The amplitude scalings remove the "²" after a final ')', so
                                // "(m/s)²" becomes "(m/s)" before the suffix is added.
                                if (!string.IsNullOrEmpty(effNotation) && unit.EndsWith(")" + effNotation))
                                {
                                    int lastIndexOf2 = unit.LastIndexOf(effNotation);
                                    unit = unit.Remove(lastIndexOf2, 1);
                                }
                                format = string.Format(format2, strFormat, unit, "(peak-peak)");
                                break;
                            case _SpectrumScalingType.AmplitudePeak:
                                if (!string.IsNullOrEmpty(effNotation) && unit.EndsWith(")" + effNotation))
                                {
                                    int lastIndexOf2 = unit.LastIndexOf(effNotation);
                                    unit = unit.Remove(lastIndexOf2, 1);
                                }
                                format = string.Format(format2, strFormat, unit, "(peak)");
                                break;
                            case _SpectrumScalingType.AmplitudeRMS:
                                if (!string.IsNullOrEmpty(effNotation) && unit.EndsWith(")" + effNotation))
                                {
                                    int lastIndexOf2 = unit.LastIndexOf(effNotation);
                                    unit = unit.Remove(lastIndexOf2, 1);
                                }
                                format = string.Format(format2, strFormat, unit, "(RMS)");
                                break;
                            // PSD and ESD square the unit unless it already carries "²" or "^2".
                            // Example with dBMag on non-octave data and unit "g": the unit becomes
                            // "(g)²" and the label "dB (g)² / Hz".
                            case _SpectrumScalingType.PSD://谱线
                                if (!string.IsNullOrEmpty(effNotation))
                                {
                                    if (unit.LastIndexOf(effNotation) == -1 && yType != DisplayFormatY.Phase && yType != DisplayFormatY.UnwrapPhase)
                                    {
                                        if (unit.IndexOf("^2") == -1) //add the square power
                                        {
                                            if (unit.LastIndexOf(")") == -1)
                                            {
                                                unit = "(" + unit + ")";
                                            }
                                            unit += effNotation;
                                        }
                                    }
                                }
                                format = string.Format(format2, strFormat, unit, "/ Hz");
                                break;
                            case _SpectrumScalingType.ESD:
                                if (!string.IsNullOrEmpty(effNotation))
                                {
                                    if (unit.LastIndexOf(effNotation) == -1 && yType != DisplayFormatY.Phase && yType != DisplayFormatY.UnwrapPhase)
                                    {
                                        if (unit.IndexOf("^2") == -1)//add the square power
                                        {
                                            if (unit.LastIndexOf(")") == -1)
                                            {
                                                unit = "(" + unit + ")";
                                            }
                                            unit += effNotation;
                                        }
                                    }
                                }
                                format = string.Format(format2, strFormat, unit, "* S / Hz");
                                break;
                            default:
                                format = string.Format(format2, strFormat, unit, string.Empty);
                                break;
                        }
                    }
                    // Any label containing '%' is replaced by a bare "%".
                    if (format.IndexOf("%") > -1)
                    {
                        format = "%";
                    }
                }
                else
                {
                    // Non-time signals give an empty label for dimensions other than 0, 1 and 2.
                    format = string.Empty;
                }
            }

            return format;
        }

        /// <summary>
        /// get the VDC based label with the given input--label, the format will remove the format prefix.
        /// </summary>
        /// <param name="label">string, the source label string.</param>
        /// <param name="dimension">the current dimension of the signal.</param>
        /// <returns>the VDC based label string, without format prefix</returns>
        protected string FormatVDCLabelWithoutFormatPrefix(string label, int dimension)
        {
            // Follows FormatVDCLabel step by step, with these differences: the integration-mode
            // name is not wrapped in parentheses, "Ms" is not lowered, squaring appends "²"
            // without adding parentheses, and leading blanks are trimmed from the result.
            string format = string.Empty;
            string unit = GetUnit(dimension);
            if (dimension == 1)
            {
                //需要把原单位替换成VDC转换后的单位
                if (Properties.integrationMode == IntegrationMode.Acceleration)
                {
                    unit = string.Format("{0}",
                        SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownAcceleration).Name);
                }
                else if (Properties.integrationMode == IntegrationMode.Displacement)
                {
                    unit = string.Format("{0}",
                        SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownDisplacement).Name);
                }
                else if (Properties.integrationMode == IntegrationMode.Velocity)
                {
                    unit = string.Format("{0}",
                        SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownVelocity).Name);
                }
            }

            if (string.IsNullOrEmpty(unit))
            {
                return string.Empty;
            }
            if (signalType == SignalType.Time)
            {
                if (dimension == 0)
                {
                    // Example: label "Time" with unit "s" gives "Time (s)"; the label "Ms" stays
                    // as written here.
                    format = string.Format("{1} ({0})", unit, label);
                }
                else if (dimension == 1)
                {

                    // "(Pa)²" becomes "dB (Pa)" as in FormatVDCLabel, but a bare integration-mode
                    // name such as "Pa" has no ")²" and becomes "dB Pa".
                    if (Properties.isOctaveTrace || Properties.isSLMTimeTrace || Properties.isSLMSignal)
                    {
                        int iplace = unit.LastIndexOf(")²");
                        if (iplace > -1 && iplace == (unit.Length - 2))
                        {
                            unit = unit.Substring(0, unit.Length - 1);
                        }
                        format = string.Format("dB {0}", unit);
                    }
                    else
                    {
                        format = string.Format("{0}", unit);
                    }
                }
                else
                {
                    format = string.Empty;
                }
            }
            else
            {
                if (dimension == 0)
                {
                    format = string.Format("{1} ({0})", unit, label);
                }
                else if (dimension == 2)
                {
                    format = unit;
                }
                else if (dimension == 1)
                {
                    DisplayFormatX spectrumX;
                    _SpectrumScalingType spectrumScalingType;
                    DisplayFormatY yType;
                    FrequencyDomainSignalProperties sp = this.Properties as FrequencyDomainSignalProperties;
                    CommonRecording.GetFormat(out spectrumX, out yType, out spectrumScalingType, displayFormat);


                    string format2 = "{0} {1} {2}";
                    string strFormat = string.Empty;
                    string unitForEffective = string.Empty;
                    string effNotation = "²";
                    switch (yType)
                    {
                        case DisplayFormatY.Mag:
                            strFormat = "";
                            format2 = "{0}{1} {2}";
                            break;
                        case DisplayFormatY.dBMag:
                            if (sp.octaveType > 0)
                            {
                                strFormat = "dB";
                            }
                            else
                            {
                                if (spectrumScalingType == _SpectrumScalingType.ASDSI)
                                {
                                    unit = "adB (SI)";
                                }
                                else if (spectrumScalingType == _SpectrumScalingType.ASDUS)
                                {
                                    unit = "adB (US)";
                                }
                                else if (spectrumScalingType == _SpectrumScalingType.VSDSI)
                                {
                                    unit = "vdB (SI)";
                                }
                                else if (spectrumScalingType == _SpectrumScalingType.VSDUS)
                                {
                                    unit = "vdB (US)";
                                }
                                else
                                {
                                    strFormat = "dB";
                                }
                            }
                            break;
                        case DisplayFormatY.LogMag:
                            strFormat = "Log";
                            break;
                        case DisplayFormatY.Real:
                            strFormat = "Real";
                            break;
                        case DisplayFormatY.Imaginary:
                            strFormat = "Imaginary";
                            break;
                        case DisplayFormatY.Phase:
                            strFormat = "Phase";
                            unit = "(Degree)";
                            effNotation = string.Empty;
                            break;
                        case DisplayFormatY.UnwrapPhase:
                            strFormat = "Unwrap Phase";
                            unit = "(Degree)";
                            effNotation = string.Empty;
                            break;
                    }
                    // An empty prefix always matches here, because IndexOf of an empty string
                    // returns 0, so it stays empty.
                    if (unit.IndexOf(strFormat, StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        strFormat = string.Empty;
                    }
                    if (Properties.nvhType == _NVHType.Orders ||
                        Properties.nvhType == _NVHType.OrderCut)
                    {
                        format = string.Format(format2, strFormat, unit, string.Empty);
                    }
                    else
                    {
                        switch (spectrumScalingType)
                        {
                            // Example: non-octave VibrationRMS with Mag and unit "m/s" gives "m/s²
                            // (RMS)", where FormatVDCLabel gives "(m/s)² (RMS)".
                            case _SpectrumScalingType.VibrationRMS:
                                if (sp.octaveType <= 0 && unit.LastIndexOf(effNotation) == -1)
                                {
                                    unit += effNotation;
                                }
                                format = string.Format(format2, strFormat, unit, "(RMS)");
                                break;
                            case _SpectrumScalingType.Amplitude_Peak_Peak://峰峰值
                                if (!string.IsNullOrEmpty(effNotation) && unit.EndsWith(")" + effNotation))
                                {
                                    int lastIndexOf2 = unit.LastIndexOf(effNotation);
                                    unit = unit.Remove(lastIndexOf2, 1);
                                }
                                format = string.Format(format2, strFormat, unit, "(peak-peak)");
                                break;
                            case _SpectrumScalingType.AmplitudePeak:
                                if (!string.IsNullOrEmpty(effNotation) && unit.EndsWith(")" + effNotation))
                                {
                                    int lastIndexOf2 = unit.LastIndexOf(effNotation);
                                    unit = unit.Remove(lastIndexOf2, 1);
                                }
                                format = string.Format(format2, strFormat, unit, "(peak)");
                                break;
                            case _SpectrumScalingType.AmplitudeRMS:
                                if (!string.IsNullOrEmpty(effNotation) && unit.EndsWith(")" + effNotation))
                                {
                                    int lastIndexOf2 = unit.LastIndexOf(effNotation);
                                    unit = unit.Remove(lastIndexOf2, 1);
                                }
                                format = string.Format(format2, strFormat, unit, "(RMS)");
                                break;
                            case _SpectrumScalingType.PSD://谱线
                                if (!string.IsNullOrEmpty(effNotation))
                                {
                                    if (unit.LastIndexOf(effNotation) == -1 && yType != DisplayFormatY.Phase && yType != DisplayFormatY.UnwrapPhase)
                                    {
                                        // The square is appended directly, so "g" becomes "g²"
                                        // rather than "(g)²".
                                        if (unit.IndexOf("^2") == -1)
                                            unit += effNotation;
                                    }
                                }
                                format = string.Format(format2, strFormat, unit, "/ Hz");
                                break;
                            case _SpectrumScalingType.ESD:
                                if (!string.IsNullOrEmpty(effNotation))
                                {
                                    if (unit.LastIndexOf(effNotation) == -1 && yType != DisplayFormatY.Phase && yType != DisplayFormatY.UnwrapPhase)
                                    {
                                        if (unit.IndexOf("^2") == -1)
                                            unit += effNotation;
                                    }
                                }
                                format = string.Format(format2, strFormat, unit, "* S / Hz");
                                break;
                            default:
                                format = string.Format(format2, strFormat, unit, string.Empty);
                                break;
                        }
                    }
                    if (format.IndexOf("%") > -1)
                    {
                        format = "%";
                    }
                }
                else
                {
                    format = string.Empty;
                }
            }
            // TrimStart removes the blank that "{0} {1} {2}" leaves when the prefix is empty, so "
            // adB (SI) " becomes "adB (SI) "; trailing blanks remain.
            return format.TrimStart();
        }
    }
}
