/*
 * Computes a signal's overall RMS and peak and stores them in its properties. The arrays use index
 * 0 for x values and index 1 for y values. CalculateCurveRMS picks an index range, then works by
 * domain type. Frequency data sums y values directly, and complex data sums squared real/imaginary
 * pairs. Time data is handled by CalculateBlockSignalRMS for DEBRIEF, or is deep-copied into the
 * shared static rmsDic. A background task running DoCalAllSignalsRMSTask drains rmsDic through
 * DoCalculateTimeSignalRMS, which writes overallRMS and raises onTimeSignalRMSDone. Multi-frame
 * recordings are handled by GetRecordSignalRMSValue and GetRecordingSignalMinMaxValue. They map an
 * x range to frame and in-frame indices, fetch frames with a fallback to Recording.GetSignalFrame,
 * and apply the EU setting before summing.
 */
namespace EDM.Recording
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;

	using Common;
	using Common.Spider;
	using EDM.RecordingInterface;
	using System.Threading.Tasks;
	public abstract partial class CommonSignal : ISignal, IDisplayName, IAnnotatable, IDisposable
	{
		/// <summary>
		/// Entry point for one block of curve data. It sets overallPeak for the handled domains.
		/// Frequency and complex signals get overallRMS here, while time signals get it
		/// synchronously (DEBRIEF) or later from the background task.
		/// </summary>
		protected virtual void CalculateCurveRMS(double[][] values, SignalDataSetting sds)
		{
            // A null block returns without touching any stored RMS or peak value.
            if (values == null) return;
            // DSA signals copy the tacho RPMs even when the signal is later found to be SLM or a
            // histogram and returns early.
            if (this.Properties.isDSASignal && this.Properties.dsaProperties != null)
            {
                this.Properties.CurRPM1 = this.Properties.dsaProperties.rpmTacho1;
                this.Properties.CurRPM2 = this.Properties.dsaProperties.rpmTacho2;
            }
			double rms = 0.0;
			double min = double.MaxValue;
			double max = double.MinValue;
			long startIndex = 0;
			// By default the whole x array is in range; every branch below assumes values[0]
			// exists.
			long count = values[0].Length;
			// When cutoff data is needed, only the first 90% of points count, e.g. 1024 points
			// gives ceil(921.6) = 922, so endIndex is 921.
			if (NeedCutoffFreqData(sds.APSOctaveType))
				count = (int)Math.Ceiling(count * 0.9);
			long endIndex = count - 1;
			double step = this.Properties.xStep;

            // SLM and histogram signals have no overall RMS or peak; both become NaN.
            if (this.Properties.isSLMSignal || this.Properties.isHistogram)
            {
                Properties.overallRMS = double.NaN;
                Properties.overallPeak = double.NaN;
                return;
            }

            // A fixed RMS frequency range takes priority over the display range, and both need
            // more than two points. Indices come from round((f - xStart) / step); with xStart 0
            // and step 2.5 Hz, a 10 to 100 Hz range gives indices 4 to 40.
            if ((this.signalType == EDM.RecordingInterface.SignalType.Frequency) && (IsRMSFrequencyRangeEnabled || IsRMSFrequencyDispEnabled) && values[0].Length > 2)
			{
				if (IsRMSFrequencyRangeEnabled)
				{
					startIndex = (long)Math.Round((RMSStartFrequency - sigProperties.xStart) / step);
					endIndex = (long)Math.Round((RMSEndFrequency - sigProperties.xStart) / step);
				}
                else if (IsRMSFrequencyDispEnabled)
                {
                    startIndex = (long)Math.Round((sigProperties.startXforRMS - sigProperties.xStart) / step);
                    endIndex = (long)Math.Round((sigProperties.endXforRMS - sigProperties.xStart) / step);

                    // Both display bounds at zero means none was chosen, so the full span is
                    // written back. On a log axis xStep acts as a ratio, giving xStart *
                    // xStep^(FrameSize - 1); on a linear axis it gives xStart + xStep * FrameSize.
                    if (sigProperties.startXforRMS == sigProperties.endXforRMS && sigProperties.endXforRMS == 0)
                    {
                        sigProperties.startXforRMS = sigProperties.xStart;
                        sigProperties.endXforRMS = sigProperties.xAxisLogFormat ? sigProperties.xStart * Math.Pow(sigProperties.xStep, this.FrameSize - 1) : sigProperties.xStart + sigProperties.xStep * this.FrameSize;
                        startIndex = 0;
                        endIndex = values[0].Length - 1;
                    }
                }
				// A range starting below the first bin is clamped to bin 0, but one ending below
				// it yields an RMS of 0.
				if (startIndex < 0)
					startIndex = 0;
				if (endIndex < 0)
				{
					sigProperties.overallRMS = 0;
					return;
				}
				// An end past the last point is clamped, and an inverted range (start after end)
				// also reports 0.
				if (endIndex > values[0].Length - 1)
					endIndex = values[0].Length - 1;
				count = endIndex - startIndex + 1;
				if (count < 1)
				{
					sigProperties.overallRMS = 0;
					return;
				}
			}
			if (this.Properties.nvhType == _NVHType.FREQUENCYDOMAIN || this.Properties.nvhType == _NVHType.FDMPRO)
			{
#region FREQUENCY DOMAIN
				// Without frequency-domain properties the window type is unknown, so nothing is
				// stored.
				FrequencyDomainSignalProperties sp = this.Properties as FrequencyDomainSignalProperties;
				if (sp == null)
					return;
				// The y values are summed as they are, not squared, and the square root is taken
				// later. NaN and infinite bins are skipped, and the loop also stops at the end of
				// the y array.
				for (long i = startIndex; i <= endIndex && i < values[1].Length; i++)
				{
					double outY = values[1][i];
                    if (!double.IsNaN(outY)&&!double.IsInfinity(outY))
					    rms += outY;
				}

				// The sum is divided by the window's bin-width factor, skipped when the range
				// holds a single bin.
				if (count > 1)
				{
					rms /= FFTWork.GetBinWidthByWindowType(sp.windowType);
				}
				// Min and max span the whole y array, not just the RMS range.
				min = values[1].Min();
				max = values[1].Max();
#endregion
			}
			else if (this.Properties.nvhType == _NVHType.COMPLEXDOMAIN)
			{
#region COMPLEX DOMAIN
				FrequencyDomainSignalProperties sp = this.Properties as FrequencyDomainSignalProperties;
				// Here y holds interleaved real/imaginary pairs, pair i at 2i and 2i+1. An end
				// index past half the x length is halved, e.g. 1024 x points gives endIndex 1023,
				// then 511. The loop below excludes endIndex itself.
				if ((endIndex * 2) >= values[0].Length)
				{
					endIndex /= 2;
				}
				for (long i = startIndex; i < endIndex; i++)
				{
					// Adds re² + im², the squared magnitude of one bin.
					rms += (values[1][2 * i] * values[1][2 * i] + values[1][2 * i + 1] * values[1][2 * i + 1]);
				}
				if (count > 1)
				{
					rms /= FFTWork.GetBinWidthByWindowType(sp.windowType);
				}
#endregion
			}
			else if (this.Properties.nvhType == _NVHType.TIMEDOMAIN || this.Properties.nvhType == _NVHType.DEBRIEF)
			{
#region TIME DOMAIN
				// Min and max are scanned only for blocks of at most 65536 samples; larger blocks
				// keep the MaxValue/MinValue starting values.
				if (this.Properties.blockSize <= 65536)
				{
					if (values != null && values.Length > 1 && values[1] != null && values[1].Length > 0)
					{
						min = values[1].Min();
						max = values[1].Max();
					}
				}
				if (this.Properties.nvhType == _NVHType.DEBRIEF)
				{
					// CalculateBlockSignalRMS stores overallRMS itself; plain time-domain signals
					// go through the background task below instead.
					rms = CalculateBlockSignalRMS(values);
				}
#endregion
			}
			else
			{
				// Any other domain type gets NaN for both results.
				sigProperties.overallRMS = double.NaN;
				sigProperties.overallPeak = double.NaN;
				return;
			}
			
			float minAbs = (float)Math.Abs(min);
			float maxAbs = (float)Math.Abs(max);
			// The peak keeps its sign and comes from the side with the larger magnitude, e.g. min
			// -3 and max 2 give -3. The comparison is done in float precision.
			sigProperties.overallPeak = (minAbs > maxAbs) ? min : max;
			if (this.Properties.nvhType == _NVHType.TIMEDOMAIN || this.Properties.nvhType == _NVHType.DEBRIEF)
			{
				// A live time-domain signal with no stored frames gets only its peak.
				if (this.frameCount == 0 && this.Properties.nvhType == _NVHType.TIMEDOMAIN)
				{
					return;
				}
				if (IsDisplayRMSForTimeSignals)
				{
					if (values[0].Length <= 0)
						return;
				
					// If a pending snapshot for this signal has the same length and the same first
					// and last x (within 1e-6), the block is treated as already queued. Normal
					// live signals still raise the done event.
					if (rmsDic.TryGetValue(this, out var rmsInfos) && IsOverallRMSForTimeSignals && rmsInfos != null
						&& rmsInfos[0].Length == values[0].Length
						&& Math.Abs(rmsInfos[0][0] - values[0][0]) < 0.000001d
						&& Math.Abs(rmsInfos[0][rmsInfos[0].Length - 1] - values[0][values[0].Length - 1]) < 0.000001d)
					{
						if (this.Properties.liveSignalType == LiveSignalType.Normal)
							onTimeSignalRMSDone?.Invoke(this, null);
						return;
					}

					// Deep copy, so later changes the caller makes to values cannot alter what the
					// background task reads.
					double[][] pfTemp = new double[values.Length][];
					for (int i = 0; i < values.Length; i++)
					{
						pfTemp[i] = new double[values[i].Length];
						Array.Copy(values[i], pfTemp[i], values[i].Length);
					}
					// Only the newest snapshot per signal is kept; an unprocessed older one is
					// replaced.
					rmsDic[this] = pfTemp;
					// At most one drain task runs at a time. Signals added after a running task
					// took its key list wait for the next call to start a task.
					if (calculateRmsTask == null || calculateRmsTask.IsCompleted || calculateRmsTask.IsFaulted
						|| calculateRmsTask.IsCanceled)
					{
						calculateRmsTask = Task.Factory.StartNew(() => DoCalAllSignalsRMSTask());
					}
				}
			}
			else if (this.Properties.nvhType == _NVHType.FREQUENCYDOMAIN || this.Properties.nvhType == _NVHType.FDMPRO || this.Properties.nvhType == _NVHType.COMPLEXDOMAIN)
			{
				// Square root of the window-corrected sum gives the frequency-domain overall RMS.
				sigProperties.overallRMS = Math.Sqrt(rms);
				if (IsRMSFrequencyDispEnabled)
				{
					if (onTimeSignalRMSDone != null && !double.IsNaN(sigProperties.overallRMS))
						onTimeSignalRMSDone(this, null);
				}
			}
		}
		/// <summary>
		/// Computes a time-block RMS, stores it in overallRMS when it is not NaN, and returns it.
		/// Non-live time-domain signals in PA or CoCoDSA mode get NaN. Any exception also yields
		/// NaN.
		/// </summary>
		private double CalculateBlockSignalRMS(double[][] parFrame)
		{
			double result = double.NaN;
			if ((RecordingManager.Manager.SoftwareMode.IsPA() || RecordingManager.Manager.SoftwareMode.IsCoCoDSA()) && this.Properties.NvhType == _NVHType.TIMEDOMAIN && !(this is ILiveSignal))
				return result;
			try
			{
				double sumOfSquares = 0.0;
                ulong sampleCount = 0;

				if (IsOverallRMSForTimeSignals)
				{
					// The given block is used alone when there are no stored frames, for DEBRIEF,
					// and for live PA time, PA8XX or SPICTRACLIVE signals. Otherwise every stored
					// frame is summed.
					if (this.frameCount == 0 || this.Properties.nvhType == _NVHType.DEBRIEF || (RecordingManager.Manager.SoftwareMode.IsPA() && (this.Properties.NvhType == _NVHType.TIMEDOMAIN || this.Properties.nvhType == _NVHType.PA8XX || this.Properties.nvhType == _NVHType.SPICTRACLIVE) && this is ILiveSignal))
					{
						if (parFrame != null && parFrame.Length > 1 && parFrame[1] != null && parFrame[1].Length > 0)
						{
							double block = parFrame[1].Sum(yValue => Math.Pow(yValue, 2));
							sumOfSquares += block;
							sampleCount += (ulong)parFrame[1].Length;
						}
					}
					else
					{
						for (int iFrame = 0; iFrame < (long)this.frameCount; iFrame++)
						{
							// Each frame comes from the frame callback or, failing that, the
							// recording. EU conversion is applied before squaring, so the RMS is
							// in engineering units.
							var values = OnFrameDataRequired(iFrame);
							if (values == null && this.Recording != null)
								values = this.Recording.GetSignalFrame(this, iFrame);
							if (values != null && values.Length > 1 && values[1] != null && values[1].Length > 0)
							{
								ApplyEUSetting(values, default);
                                double block = values[1].Sum(yValue => Math.Pow(yValue, 2));
                                sumOfSquares += block;
                                sampleCount += (ulong)values[1].Length;
							}
						}
					}

					// RMS = sqrt(sum of squares / samples), e.g. y values 3 and -4 give sqrt(25 /
					// 2) ≈ 3.536.
					if (sampleCount > 0 && sumOfSquares >= 0)
						result = Math.Sqrt(sumOfSquares / sampleCount);
				}
				else
				{
					// Range mode: the block itself is trimmed to the display RMS range for the
					// same frame-less cases, plus data-conditioning, PA8XX and SPICTRACLIVE
					// signals.
					if ((this.frameCount == 0 || this.Properties.nvhType == _NVHType.DEBRIEF) || ((this is ILiveSignal) && (this as ILiveSignal).IsDataConditioningSignal) || this.Properties.nvhType == _NVHType.PA8XX || this.Properties.nvhType == _NVHType.SPICTRACLIVE)
					{
						if (parFrame != null && parFrame.Length > 1 && parFrame[1] != null && parFrame[1].Length > 0)
						{
							double start = this.sigProperties.startXforRMS;
							double end = this.sigProperties.endXforRMS;

							// Calculate Index
							int startIndex = 0;
							int endIndex = 0;
							// Both bounds at zero select the whole block.
							if (start == 0 && end == 0)
							{
								startIndex = 0;
								endIndex = parFrame[0].Length - 1;
							}
							else
							{
								// X values become offsets from the first sample, scaled by
								// GetUnitFactor(0), so start and end are compared in those units.
								double firstXValue = parFrame[0][0];
								double factor = GetUnitFactor(0);

								var firstValue = (parFrame[0].FirstOrDefault() - firstXValue) * factor;
								var lastValue = (parFrame[0].LastOrDefault() - firstXValue) * factor;

								// A range lying wholly outside the block falls back to the whole
								// block.
								if ((end < firstValue) || (start > lastValue))
								{
									startIndex = 0;
									endIndex = parFrame[0].Length - 1;
								}
								else
								{
									// startIndex counts leading points below start, and endIndex
									// counts points below end. With offsets 0,1,2,3,4, start 1.5
									// and end 3 give indices 2 to 3.
									var convertXList = parFrame[0].Select(xValue => (xValue - firstXValue) * factor).ToList();
									foreach (var x in convertXList)
									{
										if (x < start)
											startIndex++;
										else
											break;
									}
									foreach (var x in convertXList)
									{
										if (x < end)
											endIndex++;
										else
											break;
									}
								}
							}
							// An end beyond the last point is clamped to it.
							if (!(endIndex < parFrame[0].Length))
								endIndex = parFrame[0].Length - 1;

							// Calculate end index & length & RMS value
							int actualLength = (endIndex - startIndex + 1);
							// Sums the inclusive index span. If start lies after end the length is
							// negative, GetRange throws, and the catch below turns that into NaN.
							double block = parFrame[1].ToList().GetRange(startIndex, actualLength).Sum(yValue => Math.Pow(yValue, 2));
							sumOfSquares += block;
							sampleCount += (ulong)actualLength;
						}
						if (sampleCount > 0 && sumOfSquares >= 0)
							result = Math.Sqrt(sumOfSquares / sampleCount);
					}
					else
					{
						// Other stored signals read their RMS range across frames from the
						// recording.
						result = this.GetRecordSignalRMSValue(sigProperties.startXforRMS, sigProperties.endXforRMS);
					}
				}

                // A NaN result leaves the previously stored overallRMS unchanged.
                if (!double.IsNaN(result))
                {
                    sigProperties.overallRMS = result;
                }
			}
			catch (Exception e)
			{
				result = double.NaN;
			}
			return result;
		}

        /// <summary>
        /// Background drain of rmsDic. It copies the keys first, and TryRemove makes sure each
        /// taken snapshot is processed once. Snapshots are dropped without computing for SLM and
        /// histogram signals, while an auto test runs, or for time signals when RMS display is off.
        /// </summary>
        private static void DoCalAllSignalsRMSTask()
        {
            var keys = new List<CommonSignal>(rmsDic.Keys);
            foreach (var sig in keys)
            {
				if (rmsDic.TryRemove(sig, out var v))
				{
					if (v == null || sig.Properties.isSLMSignal || sig.Properties.isSLMHistogram || sig.Properties.isHistogram || IsAutoTestRunning)
					{
						continue;
					}
					if (!IsDisplayRMSForTimeSignals
						&& (sig.Properties.nvhType == _NVHType.TIMEDOMAIN || sig.Properties.nvhType == _NVHType.DEBRIEF))
					{
						continue;
					}
					DoCalculateTimeSignalRMS(sig, v);
				}
            }
            keys.Clear();
        }

		/// <summary>
		/// Tells whether only the lower 90% of a frequency block should be used. Imported signals
		/// never need it.
		/// </summary>
		public bool NeedCutoffFreqData(_APSOctaveType apsOctaveType = _APSOctaveType.None)
		{
			if (this.Properties.isImportedSignal)
				return false;
			var mType = RecordingManager.Manager.SpiderMeasureType;
			var nvhType = this.Properties.NvhType;
			// Because && binds tighter than ||, the FDMPRO-with-frequency-quantity case holds even
			// for signals that are not live.
			if (this is ILiveSignal
				&& (this.Type == EDM.RecordingInterface.SignalType.Frequency
				&& (nvhType != _NVHType.FFTWork && nvhType != _NVHType.CPASTREAM && nvhType != _NVHType.ORBIT)
				&& !this.Properties.isSLMSignal
                && !this.Properties.isMultiResolutionSignal
                && (mType.IsDSAOrMDASystem() || (mType.IsShockSystem() && !mType.IsShockOnRandom() )))
				|| (nvhType == _NVHType.FDMPRO && GetQuantity(0) == CommonConstant.WellKnownFrequency))
			{
				// A FREQUENCYDOMAIN signal with an APS octave type set is excluded even when the
				// other conditions match.
				if (nvhType == _NVHType.FREQUENCYDOMAIN && apsOctaveType > _APSOctaveType.None)
					return false;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Public wrapper over the private event, so code in this class, including the static
		/// worker, can raise it for any signal.
		/// </summary>
		public event EventHandler OnTimeSignalRMSDone
		{
			add
			{
				onTimeSignalRMSDone += value;
			}
			remove
			{
				onTimeSignalRMSDone -= value;
			}
		}

		private event EventHandler onTimeSignalRMSDone;

		/// <summary>
		/// Background counterpart of CalculateBlockSignalRMS with the same RMS formula. The
		/// differences are listed on the lines below. On success it stores overallRMS, raises the
		/// done event and pauses briefly.
		/// </summary>
		private static void DoCalculateTimeSignalRMS(CommonSignal sig, double[][] parFrame)
		{
			if ((RecordingManager.Manager.SoftwareMode.IsPA() || RecordingManager.Manager.SoftwareMode.IsCoCoDSA()) && sig.Properties.NvhType == _NVHType.TIMEDOMAIN && !(sig is ILiveSignal))
				return;
            try
            {
                double result = double.NaN;
                double sumOfSquares = 0.0;
                ulong sampleCount = 0;
                if (IsOverallRMSForTimeSignals)
                {
                    // Unlike the synchronous version, only live PA time-domain signals use the
                    // block here; PA8XX and SPICTRACLIVE read stored frames.
                    if (sig.frameCount == 0 || sig.Properties.nvhType == _NVHType.DEBRIEF || (RecordingManager.Manager.SoftwareMode.IsPA() && sig.Properties.NvhType == _NVHType.TIMEDOMAIN && sig is ILiveSignal))
                    {
                        if (parFrame != null && parFrame.Length > 1 && parFrame[1] != null && parFrame[1].Length > 0)
                        {
                            double block = 0.0;
                            foreach (double yValue in parFrame[1])
                            {
                                block += yValue * yValue;
                            }
                            sumOfSquares += block;
                            sampleCount += (ulong)parFrame[1].Length;
                        }
                    }
                    else
                    {
                        for (int iFrame = 0; iFrame < (long)sig.frameCount; iFrame++)
                        {
                            var values = sig.OnFrameDataRequired(iFrame);
                            if (values == null && sig.Recording != null)
                                values = sig.Recording.GetSignalFrame(sig, iFrame);
                            if (values != null && values.Length > 1 && values[1] != null && values[1].Length > 0)
                            {
                                sig.ApplyEUSetting(values, default);
                                double block = 0.0;
                                foreach (double yValue in values[1])
                                {
                                    block += yValue * yValue;
                                }
                                sumOfSquares += block;
                                sampleCount += (ulong)values[1].Length;
                            }
                        }
                    }

                    // The sum must be strictly positive, so an all-zero signal yields NaN: no
                    // update and no event.
                    if (sampleCount > 0 && sumOfSquares > 0)
                        result = Math.Sqrt(sumOfSquares / sampleCount);
                }
                else
                {
                    // Range mode trims the block only when there are no stored frames or for
                    // DEBRIEF; other signals go to the multi-frame lookup.
                    if ((sig.frameCount == 0 || sig.Properties.nvhType == _NVHType.DEBRIEF))
                    {
                        if (parFrame != null && parFrame.Length > 1 && parFrame[1] != null && parFrame[1].Length > 0)
                        {
                            double start = sig.sigProperties.startXforRMS;
                            double end = sig.sigProperties.endXforRMS;

                            // Calculate Index
                            int startIndex = 0;
                            int endIndex = 0;
                            if (start == 0 && end == 0)
                            {
                                startIndex = 0;
                                endIndex = parFrame[0].Length - 1;
                            }
                            else
                            {
                                double firstXValue = parFrame[0][0];
                                // In Spider mode with the time format set, the origin stays at the
                                // block's first x.
                                if (CommonRecording.IsSetTimeFormat && RecordingManager.Manager.SoftwareMode.IsSpider())
                                {
                                }
                                else
                                {
                                    if (sig.Properties.nvhType == _NVHType.TIMEDOMAIN)
                                    {
                                        // Overall mode measures from the signal's first point.
                                        // Recent and Middle measure from the block's last x,
                                        // making offsets zero or negative. Any other mode keeps
                                        // the block's first x.
                                        switch (TimeStreamShowMode)
                                        {
                                            case ContunueTimeStream.Overall:
                                                firstXValue = sig.sigProperties.FirstPointXValue;
                                                break;
                                            case ContunueTimeStream.Recent:
                                            case ContunueTimeStream.Middle:
                                                firstXValue = parFrame[0][parFrame[0].Length - 1];
                                                break;
                                        }
                                    }
                                }

                                double factor = sig.GetUnitFactor(0);
                                // Single pass: while x < start both indices advance together, then
                                // endIndex advances while x < end, and it stops at the first x ≥
                                // end. Offsets 0,1,2,3,4 with start 1.5 and end 3 give start 2 and
                                // end 3.
                                foreach (var xValue in parFrame[0])
                                {
                                    double x = (xValue - firstXValue) * factor;
                                    if (start > x)
                                    {
                                        startIndex++;
                                        endIndex = startIndex;
                                    }
                                    else if (end > x)
                                    {
                                        endIndex++;
                                    }
                                    else
                                        break;
                                }
                            }
                            if (!(endIndex < parFrame[0].Length))
                                endIndex = parFrame[0].Length - 1;

                            // Calculate end index & length & RMS value
                            double block = 0.0;
                            int index = 0;
                            // Sums y over startIndex through endIndex inclusive.
                            foreach (double yValue in parFrame[1])
                            {
                                if (index < startIndex)
                                { index++; continue; }
                                if (index++ > endIndex) break;
                                block += yValue * yValue;
                            }
                            sumOfSquares += block;
                            sampleCount += (ulong)(endIndex - startIndex + 1);
                        }
                        if (sampleCount > 0 && sumOfSquares > 0)
                            result = Math.Sqrt(sumOfSquares / sampleCount);
                    }
                    else
                    {
                        result = sig.GetRecordSignalRMSValue(sig.sigProperties.startXforRMS, sig.sigProperties.endXforRMS);
                    }
                }
                if (!double.IsNaN(result))
                {
                    sig.sigProperties.overallRMS = result;
                    sig.onTimeSignalRMSDone?.Invoke(sig, null);
					// Pauses 100 ms while eight or fewer signals are pending, 20 ms up to 32, and
					// 1 ms beyond that. SpinUntil with a false condition simply waits out the
					// timeout.
					var pendingCount = rmsDic.Count;
					var delayCount = pendingCount <= 8 ? 100 : pendingCount <= 32 ? 20 : 1;
					SpinWait.SpinUntil(() => false, delayCount);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Returns the RMS of recorded samples between startx and endx across frames, or NaN if
        /// none are found or the sum is zero. Sample index is (x - xStart) / xStep, and frame is
        /// that index divided by frameSize, truncated. Example: xStart 0, xStep 0.001, frameSize
        /// 1000, and x from 0.25 to 2.5 give frames 0 to 2. In-frame indices are 250 and 500, so
        /// 750 + 1000 + 501 = 2251 samples are summed.
        /// </summary>
        public double GetRecordSignalRMSValue(double startx, double endx)
        {
            double result = double.NaN;
            double sumOfSquares = 0;
            ulong sampleCount = 0;

            int frameSize = (int)this.FrameSize, frameCount = (int)this.FrameCount;
            double xStart = this.sigProperties.xStart, xStep = this.sigProperties.xStep;
			// A near-zero step is replaced by the sampling period.
			if (Math.Abs(xStep) < 0.000001d)
				xStep = 1.0 / sigProperties.samplingRate;
            // Both bounds at zero select the whole recording, ending at the x of its last sample.
            if (startx == endx && endx == 0)
            {
                startx = xStart;
                endx = xStart + xStep * frameSize * frameCount - xStep;
            }
            int frameStart = (int)((startx - xStart) / xStep / frameSize);
            int frameEnd = (int)((endx - xStart) / xStep / frameSize);
            if (frameStart < 0)
            {
                frameStart = 0;
            }
            if (!(frameStart < frameCount))
            {
                frameStart = frameCount - 1;
            }
            if (!(frameEnd < frameCount))
            {
                frameEnd = frameCount - 1;
            }
            // A negative end frame is moved to the last frame, not the first.
            if (frameEnd < 0)
            {
                frameEnd = frameCount - 1;
            }

            // In-frame offsets are relative to each chosen frame. The end offset is capped at
            // frameSize - 1, which matters when the end frame was clamped.
            int xIndexStart = (int)((startx - xStart) / xStep - frameStart * frameSize);
            int xIndexEnd = (int)((endx - xStart) / xStep - frameEnd * frameSize);
            if (xIndexStart < 0) xIndexStart = 0;
            if (xIndexEnd < 0) xIndexEnd = 0;
            if (!(xIndexEnd < frameSize))
                xIndexEnd = frameSize - 1;

            // Start and end in one frame: sums the inclusive index span.
            if (frameStart == frameEnd)
            {
                var frame = OnFrameDataRequired(frameStart);
                if (frame == null && this.Recording != null)
                    frame = this.Recording.GetSignalFrame(this, frameStart);
                if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                {
                    ApplyEUSetting(frame, default);
                    double block = 0.0;
                    int index = 0;
                    foreach (var yValue in frame[1])
                    {
                        if (index < xIndexStart)
                        { index++; continue; }
                        if (index++ > xIndexEnd) break;
                        block += yValue * yValue;
                    }
                    sumOfSquares += block;
                    sampleCount += (ulong)(xIndexEnd - xIndexStart + 1);
                }
            }
            else
            {
                var frame = OnFrameDataRequired(frameStart);
                if (frame == null && this.Recording != null)
                    frame = this.Recording.GetSignalFrame(this, frameStart);
                if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                {
                    ApplyEUSetting(frame, default);
                    double block = 0.0;
                    int xIndexS = 0;
                    foreach (var yValue in frame[1])
                    {
                        if (xIndexS++ < xIndexStart)
                            continue;
                        block += yValue * yValue;
                    }
                    sumOfSquares += block;
                    sampleCount += (ulong)(frame[1].Length - xIndexStart);

                    // 3-D signals, and 2-D signals from recordings other than MEASURE, read middle
                    // frames one at a time. Otherwise all middle frames come from a single range
                    // request.
                    if (this.Dimension == 3 || (this.Dimension == 2 && this.Recording.RecordingProperty.RecordingType != RecordingType.MEASURE))
                    {
                        for (int f = (frameStart + 1); f < frameEnd; f++)
                        {
                            frame = OnFrameDataRequired(f);
                            if (frame == null && this.Recording != null)
                                frame = this.Recording.GetSignalFrame(this, f);
                            if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                            {
                                ApplyEUSetting(frame, default);
                                block = 0.0;
                                foreach (var yValue in frame[1])
                                {
                                    block += yValue * yValue;
                                }
                                sumOfSquares += block;
                                sampleCount += (ulong)frame[1].Length;
                            }
                        }
                    }
                    else
                    {
                        if (frameStart < frameEnd - 1)
                        {
                            frame = OnFramesDataRequired(frameStart + 1, frameEnd - 1);
                            if (frame == null && this.Recording != null)
                                frame = this.Recording.GetSignalFrame(this, frameStart + 1, frameEnd - 1);
                            if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                            {
                                ApplyEUSetting(frame, default);
                                block = 0.0;
                                foreach (var yValue in frame[1])
                                {
                                    block += yValue * yValue;
                                }
                                sumOfSquares += block;
                                sampleCount += (ulong)frame[1].Length;
                            }
                        }
                    }
                    // The last frame contributes indices 0 through xIndexEnd.
                    frame = OnFrameDataRequired(frameEnd);
                    if (frame == null && this.Recording != null)
                        frame = this.Recording.GetSignalFrame(this, frameEnd);
                    if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                    {
                        ApplyEUSetting(frame, default);
                        block = 0.0;
                        int index = 0;
                        foreach (var yValue in frame[1])
                        {
                            if (index++ > xIndexEnd)
                                break;
                            block += yValue * yValue;
                        }
                        sumOfSquares += block;
                        sampleCount += (ulong)(xIndexEnd + 1);
                    }
                }
            }
            if (sampleCount > 0 && sumOfSquares > 0)
                result = Math.Sqrt(sumOfSquares / sampleCount);

            return result;
        }

        /// <summary>
        /// Min and max of recorded y values between startx and endx, using the same frame and index
        /// mapping as GetRecordSignalRMSValue. If no frame data is found, min stays MaxValue and
        /// max stays MinValue.
        /// </summary>
        public void GetRecordingSignalMinMaxValue(double startx, double endx, out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;

            int frameSize = (int)this.FrameSize, frameCount = (int)this.FrameCount;
            double xStart = this.sigProperties.xStart, xStep = this.sigProperties.xStep;
            if (Math.Abs(xStep) < 0.000001d)
                xStep = 1.0 / sigProperties.samplingRate;
            if (startx == endx && endx == 0)
            {
                startx = xStart;
                endx = xStart + xStep * frameSize * frameCount - xStep;
            }
            int frameStart = (int)((startx - xStart) / xStep / frameSize);
            int frameEnd = (int)((endx - xStart) / xStep / frameSize);
            if (frameStart < 0)
            {
                frameStart = 0;
            }
            if (!(frameStart < frameCount))
            {
                frameStart = frameCount - 1;
            }
            if (!(frameEnd < frameCount))
            {
                frameEnd = frameCount - 1;
            }
            if (frameEnd < 0)
            {
                frameEnd = frameCount - 1;
            }

            int xIndexStart = (int)((startx - xStart) / xStep - frameStart * frameSize);
            int xIndexEnd = (int)((endx - xStart) / xStep - frameEnd * frameSize);
            if (xIndexStart < 0) xIndexStart = 0;
            if (xIndexEnd < 0) xIndexEnd = 0;
            if (!(xIndexEnd < frameSize))
                xIndexEnd = frameSize - 1;

            if (frameStart == frameEnd)
            {
                var frame = OnFrameDataRequired(frameStart);
                if (frame == null && this.Recording != null)
                    frame = this.Recording.GetSignalFrame(this, frameStart);
                if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                {
                    ApplyEUSetting(frame, default);
                    int index = 0;
                    foreach (var yValue in frame[1])
                    {
                        if (index < xIndexStart)
                        { index++; continue; }
                        if (index++ > xIndexEnd) break;
                        min = Math.Min(min, yValue);
                        max = Math.Max(max, yValue);
                    }
                }
            }
            else
            {
                var frame = OnFrameDataRequired(frameStart);
                if (frame == null && this.Recording != null)
                    frame = this.Recording.GetSignalFrame(this, frameStart);
                if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                {
                    ApplyEUSetting(frame, default);
                    int xIndexS = 0;
                    foreach (var yValue in frame[1])
                    {
                        if (xIndexS++ < xIndexStart)
                            continue;
                        min = Math.Min(min, yValue);
                        max = Math.Max(max, yValue);
                    }

                    if (this.Dimension == 3 || (this.Dimension == 2 && this.Recording.RecordingProperty.RecordingType != RecordingType.MEASURE))
                    {
                        for (int f = (frameStart + 1); f < frameEnd; f++)
                        {
                            frame = OnFrameDataRequired(f);
                            if (frame == null && this.Recording != null)
                                frame = this.Recording.GetSignalFrame(this, f);
                            if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                            {
                                ApplyEUSetting(frame, default);
                                foreach (var yValue in frame[1])
                                {
                                    min = Math.Min(min, yValue);
                                    max = Math.Max(max, yValue);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (frameStart < frameEnd - 1)
                        {
                            frame = OnFramesDataRequired(frameStart + 1, frameEnd - 1);
                            if (frame == null && this.Recording != null)
                                frame = this.Recording.GetSignalFrame(this, frameStart + 1, frameEnd - 1);
                            if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                            {
                                ApplyEUSetting(frame, default);
                                foreach (var yValue in frame[1])
                                {
                                    min = Math.Min(min, yValue);
                                    max = Math.Max(max, yValue);
                                }
                            }
                        }
                    }
                    frame = OnFrameDataRequired(frameEnd);
                    if (frame == null && this.Recording != null)
                        frame = this.Recording.GetSignalFrame(this, frameEnd);
                    if (frame != null && frame.Length > 1 && frame[1] != null && frame[1].Length > 0)
                    {
                        ApplyEUSetting(frame, default);
                        int index = 0;
                        foreach (var yValue in frame[1])
                        {
                            if (index++ > xIndexEnd)
                                break;
                            min = Math.Min(min, yValue);
                            max = Math.Max(max, yValue);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Overridable hook; the base version does nothing.
		/// </summary>
		protected virtual void CalculateShakerShockVel(double[][] values)
		{
		}

		/// <summary>
		/// Rescales in place as y * factor + offset, e.g. factor 2 and offset 1 turn 3 into 7. A
		/// null array is ignored.
		/// </summary>
		protected void ApplyFactorAndOffset(double[] val, double factor, double offset)
		{
			if (val == null)
				return;
			for (int j = 0; j < val.Length; j++)
			{
				val[j] = (val[j] * factor) + offset;
			}
		}

		/// <summary>
		/// The base version returns 0. The range code multiplies x offsets by this value, so
		/// subclasses supply the real factor.
		/// </summary>
		protected internal virtual double GetUnitFactor(int dimension)
		{
			return 0;
		}

		/// <summary>
		/// The base version returns 0; subclasses may override it.
		/// </summary>
		protected internal virtual double GetUnitOffset(int dimension)
		{
			return 0;
		}
	}
}
