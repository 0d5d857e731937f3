/*
 * Writes signals to a tab- or comma-separated text file. Each export starts with "Label:" lines
 * that pair a label and a value with the separator, then axis details, then numeric rows.
 * Write(ISignal) opens the file, appending for all-in-one exports and creating it otherwise, then
 * runs WriteSignal. Write(IRecording) opens it for append, stores the source recording and runs
 * DoWrite. Both paths call WriteProperties and WriteAxisRelevant before a row writer: multi-frame
 * sheet, block per frame, or signals side by side. The writers share m_asciiSigProps,
 * srcRecording, batchedColumns and the stream, and report progress and cancellation through
 * ExportStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;    ///<summary>FileStream</summary>
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using System.Diagnostics;
using Common;
using Common.Spider;
using EDM.RecordingInterface;
using ASAM.ODS.NVH;

namespace EDM.Recording
{
    /// <summary>
    /// ASCIIWriter
    /// </summary>
    public class ASCIIWriter : CommonRecordingWriter
    {
        /// <summary>
        /// Created by each implemented Write overload, and every header and row writer writes
        /// through it; WriteSignal and DoWrite close it on their normal paths, so an instance holds
        /// an open stream only while one Write call is running.
        /// </summary>
        private StreamWriter streamWriter=null;
        /// <summary>
        /// Properties of the signal being written. Write(IRecording) takes them from the ASCII
        /// recording's first signal, WriteSignal from the signal passed in, and DoWrite replaces
        /// them with each group's first signal. WriteProperties, WriteAxisRelevant and the row
        /// writers all read it, so it must be set before any of them runs.
        /// </summary>
        private SignalProperties m_asciiSigProps = null;
        /// <summary>
        /// Recording whose frames are read when the single-signal row writers run with writeSignal
        /// false; only Write(IRecording) sets it, and DoWrite returns false while it is null.
        /// </summary>
        private IRecording srcRecording = null;
        /// <summary>
        /// Number of Y values each frame contributes per X value in the single-signal writers. The
        /// paired complex formats (real/imaginary and the magnitude/phase variants) set it to 2,
        /// and the row loops then read positions 2*i and 2*i+1 of a frame's Y array instead of
        /// position i.
        /// </summary>
        private int batchedColumns = 1;  // export X Y1 Y2 Y3 Y4, in this case batchedColumns is 4

        #region constructors of ASCIIWriter
        /// <summary>
        /// constructor of the Normal ASCIIWriter
        /// </summary>
        public ASCIIWriter()
        {
        }
        #endregion

        /// <summary>
        /// True when the writer's recording is an ASCIIRecording flagged for CSV output; the
        /// property uses an as-cast, so reading it when Recording is another type throws a
        /// NullReferenceException.
        /// </summary>
        public bool IsCSV
        {
            get{return (this.Recording as ASCIIRecording).CSVFormat;}
        }
        /// <summary>
        /// The writer's Recording viewed as an ASCIIRecording, or null when it is of another type;
        /// WriteProperties reads the per-channel sensitivities to export from it.
        /// </summary>
        public ASCIIRecording ASCIIRec
        {
            get { return this.Recording as ASCIIRecording; }
        }
        /// <summary>
        /// Delimiter placed between a header label and its value and after each numeric column: a
        /// comma for CSV files and a tab otherwise, so one code path produces both file formats.
        /// </summary>
        public string Separator
        {
                get 
                {
                    if (IsCSV) return ",";
                    return "\t";
                }
        }

        #region common functions
        /// <summary>
        /// Formats a whole number of seconds as hours, minutes and seconds; WriteProperties rounds
        /// the elapsed and remaining test times to whole seconds before calling it.
        /// </summary>
        public string GetDigitalTimeString(int seconds)
        {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            return GetDigitalTimeString(ts);
        }
        /// <summary>
        /// Hours come from the floored TotalHours rather than the Hours component, so spans of a
        /// day or more keep counting upward: 90061 seconds gives 25:01:01, not 01:01:01. Each field
        /// is padded to at least two digits.
        /// </summary>
        public string GetDigitalTimeString(TimeSpan ts)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", Convert.ToInt32(Math.Floor(ts.TotalHours))
                    , ts.Minutes, ts.Seconds);
        }

        /// <summary>
        /// Chooses how often, in loop passes, the writers check for cancellation and report
        /// progress, so long exports do not raise an update on every pass. Up to 10 gives 1, up to
        /// 100 gives 5, up to 1000 gives 20, up to 10000 gives 50, anything larger gives 100. For
        /// 250 frames the check runs at indices 0, 20, 40 and so on. Zero and negative counts fall
        /// into the first bucket and give 1.
        /// </summary>
        public static int CalculateStep(int cout)
        {
            int step = 5;
            if (cout <= 10) step = 1;
            else if (cout > 10 && cout <= 100) step = 5;
            else if (cout > 100 && cout <= 1000) step = 20;
            else if (cout > 1000 && cout <= 10000) step = 50;
            else step = 100;
            return step;
        }
        /// <summary>
        /// Rounds away long runs of zeros or nines in the decimal part of a value's
        /// invariant-culture string, so floating-point noise such as 0.1249997 becomes 0.125. It
        /// scans the digits after the last '.', finds the longest run of '0' and the longest run of
        /// '9', and rounds only when the winning run has at least minFloatNums digits. isNiced
        /// reports whether rounding happened. A string with no '.', such as that of an integer
        /// value, is returned unchanged.
        /// </summary>
        public double GetNiceNumberEx(double input,out bool isNiced)
        {
            isNiced = false;
            string str = input.ToString(CultureInfo.InvariantCulture);
            int minFloatNums = 3;  //every number moved right from the third digit will be killed no matter what
            int decimalIdx = str.LastIndexOf('.');
            if (decimalIdx > -1)   //has decimal
            {
                // zerosBeginIdx ends as the string index of the digit just before the longest zero
                // run, so zerosBeginIdx - decimalIdx is the number of decimals to keep when
                // cutting that run off.
                int zerosBeginIdx = 0;
                int tailZeros = 0; //serial zeros
                int longestZeros = 0;
                int endofZerosIdx = 0;   //position where serial zero end at

                // Scans right to left, and a zero run is measured when a non-zero digit closes it,
                // with endofZerosIdx holding the run's rightmost zero. Trace for the string
                // "1.2300045" (decimalIdx 1): the zeros at indices 4 to 6 are closed by '3' at
                // index 3, giving longestZeros 3 and zerosBeginIdx 6 - 3 = 3.
                for (int i = str.Length - 1; i > decimalIdx; i--)
                {
                    char ch = str[i];
                    if (ch == '0')
                    {
                        if (tailZeros == 0)
                            endofZerosIdx = i;
                        tailZeros++;
                    }
                    else//serial zero ends
                    {
                        // Using >= lets a run found later replace an earlier run of equal length;
                        // since the scan moves leftward, a tie goes to the run nearer the decimal
                        // point.
                        if (tailZeros >= longestZeros)
                        {
                            zerosBeginIdx = endofZerosIdx - tailZeros;  //the beginning of zeros serial: makes you shorter 
                            longestZeros = tailZeros;
                        }
                        tailZeros = 0;
                    }
                }
                // A zero run that reaches the first decimal digit is never closed inside the loop,
                // so it is measured here.
                if (tailZeros >= longestZeros)
                {
                    zerosBeginIdx = endofZerosIdx - tailZeros;  //the beginning of zeros serial: makes you shorter 
                    longestZeros = tailZeros;
                }

                //deal with decimal
                int followingNineIndex = 0;
                int longestNines = 0;
                int ninesBeginIdx = 0;  //begin of 9s
                tailZeros = 0;

                // Scans left to right for runs of '9', reusing tailZeros as the nine counter.
                // Unlike the zero scan, followingNineIndex is the index of the run's first nine,
                // so keeping followingNineIndex - decimalIdx - 1 decimals drops the nines and lets
                // Math.Round carry into the digit before them. Trace for "0.1249997": the nines at
                // indices 5 to 7 are closed by '7', giving longestNines 3 and followingNineIndex
                // 5.
                for (int i = decimalIdx + 1; i < str.Length; i++)
                {
                    char ch = str[i];
                    if (ch == '9')
                    {
                        if (tailZeros == 0)
                            ninesBeginIdx = i;
                        tailZeros++;
                    }
                    else
                    {
                        if (tailZeros >= longestNines)
                        {
                            followingNineIndex = ninesBeginIdx;
                            longestNines = tailZeros;
                        }
                        tailZeros = 0;
                    }
                }
                // Closes a run of nines that reaches the last digit; here the test is strict, so
                // this trailing run does not replace an earlier run of the same length.
                if (tailZeros > longestNines)
                {
                    followingNineIndex = ninesBeginIdx;
                    longestNines = tailZeros;
                }

                //begin to make decision: zeros x nines
                if (longestZeros > longestNines && longestZeros >= minFloatNums)
                {
                    // Zeros win. When the nine run ends exactly where the zero run starts, as in
                    // "1.2999000001", rounding at the zeros would keep the nines, so it rounds
                    // before them instead: Round(x, 3 - 1 - 1 = 1) gives 1.3. Otherwise, for
                    // "1.2300045", Round(x, 3 - 1 = 2) gives 1.23.
                    isNiced = true;
                    return followingNineIndex + longestNines == zerosBeginIdx + 1
                        ? Math.Round(input, followingNineIndex - decimalIdx - 1)
                        : Math.Round(input, zerosBeginIdx - decimalIdx);
                }
                else if (longestNines > longestZeros && longestNines >= minFloatNums)
                {
                    // Nines win: for "0.1249997", Round(x, 5 - 1 - 1 = 3) gives 0.125, the carry
                    // from rounding removing the nines.
                    isNiced = true;
                    return Math.Round(input, followingNineIndex - decimalIdx - 1);
                }
                else if (longestNines == longestZeros && longestZeros >= minFloatNums)//consider the distance to floating point
                {
                    // Equal runs of at least minFloatNums digits: the run that starts nearer the
                    // decimal point decides where to round, leaving fewer decimals.
                    isNiced = true;
                    return zerosBeginIdx < followingNineIndex
                        ? Math.Round(input, zerosBeginIdx - decimalIdx)
                        : Math.Round(input, followingNineIndex - decimalIdx - 1);
                }
            }

            // Reached when the string has no '.', or when neither run reaches minFloatNums digits;
            // "1.2345" has runs of length 0 and keeps all its digits.
            return input;
        }
        #endregion

        #region DoWrite
        /// <summary>
        /// Writes the header lines, each a label, the separator and a value. Most lines depend on a
        /// flag in the manager's SignalExportTemplate. The bar-code lines (file name, part number,
        /// serial number) and the device serial number line appear whenever their value is set.
        /// When signals is given, as on DoWrite's grouped path, it replaces the recording's signal
        /// list for the name line and for the trailing run and test details.
        /// </summary>
        private void WriteProperties(List<ISignal> signals = null)
        {
            SigExportTemplate tempTemplate = RecordingManager.Manager.SignalExportTemplate;
            RecordingProperty recordingProperty = Recording.RecordingProperty;
            // The cast assumes Recording is a CommonRecording; barCode is then dereferenced by the
            // user line and the bar-code lines.
            BarCodeProperty barCode = (this.Recording as CommonRecording).BarCodeProperty;

            if (tempTemplate.isGeneratedFrom)
                streamWriter.Write("Software Used:" + Separator 
                    + "DalreDex EDMSoftware Ver." + recordingProperty.SavingVersion 
                    + "\r\n");

            if (tempTemplate.isInstrument)
                streamWriter.Write("Instrument Used:" + Separator + recordingProperty.Instruments + "\r\n");
            if (tempTemplate.isTestNotes)
                streamWriter.Write("Test Notes:" + Separator + recordingProperty.TestNote + "\r\n");
            // When the signal's generated time is DateTime.MinValue the recording's create time is
            // written instead; either one is formatted with the default DateTime ToString of the
            // current culture.
            if (tempTemplate.isGeneratedTime)
                streamWriter.Write("Data Acquisition Time:" + Separator 
                    + ((m_asciiSigProps.generatedTime._DateTime == DateTime.MinValue) ? recordingProperty.CreateTime : m_asciiSigProps.generatedTime._DateTime).ToString() + "\r\n");
            // The export-time line writes the recording's CreateTime, the same value the
            // acquisition-time line falls back to.
            if (tempTemplate.isSaveTime)
                streamWriter.Write("Signal Exported Time:" + Separator + recordingProperty.CreateTime.ToString() + "\r\n");
            if (recordingProperty.DeviceSNs != null)
                streamWriter.Write(Common.CommonConstant.TxtMasterSN + Separator + recordingProperty.DeviceSNs + "\r\n");

            // The user line prefers the bar-code user number, then the manager's current user,
            // then the user stored on the recording, which WriteSignal copies over from the
            // signal's own recording.
            if (tempTemplate.isUser)
            {
                if (!string.IsNullOrEmpty(barCode.UserNum))
                {
                    streamWriter.Write("User:" + Separator + barCode.UserNum + "\r\n");
                }
                else streamWriter.Write("User:" + Separator + (string.IsNullOrEmpty(RecordingManager.Manager.CurrentUser) ? recordingProperty.User : RecordingManager.Manager.CurrentUser) + "\r\n");
            }
            // In the grouped layout the names are joined with the separator and prefixed by the
            // first signal's recording name and a colon, for example "Run1:Acc1", a separator,
            // then "Acc2", matching one Y column per signal in WriteMulitSignalsAsSheet. In other
            // layouts the single stored signal name is written.
            if (tempTemplate.isSignalName)
            {
                string signalNames = m_asciiSigProps.signalName;
                if (ExportStatus!=null && ExportStatus.Save2OneTxtFileType == BuildAllInOneASCII.EachSignalHasSeperateFrame &&
                    signals != null && signals.Count > 0)
                {
                    signalNames = "";
                    signals.ForEach(p => { signalNames = signalNames + (string.IsNullOrEmpty(signalNames) ? "" : Separator) + p.Name; });
                    signalNames = (signals[0].Recording == null ? "" : signals[0].Recording.RecordingProperty.RecordingName + ":")+signalNames;
                }
                streamWriter.Write("Signal Name:" + Separator + signalNames + "\r\n");

            }
            // The sampling rate is rounded to a whole number and suffixed with Hz, so 2560.4 is
            // written as "2560Hz".
            if (tempTemplate.isSamplingRate)
            {
                string strValue = String.Empty;
                strValue = String.Format("{0}Hz", Math.Round(m_asciiSigProps.samplingRate));

                streamWriter.Write("Sample Rate:" + Separator + strValue + "\r\n");
            }

            // Spectra report a line count here rather than a block size. Time exports whose source
            // recording's first signal is an acoustic time signal report that signal's frame size.
            // All others report the stored block size.
            if (tempTemplate.isBlockSize)
            {
                if (m_asciiSigProps.SignalType == SignalType.Frequency)
                {
                    if (m_asciiSigProps.liveSignalType == LiveSignalType.SpiderRandom
                        || m_asciiSigProps.isVCSRandomSignal)
                    {
                        // For random-test spectra the count is derived: samplingRate / xStep
                        // rounded to an integer, then multiplied by 400 and divided by 1024 in
                        // integer arithmetic. With samplingRate 2048 and xStep 1 this gives 2048 *
                        // 400 / 1024 = 800. Other spectra write the stored NumberOfLines.
                        int FinalFrequencyResolution = (int)Math.Round(m_asciiSigProps.samplingRate / m_asciiSigProps.xStep);
                        streamWriter.Write("Number of Lines:" + Separator + (FinalFrequencyResolution * 400 / 1024).ToString() + "\r\n");                        
                    }
                    else
                    {
                        streamWriter.Write("Number of Lines:" + Separator + (m_asciiSigProps as FrequencyDomainSignalProperties).NumberOfLines.ToString() + "\r\n");
                    }                    
                }
                else if (srcRecording != null && srcRecording.Signals != null && srcRecording.Signals[0] != null
                    && srcRecording.Signals[0].Properties.SignalType == SignalType.Time
                    && srcRecording.Signals[0].Properties.nvhType == _NVHType.Acoustic)
                {
                    streamWriter.Write("Block Size:" + Separator + srcRecording.Signals[0].FrameSize.ToString() + "\r\n");
                }
                else
                {
                    streamWriter.Write("Block Size:" + Separator + m_asciiSigProps.blockSize.ToString() + "\r\n");
                }                
            }
            // The bar-code fields are written whenever they are non-empty, independent of the
            // template flags.
            if (!string.IsNullOrEmpty(barCode.FileName))
            {
                streamWriter.Write("File Name:" + Separator + barCode.FileName + "\r\n");
            }
            if (!string.IsNullOrEmpty(barCode.PartNum))
            {
                streamWriter.Write("Part Num:" + Separator + barCode.PartNum + "\r\n");
            }
            if (!string.IsNullOrEmpty(barCode.SerialNum))
            {
                streamWriter.Write("Serial Num:" + Separator + barCode.SerialNum + "\r\n");
            }

            if (tempTemplate.isNVHType)
            {
                NVHTypeList nvhListDebug = new NVHTypeList();
                streamWriter.Write("NVH Type:" + Separator + nvhListDebug.Find(m_asciiSigProps.nvhType) + "\r\n");
            }
            if (tempTemplate.isAcqCalcMethod)
            {
                AcqCalcMethodList calcArray = new AcqCalcMethodList();
                streamWriter.Write("Acquisition/Calculation Method:" + Separator + calcArray.Find(m_asciiSigProps.acqCalcMethod) + "\r\n");
            }
            // One line per entry in the recording's ExportInputChannelSensitivities, such as
            // "Sensitivity of Ch1:" followed by the separator and the value. The value is
            // formatted with ExportCultureInfo, the thread's UI culture, so its decimal mark
            // follows that culture.
            string sensitivityTag = "Sensitivity of {0}:";
            if (tempTemplate.isInputChannelSensitivity
                && ASCIIRec.ExportInputChannelSensitivities != null)
            {
                string channelSensitivityLine = "";
                foreach (string signalName in ASCIIRec.ExportInputChannelSensitivities.Keys)
                {
                    channelSensitivityLine = string.Format(sensitivityTag, signalName);
                    string channelSensitivitys = string.Format(ExportCultureInfo, "{0}", ASCIIRec.ExportInputChannelSensitivities[signalName]);
                    streamWriter.Write(channelSensitivityLine + Separator + channelSensitivitys + "\r\n");
                }
            }

            // Spectrum-only lines; the cast assumes every frequency signal carries
            // FrequencyDomainSignalProperties. Damping ratio and resonant frequency are written
            // for signals flagged isMDA_FRS and do not depend on the template.
            if (m_asciiSigProps.signalType == SignalType.Frequency)
            {
                FrequencyDomainSignalProperties tempProp = m_asciiSigProps as FrequencyDomainSignalProperties;
                if (tempProp.isMDA_FRS)
                {
                    //of FRS Signal
                    streamWriter.Write("Damping Ratio:" + Separator + tempProp.dampingRatio.ToString() + "\r\n");
                    streamWriter.Write("Resonant Frequency:" + Separator + tempProp.resonantFrequency.ToString() + "\r\n");
                }
                if (tempTemplate.isAmplitudeScaling)
                {
                    AmplitudeScalingList amplitudeScalingList = new AmplitudeScalingList();
                    streamWriter.Write("Amplitude Scaling:" + Separator + amplitudeScalingList.Find(tempProp.amplitudeScaling) + "\r\n");
                }
                if (tempTemplate.isAverageMode)
                    streamWriter.Write("Average Mode:" + Separator + tempProp.averageMode.ToString() + "\r\n");
                if (tempTemplate.isNumberOfAverages)
                    streamWriter.Write("Number of Averages:" + Separator + tempProp.numberOfAverages.ToString() + "\r\n");
                if (tempTemplate.isSpectrumFormat)
                {
                    SpectrumFormatList spectrumFormatList = new SpectrumFormatList();
                    streamWriter.Write("Spectrum Format:" + Separator + spectrumFormatList.Find(tempProp.spectrumFormat) + "\r\n");
                }
                if (tempTemplate.isWindowType)
                {
                    WindowsTypeList windowArrayEx = new WindowsTypeList();
                    streamWriter.Write("Window Type:" + Separator + windowArrayEx.Find(tempProp.windowType) + "\r\n");
                }
                // Window parameters depend on the window type. Hanning and FlatTop write a damping
                // factor, and Uniform and FlatTop write start and duration times. FlatTop
                // therefore gets all three lines, Hanning and Uniform get some of them, and other
                // windows get none.
                if (tempTemplate.isWindowParameters)
                {
                    if (tempProp.windowType == _WindowType.Hanning
                        || tempProp.windowType == _WindowType.FlatTop)
                        streamWriter.Write("Window Damping Factor:" + Separator + tempProp.dampingFactor.ToString() + "\r\n");
                    if (tempProp.windowType == _WindowType.Uniform
                        || tempProp.windowType == _WindowType.FlatTop)
                    {
                        streamWriter.Write("Window Start Time:" + Separator + tempProp.windowStartTime.ToString() + "\r\n");
                        streamWriter.Write("Window Duration Time:" + Separator + tempProp.windowDurationTime.ToString() + "\r\n");
                    }
                }
                if (tempTemplate.isWindowCorretionMode)
                {
                    streamWriter.Write("Window Correction Mode:" + Separator + tempProp.windowCorrectionMode.ToString() + "\r\n");
                }
				// Energy and amplitude factors are formatted with the export (UI) culture, while
				// most other numeric header values use the default ToString of the current
				// culture.
				if (tempTemplate.isEnergyFactor) streamWriter.Write("Energy Factor:" + Separator + tempProp.energyFactor.ToString(ExportCultureInfo) + "\r\n");
				if (tempTemplate.isAmplitudeFactor) streamWriter.Write("Amplitude Factor:" + Separator + tempProp.amplitudeFactor.ToString(ExportCultureInfo) + "\r\n");
            }
            // Run folder, test name and test-status lines are written only when exactly one signal
            // is exported and it has recording properties. Any exception thrown in this section is
            // caught and dropped, so the header lines already written stay and the export goes on.
            try
            {
                List<ISignal> tempSignals = signals??this.Recording.Signals;
                if (tempSignals != null && tempSignals.Count == 1 && tempSignals[0].Properties.RecordingProperties != null)
                {
                    // Run folder and test name are read as string parameters under these keys and
                    // are skipped when empty.
                    string run_folder = tempSignals[0].GetParameter<string>("_CI_testRunfolder");
                    if (!string.IsNullOrEmpty(run_folder))
                    {
                        streamWriter.Write("Run Folder:" + Separator + run_folder + "\r\n");
                    }
                    string test_name = tempSignals[0].GetParameter<string>("_CI_testName");
                    if (!string.IsNullOrEmpty(test_name))
                    {
                        streamWriter.Write("Test Name:" + Separator + test_name + "\r\n");
                    }
                    tempSignals[0].GetFrame(0);
                    MeasurementConfigType measureType = tempSignals[0].Properties.RecordingProperties.MeasurementType;
                    // VCS measurements get three lines per signal. Elapsed and remaining times are
                    // rounded to the nearest second by adding 0.5 before truncation, so 59.6 s
                    // gives 00:01:00. The test level is written as a percentage with two decimals
                    // in the installed UI culture, so level 0.5 gives "50%".
                    if (measureType.IsVCSSystem())
                    {
                        foreach (ISignal sig in tempSignals)
                        {
                            streamWriter.Write("Elapsed Time:" + Separator + GetDigitalTimeString( (int)((sig.Properties.vcsProperties.fullLevelElapsed +0.5)) ) + "\r\n");
                            streamWriter.Write("Remaining Time:" + Separator + GetDigitalTimeString( (int)((sig.Properties.vcsProperties.remaining+0.5)) )+ "\r\n");
                            streamWriter.Write("Test Level:" + Separator + Math.Round(sig.Properties.vcsProperties.level * 100, 2).ToString(CultureInfo.InstalledUICulture) + "%\r\n");
                        }
                    }
                    // Random and RORSOR measurements write a DOF line per signal, preceded by an
                    // overall gRMS line, rounded to seven decimals, for vibration spectra.
                    if (measureType.IsRandom() || measureType.IsRORSOR())
                    {
                        foreach (ISignal sig in tempSignals)
                        {
                            if (sig.Type == SignalType.Frequency && sig.Properties.NvhType == _NVHType.Vibration)
                            {
                                streamWriter.Write("Overall gRMS:" + Separator + Math.Round(sig.Properties.overallRMS, 7).ToString(CultureInfo.InstalledUICulture) + "\r\n");
                            }
                            streamWriter.Write("DOF:" + Separator + sig.Properties.vcsProperties.DOF.ToString(CultureInfo.InstalledUICulture) + "\r\n");
                            
                        }
                    }
                }
            }
            catch { ;}
        }

        /// <summary>
        /// Writes the axis header lines for the signal in m_asciiSigProps. For spectra it first
        /// writes the Y display format and the default spectrum type chosen by the manager's export
        /// settings. X start, step and units are taken from sigForUnit, the first signal of
        /// signalList when given, otherwise the ASCII recording's first signal.
        /// </summary>
        private void WriteAxisRelevant(List<ISignal> signalList = null)
        {
            SigExportTemplate tempTemplate = RecordingManager.Manager.SignalExportTemplate;
            RecordingProperty recordingProperty = m_asciiSigProps.RecordingProperties;
            ASCIIRecording asciiRec = (this.Recording as ASCIIRecording);
            // The ASCII recording's first signal is read before signalList is checked, so that
            // recording must hold at least one signal even when a list is passed.
            ISignal sigForUnit = asciiRec.Signals[0];           // The signal we used to get overall unit
            if (signalList != null)
                sigForUnit = signalList[0];

            if (m_asciiSigProps.SignalType == SignalType.Frequency)
            {
                FrequencyDomainSignalProperties tempProp = m_asciiSigProps as FrequencyDomainSignalProperties;
                DisplayFormat expectedDF;   
                DisplayFormatY expectedDFY;
                _SpectrumScalingType expectedSST;
                // The export setting depends on NVH type, histogram status and octave type.
                // Assigning the chosen format to sigForUnit changes the signal itself, so later
                // GetFrame calls return data in that format. DoWrite's grouped path saves and
                // restores each signal's format around this.
                RecordingManager.Manager.GetSpectrumFormatExportSetting(tempProp.NvhType, tempProp.isHistogram|| tempProp.isSLMHistogram, tempProp.octaveType, out expectedDF, out expectedDFY, out expectedSST);
                sigForUnit.DisplayFormat = expectedDF;

                DisplayFormatYList yFList = new DisplayFormatYList();
                string strInfo = yFList.Find(expectedDFY);
                streamWriter.Write("Display Format of Y:" + Separator + strInfo + "\r\n");

                // Sound and order signals are written with "NA" as spectrum type. The squared sign
                // is replaced by "^2" here and in the unit labels, keeping those header values in
                // plain ASCII.
                if (sigForUnit.Properties.NvhType != _NVHType.Sound && sigForUnit.Properties.NvhType != _NVHType.Order)  
                {
                  SpectrumScalingTypeList sstList = new SpectrumScalingTypeList();
                  string strSSTInfo = sstList.Find(expectedSST);
                  streamWriter.Write("Default Spectrum Type:" + Separator + strSSTInfo.Replace("²","^2") + "\r\n");    
                }
                else
                {
                    streamWriter.Write("Default Spectrum Type:" + Separator + @"NA" + "\r\n");    
                }
            }
            // Start and step lines are written only when X values are implicit (a start plus a
            // fixed step) and, for spectra, only when the octave type is unknown.
            if (tempTemplate.isXAxisStart_Step)
            {
                    if (!m_asciiSigProps.isXDataExplicit)
                    {
                        if (!(m_asciiSigProps is FrequencyDomainSignalProperties) || (m_asciiSigProps as FrequencyDomainSignalProperties).octaveType == OctaveType.UnKnown)
                        {
                            bool isNiced = false;
                            double start = 0;

                            // The start is cleaned with GetNiceNumberEx. Acoustic VCS shock
                            // signals replace it with the cleaned first X value of frame 0 when
                            // that frame has data.
                            start = GetNiceNumberEx(m_asciiSigProps.xStart,out isNiced);

                            if (m_asciiSigProps.isVCSShockSignal
                                && m_asciiSigProps.nvhType == _NVHType.Acoustic)
                            {
                                double[][] xyPointsTemp = sigForUnit.GetFrame<double>(0, sigForUnit.DisplayFormat, ZAxisQuantity.NotUsed);
                                if (xyPointsTemp != null && xyPointsTemp[0] != null)
                                {
                                    start = GetNiceNumberEx(xyPointsTemp[0][0],out isNiced);
                                }
                            }
                            // Live non-spectrum signals on a time axis start at 0, unless they are
                            // ODS signals exporting a portion from a non-zero index. The start is
                            // then duration * startIndex / frameSize in seconds, converted to the
                            // axis unit. Duration 10 s, frame size 1000 and start index 250 give
                            // 2.5 s, written as 2500 for milliseconds or about 0.0417 for minutes.
                            if (sigForUnit is ILiveSignal && sigForUnit.Properties.SignalType != SignalType.Frequency)
                            {
                                if (CommonSignal.IsTimeUnit(sigForUnit.GetUnit(0)))
                                {
                                    if (!(sigForUnit is ODSSignal) || (sigForUnit as ODSSignal).PortionExportStartXIndex == 0 || !(sigForUnit as ODSSignal).IsPortionExport) start = 0;
                                    else
                                    {
                                        start = sigForUnit.Properties.duration * (sigForUnit as ODSSignal).PortionExportStartXIndex / sigForUnit.FrameSize;
                                        if (CommonSignal.IsMilliSecondUnit(sigForUnit.GetUnit(0))) start *= 1000;
                                        else if (CommonSignal.IsHourUnit(sigForUnit.GetUnit(0))) start /= 3600;
                                        else if (CommonSignal.IsMinuteUnit(sigForUnit.GetUnit(0))) start /= 60;
                                    }
                                }
                            }

                            // The step comes from sigForUnit, not from m_asciiSigProps. A zero
                            // step is written with plain ToString as "0", and any other value in
                            // E8 notation, such as 1.00000000E-003 for 0.001.
                            double step = sigForUnit.Properties.xStep;

                            string append = start.ToString("E8");
                            streamWriter.Write("X Axis Start Value:" + Separator + append + "\r\n");
                            string tStep = step==0?step.ToString():step.ToString("E8");
                            streamWriter.Write("X Axis Step:" + Separator + tStep + "\r\n");
                        }
                    }
            }
            // The per-signal layouts (separate frames, or no all-in-one file) write the stored X
            // unit; the combined layout writes axis 0's export label from sigForUnit with "²" as
            // "^2".
            if (tempTemplate.isXUnit)
            {
                if(ExportStatus!=null && (ExportStatus.Save2OneTxtFileType == BuildAllInOneASCII.EachSignalHasSeperateFrame 
                        || ExportStatus.Save2OneTxtFileType == BuildAllInOneASCII.NoneAllInOne))
                {
                    streamWriter.Write("X Axis Unit:" + Separator + m_asciiSigProps.UnitX + "\r\n");
                }
                else
                {
                    streamWriter.Write("X Axis Unit:" + Separator + (sigForUnit as CommonSignal).GetExportLabel(0).Replace("²", "^2") + "\r\n");
                }
            }
            // The Y unit is axis 1's export label. When several signals share the grouped layout,
            // every signal's label is joined with the separator so each Y column has its own unit.
            if (tempTemplate.isYUnit)
            {
                //set yunit for all_in_one
                string labelY = (sigForUnit as CommonSignal).GetExportLabel(1);
                if (ExportStatus != null && ExportStatus.Save2OneTxtFileType == BuildAllInOneASCII.EachSignalHasSeperateFrame &&
                    signalList != null && signalList.Count>1)
                {
                    labelY = "";
                    signalList.ForEach(p => { labelY = labelY + (string.IsNullOrEmpty(labelY) ? "" : Separator) + (p as CommonSignal).GetExportLabel(1); });
                }
                labelY = labelY.Replace("²", "^2");
                streamWriter.Write("Y Axis Unit:" + Separator + labelY + "\r\n");
            }
        }

        /// <summary>
        /// Builds the row labels for an SLM frame. The shared label template is cloned so that
        /// filling in its placeholders leaves the constant untouched. Entries 9 and 10 become the
        /// time and frequency weighting letters. Entries 2 to 4 are format strings filled with both
        /// letters, and entries 5 to 8 with the frequency letter alone.
        /// </summary>
        public string[] GetSLMLabels(double weightingTime, double weightingType)
        {
            string[] labels = Common.CommonConstant.SLMValueFormat.Clone() as string[];
            string timeWeighting = string.Empty;
            string frequencyWeighting = string.Empty;
            bool isNiced;
            // The weighting time is cleaned with GetNiceNumberEx first, so a stored value carrying
            // floating-point noise still equals one of the exact constants below; any other value
            // maps to "C".
            double niceTime = GetNiceNumberEx(weightingTime, out isNiced);
            if (niceTime == 0.125)
            {
                timeWeighting = "F";
            }
            else if (niceTime == 1)
            {
                timeWeighting = "S";
            }
            else if (niceTime == 0.035)
            {
                timeWeighting = "I";
            }
            else
            {
                timeWeighting = "C";
            }
            labels[9] = timeWeighting;

            // The weighting type arrives as a double and is cast to int and then to
            // _AcousticWeighting; values other than A, B, C and D keep the default "Z".
            _AcousticWeighting weighting = (_AcousticWeighting)(int)weightingType;
            frequencyWeighting = "Z";
            switch (weighting)
            {
                case _AcousticWeighting.A:
                    frequencyWeighting = "A";
                    break;
                case _AcousticWeighting.B:
                    frequencyWeighting = "B";
                    break;
                case _AcousticWeighting.C:
                    frequencyWeighting = "C";
                    break;
                case _AcousticWeighting.D:
                    frequencyWeighting = "D";
                    break;
            }
            labels[10] = frequencyWeighting;

            for (int i = 2; i <= 4; i++)
            {
                labels[i] = string.Format(labels[i], frequencyWeighting, timeWeighting);
            }
            for (int i = 5; i <= 8; i++)
            {
                labels[i] = string.Format(labels[i], frequencyWeighting);
            }
            return labels;
        }
        #endregion

        #region make MultFrm SigAsSheet
        /// <summary>
        /// Write MulitpleFrames Signal As Sheet
        /// </summary>
        private void WriteMulitFrmSignalAsSheet(bool writeSignal)
        {
            // Lays out a multi-frame spectrum as a sheet with one X column and one Y column per
            // frame. Frames are first read into memory (10 to 30% progress), then written row by
            // row (30 to 100%). With writeSignal true frames come from the ASCII recording's first
            // signal, otherwise from srcRecording by that signal's index. The debug assertion
            // requires a frequency signal.
            Debug.Assert(m_asciiSigProps.signalType == SignalType.Frequency);
            Action<ExportStatus> sAction = DelExportStatus;
            ExportStatus expStatus = ExportStatus;
            SigExportTemplate tempTemplate = RecordingManager.Manager.SignalExportTemplate;
            RecordingProperty recordingProperty = m_asciiSigProps.RecordingProperties;
            ASCIIRecording asciiRec = (this.Recording as ASCIIRecording);

            // Only the ASCII recording's first signal is written by this layout.
            ISignal signal = asciiRec.Signals[0];
            int frameCount = (int)signal.FrameCount;
            // Frames beyond the manager's MaxFrameToExport are dropped; with a limit of 100 and
            // 250 frames, only frames 0 to 99 become columns.
            if (frameCount > RecordingManager.Manager.MaxFrameToExport) frameCount = RecordingManager.Manager.MaxFrameToExport;

            FrequencyDomainSignalProperties frequencyDomainSignalProperties = signal.Properties as FrequencyDomainSignalProperties;
            double[][] data = new double[frameCount + 1][];
            double startX = 0, endX = 0, lowerY = 0, higherY = 0;  //signal arguments
            bool hasNominalFreq = (frequencyDomainSignalProperties != null && frequencyDomainSignalProperties.octaveType > OctaveType.UnKnown && tempTemplate.isExportOctaveMidFreq);

            int step = CalculateStep(frameCount);
            for (int index = 0; index < frameCount; index++)
            {
                double[][] xyData;
                if (writeSignal)
                {
                    xyData = signal.GetFrame<double>(index, signal.DisplayFormat, ZAxisQuantity.NotUsed);
                }
                else
                {
                    xyData = srcRecording.GetSignalFrame<double>((int)signal.SignalIndex,index, signal.DisplayFormat, ZAxisQuantity.NotUsed);
                }
                // With a known octave type and the template's mid-frequency option, the X values
                // are replaced by nominal band frequencies before anything is stored.
                if (xyData != null && frequencyDomainSignalProperties != null && frequencyDomainSignalProperties.octaveType > OctaveType.UnKnown && tempTemplate.isExportOctaveMidFreq)
                {
                    xyData[0] = (signal as CommonSignal).GetOctaveNominalFreqValueArray(frequencyDomainSignalProperties.octaveType, xyData[0]);
                }
                // The first X value, the first two Y values and the first X value again are taken
                // from the current frame when it has at least two Y points. Otherwise the previous
                // frame's values, or zeros, are kept. All four are passed to LinearInterpolation.
                if (xyData != null && xyData[0] != null && xyData[1] != null && xyData[1].Length > 1)
                {
                    startX = xyData[0][0];       //get axis data from the first frame
                    lowerY = xyData[1][0];
                    higherY = xyData[1][1];
                    endX = xyData[0][0];
                }
                xyData = (signal as CommonSignal).LinearInterpolation(xyData, startX, lowerY, higherY, endX);
                // X values are stored from frame 0 only; every column shares that axis, so later
                // frames need Y arrays at least as long as the rows written from it.
                if (index == 0)
                {
                    data[0] = new double[xyData[0].Length];
                    Array.Copy(xyData[0], data[0], xyData[0].Length);
                }
                data[index + 1] = new double[xyData[1].Length];
                Array.Copy(xyData[1], data[index + 1], xyData[1].Length);
                xyData = null;  //clear 
                // Every step frames the writer checks for cancellation. On a request it marks the
                // output for deletion, registers the output path as a related file, reports, and
                // returns without the success report. Otherwise progress moves from 10 to 30%:
                // with 100 frames, index 50 reports 10 + (int)(51 * 20 / 100) = 20%.
                if (expStatus != null && index % step == 0)
                {
                    if (expStatus.IsCancelRequired)
                    {
                        expStatus.IsDelRelatedFilesIfCanceledOrFailed = true;
                        expStatus.ExportInformation = "Cancel Export Process";
                        expStatus.AddRelatedFiles(Recording.RecordingProperty.RecordingPath);
                        sAction(expStatus);
                        return;
                    }
                    expStatus.ExportInformation = string.Format("Prepare ASCII Data {0}/{1}",index+1,frameCount);
                    expStatus.Percent = 10 + (int)((index + 1) * 20.0f / frameCount);
                    sAction(expStatus);
                }
            }

            string append = null;
            // Y unit from axis 1's export label, with "²" as "^2"; for CSV any comma in the unit
            // becomes "&" so the header row keeps its column count.
            string unit = (signal as CommonSignal).GetExportLabel(1);
            unit = unit.Replace("²", "^2");
            if ((this.Recording as ASCIIRecording).CSVFormat) unit = unit.Replace(",", "&");
            // For complex data, each frame's column header is named from the display format, for
            // example "Y-Mag(g)_frm0" followed by the separator. Paired formats emit two headers
            // per frame and set batchedColumns to 2. Unknown, dB, Linear, Polar and Vector add no
            // Y headers.
            if (signal.IsComplexData)
            {
                if (!tempTemplate.isOnlyYAxisData) append = string.Format(CultureInfo.InvariantCulture
                    , "X({0}){1}"
                    , m_asciiSigProps.xUnit, Separator);
                DisplayFormatController displayformatController = new DisplayFormatController(signal.DisplayFormat);
                switch (displayformatController.YFormat)
                {
                    case DisplayFormatY.Unknown:
                    case DisplayFormatY.dB:
                    case DisplayFormatY.Linear:
                        break;
                    case DisplayFormatY.Mag:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-Mag({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.dBMag:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-dBMag({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.LogMag:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-LogMag({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.Real:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-Real({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.dBReal:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-dBReal({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.Imaginary:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-Image({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.dBImaginary:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-dBImage({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.Phase:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-Phase({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.UnwrapPhase:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-UnwrapPhase({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        break;
                    case DisplayFormatY.RealImaginary:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-Real({0})_frm{1}{2}Y-Image({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        batchedColumns = 2;
                        break;
                    case DisplayFormatY.MagPhase:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-Mag({0})_frm{1}{2}Y-Phase({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        batchedColumns = 2;
                        break;
                    case DisplayFormatY.dBMagPhase:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-dBMag({0})_frm{1}{2}Y-Phase({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        batchedColumns = 2;
                        break;
                    case DisplayFormatY.LogMagPhase:
                        for (int i = 0; i < frameCount; i++)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "Y-LogMag({0})_frm{1}{2}Y-Phase({0})_frm{1}{2}"
                                , unit, i, Separator);
                        }
                        batchedColumns = 2;
                        break;
                    case DisplayFormatY.Polar:
                    case DisplayFormatY.Vector:
                        break;
                }
                streamWriter.Write(append + "\r\n");

                // Row loop for complex data. A cleared EnableExportation on the signal's recording
                // throws, to be caught by WriteSignal or DoWrite. With batchedColumns above 1 each
                // frame contributes the pair at 2*index and 2*index+1, so a frame's Y array must
                // hold at least twice as many values as data[0]. Progress here runs from 30 to
                // 100% by row.
                int localstep = CalculateStep(data[0].Length);
                for (int index = 0; index < data[0].Length; index++)
                {
                    if (!signal.Recording.EnableExportation)
                    {
                        throw new Exception("User aborted exportation.");
                    }
                    append = null;
                    if (!tempTemplate.isOnlyYAxisData) append += string.Format(CultureInfo.InvariantCulture, "{0:E8}{1}", data[0][index], Separator);

                    for (int i = 1; i <= frameCount; i++)
                    {
                        if (batchedColumns > 1)
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "{0:E8}{2}{1:E8}{2}"
                                , data[i][2 * index], data[i][2 * index + 1], Separator);
                        }
                        else
                        {
                            append += string.Format(CultureInfo.InvariantCulture
                                , "{0:E8}{1}"
                                , data[i][index], Separator);
                        }
                    }
                    streamWriter.Write(append + "\r\n");
                    if (expStatus != null && index % localstep == 0)
                    {
                        if (expStatus.IsCancelRequired)
                        {
                            expStatus.IsDelRelatedFilesIfCanceledOrFailed = true;
                            expStatus.ExportInformation = "Cancel Export Process";
                            expStatus.AddRelatedFiles(Recording.RecordingProperty.RecordingPath);
                            sAction(expStatus);
                            return;
                        }
                        expStatus.ExportInformation = string.Format("Export Signal DataRow {0}/{1}",
                            index + 1, data[0].Length);
                        expStatus.Percent = 30 + (int)((index + 1) * 70.0f / data[0].Length);
                        sAction(expStatus);
                    }
                }
            }
            else
            {
                // For real data the X header shows the X unit, or "SLM Labels" when rows carry
                // labels instead of X values, followed by one "Y(unit)_frmN" column per frame.
                append = null;
                if (!tempTemplate.isOnlyYAxisData)
                {
                    if (!m_asciiSigProps.isSLMSignal)
                    {
                        append = string.Format(CultureInfo.InvariantCulture
                            , "X({0}){1}"
                            , m_asciiSigProps.xUnit, Separator);
                    }
                    else
                    {
                        append = string.Format(CultureInfo.InvariantCulture
                            , "X({0}){1}"
                            , "SLM Labels", Separator);
                    }
                }
                for (int i = 0; i < frameCount; i++) append += string.Format(CultureInfo.InvariantCulture
                            , "Y({0})_frm{1}{2}"
                            , unit, i, Separator);
                streamWriter.Write(append + "\r\n");

                string[] slmLabels = null;
                // By default there is one row per X value. SLM signals write exactly 19 labelled
                // rows, their weighting labels built from Y values 9 and 10 of frame 0. A nominal
                // octave axis adds one final row labelled "L".
                int ExportCount = data[0].Length;

                if (m_asciiSigProps.isSLMSignal)
                {
                    ExportCount = 19;
                    slmLabels = GetSLMLabels(data[1][9], data[1][10]);
                }
                if (hasNominalFreq)
                {
                    ExportCount = ExportCount + 1;
                }

                // SLM rows are reordered through SensitivityController.SLMOrder: row n writes the
                // label and each frame's Y value at position SLMOrder[n].
                int[] sortOrder = SensitivityController.SLMOrder;
                for (int index = 0; index < ExportCount; index++)
                {
                    if (signal.Recording!=null)
                    {
                        if (!signal.Recording.EnableExportation)
                        {
                            throw new Exception("User aborted exportation.");
                        }
                    }
                    append = null;
                    if (!tempTemplate.isOnlyYAxisData)
                    {
                        // In the extra octave row the X cell is only "L", while its Y cells are
                        // read one position past the last X value, so each frame's Y array needs
                        // one more value than the X axis.
                        if (hasNominalFreq && index == ExportCount-1)
                        {
                            append += string.Format("L{0}", Separator);
                        }
                        else if (!m_asciiSigProps.isSLMSignal)
                        {
                            append += string.Format(CultureInfo.InvariantCulture, "{0:E8}{1}", data[0][index], Separator);
                        }
                        else
                        {
                            append += string.Format(CultureInfo.InvariantCulture,"{0}{1}",slmLabels[sortOrder[index]], Separator);
                        }
                    }
                    for (int i = 1; i <= frameCount; i++)
                    {
                        if (!m_asciiSigProps.isSLMSignal)
                        {
                            append += string.Format(CultureInfo.InvariantCulture, "{0:E8}{1}", data[i][index], Separator);
                        }
                        else
                        {
                            append += string.Format(CultureInfo.InvariantCulture, "{0:E8}{1}", data[i][sortOrder[index]], Separator);
                        }
                    }
                    streamWriter.Write(append + "\r\n");
                    // In this loop cancellation and progress are checked every 100 rows rather
                    // than every step.
                    if (expStatus != null && index % 100 == 0)
                    {
                        if (expStatus.IsCancelRequired)
                        {
                            expStatus.IsDelRelatedFilesIfCanceledOrFailed = true;
                            expStatus.ExportInformation = "Cancel Export Process";
                            expStatus.AddRelatedFiles(Recording.RecordingProperty.RecordingPath);
                            sAction(expStatus);
                            return;
                        }
                        expStatus.ExportInformation = string.Format("Export Signal Data {0}/{1}", index + 1,frameCount);
                        expStatus.Percent = 30 + (int)((index + 1) * 70.0f / frameCount);
                        sAction(expStatus);
                    }
                }
            }
            // Reached when the loops finish without a cancel return: reports 100% and marks the
            // export successful.
            if (expStatus != null)
            {
                expStatus.ExportInformation = "Export Success";
                expStatus.Percent = 100;
                expStatus.IsExportSuccessed = true;                
                sAction(expStatus);
            }
        }
        /// <summary>
        /// Culture used for numbers in the query writer and in some header lines: the current
        /// thread's UI culture, so their decimal mark follows the user's language setting, while
        /// the sheet writers print numbers with the invariant culture.
        /// </summary>
        private CultureInfo ExportCultureInfo
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
        }
        #endregion

        #region make 1Frm SigAsQuery
        /// <summary>
        /// Write One Frame Signal As Query
        /// </summary>
        private void WriteSignalAsQuery(bool writeSignal)
        {
            //write action: for update work progress
            Action<ExportStatus> sAction = DelExportStatus;
            // Writes each frame as its own block of X and Y rows under one shared header line.
            // Frames come from the ASCII recording's first signal when writeSignal is true,
            // otherwise from srcRecording by that signal's index. Each frame is converted,
            // rescaled by sensitivity, given nominal octave X values or trimmed to an ODS export
            // portion, then written. Multi-frame spectra also get a Z heading per frame, and
            // progress runs from 10 to 100% by frame.
            ExportStatus expStatus = ExportStatus;

            SigExportTemplate tempTemplate = RecordingManager.Manager.SignalExportTemplate;
            ASCIIRecording asciiRec = (this.Recording as ASCIIRecording);
            ISignal signal = asciiRec.Signals[0];
            
            // A signal without a recording is written as a single frame; otherwise the frame count
            // is capped at MaxFrameToExport.
            int count = 0;
            if (signal.Recording == null)
            {
                count = 1;
            }
            else
            {
                count = (int)signal.FrameCount;
                if (count > RecordingManager.Manager.MaxFrameToExport) count = RecordingManager.Manager.MaxFrameToExport;
            }

            string append = null;
            // X header: "Date Time" when time values are printed as dates, else axis 0's export
            // label; SLM signals use "SLM Labels".
            if (!tempTemplate.isOnlyYAxisData)
            {
                if (!m_asciiSigProps.isSLMSignal)
                {
                    append = string.Format(CultureInfo.InvariantCulture, "X:{0}{1}",
                    (tempTemplate.isXValueRelate && signal.Properties.SignalType == SignalType.Time)? "Date Time" : (signal as CommonSignal).GetExportLabel(0), Separator);
                }
                else
                {
                    append = string.Format(CultureInfo.InvariantCulture, "X({0}){1}"
                        ,"SLM Labels",Separator);
                }
            }
            string unit = (signal as CommonSignal).GetExportLabel(1);
            unit = unit.Replace("²","^2");
            // Unlike the sheet writer, this writer turns commas in the unit into "&" for
            // tab-separated output as well.
            unit = unit.Replace(",", "&");
            // Complex data names its Y column or columns from the display format. The paired
            // formats write two headers and set batchedColumns to 2 so each row prints two Y
            // values. Real data has a single "Y:" header.
            if (signal.IsComplexData)
            {
                DisplayFormatController displayformatController = new DisplayFormatController(signal.DisplayFormat);
                switch (displayformatController.YFormat)
                {
                    case DisplayFormatY.Unknown:
                    case DisplayFormatY.dB:
                    case DisplayFormatY.Linear:
                        break;
                    case DisplayFormatY.Mag:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-Mag:{0}", unit);
                        break;
                    case DisplayFormatY.dBMag:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-dBMag:{0}", unit);
                        break;
                    case DisplayFormatY.LogMag:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-LogMag:{0}", unit);
                        break;
                    case DisplayFormatY.Real:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-Real:{0}", unit);
                        break;
                    case DisplayFormatY.dBReal:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-dBReal:{0}", unit);
                        break;
                    case DisplayFormatY.Imaginary:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-Image:{0}", unit);
                        break;
                    case DisplayFormatY.dBImaginary:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-dBImage:{0}", unit);
                        break;
                    case DisplayFormatY.Phase:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-Phase:{0}", unit);
                        break;
                    case DisplayFormatY.UnwrapPhase:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-UnwrapPhase:{0}", unit);
                        break;
                    case DisplayFormatY.RealImaginary:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-Real:{0}{1}Y-Image:{2}", unit, Separator, unit);
                        batchedColumns = 2;
                        break;
                    case DisplayFormatY.MagPhase:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-Mag:{0}{1}Y-Phase:{2}", unit, Separator, unit);
                        batchedColumns = 2;
                        break;
                    case DisplayFormatY.dBMagPhase:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-dBMag:{0}{1}Y-Phase:{2}", unit, Separator, unit);
                        batchedColumns = 2;
                        break;
                    case DisplayFormatY.LogMagPhase:
                        append += string.Format(CultureInfo.InvariantCulture,"Y-LogMag:{0}{1}Y-Phase:{2}", unit, Separator, unit);
                        batchedColumns = 2;
                        break;
                    case DisplayFormatY.Polar:
                    case DisplayFormatY.Vector:
                        break;
                }
            }
            else
            {
                append += string.Format("Y:{0}", unit);
            }
            streamWriter.Write(append + "\r\n");

            FrequencyDomainSignalProperties frequencyDomainSignalProperties = signal.Properties as FrequencyDomainSignalProperties;
            int step = CalculateStep(count);

            double startX = 0, endX = 0, lowerY = 0, higherY = 0;  //signal arguments
            double myTimeFactor = 0;
            // myTimeFactor scales X values to minutes for DateTime.AddMinutes when time values are
            // printed as dates; it stays 0 for other signals.
            if (tempTemplate.isXValueRelate && (signal.Type == SignalType.Time || signal.Properties.SignalType == SignalType.Time))
            {
                myTimeFactor = TimeAxisHelper.GetTimeFactor();
            }

            for (int index = 0; index < count; index++)    //recording to export
            {
                // In an ODS portion export, frames before PortionExportStartFrame or after
                // PortionExportEndFrame are skipped; both bounds are inclusive, so start 2 and end
                // 4 write frames 2, 3 and 4.
                if (signal is ODSSignal && (signal as ODSSignal).IsPortionExport 
                    && (index < (signal as ODSSignal).PortionExportStartFrame || index > (signal as ODSSignal).PortionExportEndFrame))
                {
                    continue;
                }

                double[][] xyData;
                if(writeSignal)
                {
                    // Time-stamp signals are read as ulong frames and every value is converted to
                    // double, so the rest of the loop handles one element type.
                    if (signal is TimeStampDataSignal)
                    {
                        ulong[][] xyDataUlongTemp = signal.GetFrame<ulong>(index, signal.DisplayFormat, ZAxisQuantity.NotUsed);
                        xyData = new double[2][];
                        xyData[0] = new double[xyDataUlongTemp[0].Length];
                        xyData[1] = new double[xyDataUlongTemp[0].Length];
                        xyData[0] = xyDataUlongTemp[0].Select(d => (double)d).ToArray();
                        xyData[1] = xyDataUlongTemp[1].Select(d => (double)d).ToArray();
                    }
                    else xyData = signal.GetFrame<double>(index, signal.DisplayFormat, ZAxisQuantity.NotUsed);
                }
                else
                {
                    xyData = srcRecording.GetSignalFrame<double>((int)signal.SignalIndex, index, signal.DisplayFormat, ZAxisQuantity.NotUsed);
                }
                // A ratio applies to time signals with a channel sensitivity when the template
                // does not transfer sensitivity, both standard values are non-zero, and they
                // differ by more than 1e-6. A user value of 100 and an original of 50 give ratio
                // 2, doubling every Y value after interpolation.
                double ratio = 1;               
                if (signal.Properties.SignalType == SignalType.Time)
                {
                    CommonSignal cmSignal = signal as CommonSignal;
                    if (cmSignal != null && cmSignal.ChnSensitivity !=null)
                    {
                        if (!tempTemplate.isTransferSensitivity)
                        {
                            double valUser = cmSignal.ChnSensitivity.GetStandardValue();
                            double valOri = cmSignal.ChnSensitivity.GetStandardOrigValue();
                            if (valUser != 0 && valOri!=0 && Math.Abs(valUser - valOri) > 1e-6)
                            {
                                // Takes the values back to the original sensitivity.
                                ratio = valUser/ valOri ;
                            }
                        }
                    }
                }
                // isOctaveMidFreq also adds one "L" row after the band rows and turns off the ODS
                // portion trimming below.
                bool isOctaveMidFreq = false;
                if (xyData != null && frequencyDomainSignalProperties != null && frequencyDomainSignalProperties.octaveType > OctaveType.UnKnown 
                    && tempTemplate.isExportOctaveMidFreq)
                {
                    xyData[0] = (signal as CommonSignal).GetOctaveNominalFreqValueArray(frequencyDomainSignalProperties.octaveType, xyData[0]);
                    isOctaveMidFreq = true;
                }
                if (xyData != null && xyData[0] != null && xyData[1] != null && xyData[1].Length > 1)
                {
                    startX = xyData[0][0];       //get axis data from the first xyData
                    lowerY = xyData[1][0];
                    higherY = xyData[1][1];
                    endX = xyData[0][0];
                }
                xyData = (signal as CommonSignal).LinearInterpolation(xyData, startX, lowerY, higherY, endX);
                if (ratio != 1)
                {
                    for (int i = 0; i < xyData[1].Length; i++)
                    {
                        xyData[1][i] *=ratio;
                    }
                }

                // Portion trimming runs after interpolation and sensitivity scaling, on the full
                // frame.
                if (signal is ODSSignal && (signal as ODSSignal).IsPortionExport && !isOctaveMidFreq)
                {
                    xyData = (signal as ODSSignal).GetPortionFrameExportData(xyData, index, false);
                }
                //write linehead and zData and so on
                if (m_asciiSigProps.signalType == SignalType.Frequency && count > 1)
                {
                    // Multi-frame spectra get a heading before each frame: a "Z index = n" line,
                    // then a Z value line. The value comes from zData when Z values are explicit
                    // and present, otherwise from zStart + zStep * index. zStart 0, zStep 0.5 and
                    // index 4 give 2.0000E+000 in the export culture.
                    append = string.Format(CultureInfo.InvariantCulture, "{0}Z index = {1:D}{2}", Separator, index, Separator);
                    streamWriter.Write(append + "\r\n");
                    append = null;
                    if (m_asciiSigProps.isZDataExplicit && m_asciiSigProps.zData != null)
                    {
                        append = string.Format(ExportCultureInfo.NumberFormat
                            , "Z value = {0:E4}{1}"
                            , m_asciiSigProps.zData[index], Separator);
                        streamWriter.Write(append + "\r\n");
                    }
                    if (!m_asciiSigProps.isZDataExplicit)
                    {
                        append = string.Format(ExportCultureInfo.NumberFormat
                            , "Z value = {0:E4}{1}"
                            , m_asciiSigProps.zStart + m_asciiSigProps.zStep * index, Separator);
                        streamWriter.Write(append + "\r\n");
                    }
                }

                string[] slmLabels = null;
                // Row count normally follows the X array length. A single-frame real time signal
                // with fewer Y than X values writes only as many rows as Y values. X is then read
                // from the end of the X array at Length - writableCount + i, so with 1024 X and
                // 1000 Y values rows start at X index 24. SLM frames write 19 rows and statistics
                // frames 7.
                int writableCount = (!signal.IsComplexData && xyData[1].Length < xyData[0].Length && m_asciiSigProps.NvhType == _NVHType.Time && count == 1) ? xyData[1].Length : xyData[0].Length;
                int[] sortOrder = null;
                if (m_asciiSigProps.isSLMSignal)
                {
                    writableCount = 19;
                    slmLabels = GetSLMLabels(xyData[1][9], xyData[1][10]);
                    sortOrder = SensitivityController.SLMOrder;
                }
                else if (m_asciiSigProps.isStatistics)
                {
                    writableCount = 7;
                    slmLabels = Common.CommonConstant.StatisticsValueFormat;
                    sortOrder = SensitivityController.StaticOrder;
                }
                else if (isOctaveMidFreq)
                {
                    writableCount = writableCount + 1;
                }
                // Date format: with milliseconds when the frame's first and last X values span at
                // most 5 seconds, whole seconds otherwise; a NaN at either end keeps the
                // millisecond format.
                string timeFormat = "MMM-dd-yyyy HH:mm:ss.fff";
                if (!tempTemplate.isOnlyYAxisData && tempTemplate.isXValueRelate && (signal.Type == SignalType.Time || signal.Properties.SignalType == SignalType.Time))
                {
                    if(!double.IsNaN(xyData[0][0]) && !double.IsNaN(xyData[0][xyData[0].Length-1]))
                    {
                        TimeSpan dayDiff;
                        // Live signals other than PA and SteppedSine are passed through
                        // TimeAxisHelper.SetToDateTime and their X values then read as XL dates.
                        // Other signals are offset from generatedTime by X * myTimeFactor minutes.
                        if (signal.Recording == null && signal.Properties.liveSignalType != LiveSignalType.PA
                            && signal.Properties.liveSignalType != LiveSignalType.SteppedSine)
                        {
                            TimeAxisHelper.SetToDateTime(xyData[0]);
                            DateTime test0 = TimeAxisHelper.XLDateToDateTimeEx(xyData[0][0]);
                            DateTime test1 = TimeAxisHelper.XLDateToDateTimeEx(xyData[0][xyData[0].Length-1]);
                            dayDiff = test1 - test0;
                        }
                        else
                        {
                            DateTime test0 = TimeAxisHelper.XLDateToDateTimeEx(TimeAxisHelper.DateTimeToXLDateEx(signal.Properties.generatedTime.AddMinutes(xyData[0][0] * myTimeFactor)));
                            DateTime test1 = TimeAxisHelper.XLDateToDateTimeEx(TimeAxisHelper.DateTimeToXLDateEx(signal.Properties.generatedTime.AddMinutes(xyData[0][xyData[0].Length-1] * myTimeFactor)));
                            dayDiff = test1 - test0;
                        }
                        
                        if(dayDiff.TotalSeconds <= 5)
                        {
                            timeFormat  = "MMM-dd-yyyy HH:mm:ss.fff";
                        }
                        else 
                        {
                            timeFormat = "MMM-dd-yyyy HH:mm:ss";
                        }
                    }
                }
                // A cleared EnableExportation throws mid-frame; when this writer runs under
                // WriteSignal, its catch block deletes the partly written file and returns false.
                for (int i = 0; i < writableCount; i++)
                {
                    if (signal.Recording != null)
                    {
                        if (!signal.Recording.EnableExportation)
                        {
                            throw new Exception("User aborted exportation.");
                        }
                    }
                    append = null;
                    if (!tempTemplate.isOnlyYAxisData)
                    {
                        // Nominal octave rows print the band X value, and the extra last row
                        // prints "L". SLM rows print labels in SLMOrder order, and statistics rows
                        // print their labels in stored order.
                        if (isOctaveMidFreq)
                        {
                            if (i == writableCount - 1) append += string.Format("L{0}", Separator);
                            else append += string.Format(ExportCultureInfo.NumberFormat, "{0:E8}{1}", xyData[0][i], Separator);
                        }
                        else if (m_asciiSigProps.isSLMSignal)
                        {
                            append += string.Format(CultureInfo.InvariantCulture,"{0}{1}", slmLabels[sortOrder[i]], Separator);
                        }
                        else if (m_asciiSigProps.isStatistics)
                        {
                            append += string.Format(CultureInfo.InvariantCulture, "{0}{1}", slmLabels[i], Separator);
                        }
                        else
                        {
                            // Date output converts each X value the same way as the format check
                            // above and prints it with the invariant date format, so month names
                            // do not follow the user's culture.
                            if (tempTemplate.isXValueRelate && (signal.Type == SignalType.Time || signal.Properties.SignalType == SignalType.Time))
                            {
                                double xTimeAxisXL = 0;
                                if (signal.Recording == null && signal.Properties.liveSignalType != LiveSignalType.PA
                                    && signal.Properties.liveSignalType != LiveSignalType.SteppedSine)
                                {
                                    xTimeAxisXL = xyData[0][i];
                                }
                                else
                                {
                                    xTimeAxisXL = TimeAxisHelper.DateTimeToXLDateEx(signal.Properties.generatedTime.AddMinutes(xyData[0][i] * myTimeFactor));
                                }
                                DateTime tempTime = TimeAxisHelper.XLDateToDateTimeEx(xTimeAxisXL);
                                string tempTimeStr = tempTime.ToString(timeFormat, DateTimeFormatInfo.InvariantInfo);
                                append +=  tempTimeStr + string.Format(CultureInfo.InvariantCulture, "{0}", Separator);
                            }
                            else if (signal is ILiveSignal && signal.Properties.SignalType != SignalType.Frequency)
                            {
                                if (CommonSignal.IsTimeUnit(signal.GetUnit(0)))
                                {                                    
                                    // Live non-spectrum signals with a time unit get X recomputed
                                    // from xStep and the row position rather than read. xStep
                                    // 0.001 at position 10 gives 0.01 s, plus the portion start
                                    // for ODS portion exports, then scaled to 10 for milliseconds
                                    // or divided for minutes and hours.
                                    double seconds = signal.Properties.xStep * (xyData[0].Length - writableCount + i);
                                    if (signal is ODSSignal && (signal as ODSSignal).IsPortionExport)
                                    {
                                        double portionStart = signal.Properties.duration * (signal as ODSSignal).PortionExportStartXIndex / signal.FrameSize;
                                        seconds += portionStart;
                                    }
                                    if (CommonSignal.IsMilliSecondUnit(signal.GetUnit(0))) seconds *= 1000;
                                    else if (CommonSignal.IsHourUnit(signal.GetUnit(0))) seconds /= 3600;
                                    else if (CommonSignal.IsMinuteUnit(signal.GetUnit(0))) seconds /= 60;
                                    append += string.Format(ExportCultureInfo.NumberFormat, "{0:E8}{1}", seconds, Separator);
                                }
                            }
                            else append += string.Format(ExportCultureInfo.NumberFormat, "{0:E8}{1}"
                                     , xyData[0][xyData[0].Length - writableCount + i], Separator);
                        }
                    }
                    // Y values end the row with no trailing separator in this layout. Paired
                    // complex formats print values 2i and 2i+1, and SLM rows take their Y from
                    // position SLMOrder[i].
                    if(signal.IsComplexData)
                    {
                        if (batchedColumns > 1)
                        {
                            append += string.Format(ExportCultureInfo.NumberFormat, "{0:E8}{1}{2:E8}"
                                , xyData[1][i * 2], Separator, xyData[1][i * 2 + 1]);
                        }
                        else
                        {
                            append += string.Format(ExportCultureInfo.NumberFormat, "{0:E8}"
                                , xyData[1][i]);
                        }
                    }
                    else 
                    {
                        if (m_asciiSigProps.isSLMSignal)
                        {
                            append += string.Format(ExportCultureInfo.NumberFormat, "{0:E8}"
                                , xyData[1][sortOrder[i]]);
                        }
                        else
                        {
                            append += string.Format(ExportCultureInfo.NumberFormat, "{0:E8}"
                                , xyData[1][i]);
                        }
                    }
                    streamWriter.Write(append + "\r\n");
                }
                // Cancellation and progress are checked once per frame, every step frames: with 4
                // frames the step is 1, and frame index 1 reports 10 + 2 * 90 / 4 = 55%.
                if (expStatus != null && index % step == 0)
                {
                    if (expStatus.IsCancelRequired)
                    {
                        expStatus.IsDelRelatedFilesIfCanceledOrFailed = true;
                        expStatus.ExportInformation = "Cancel Export Process";
                        expStatus.AddRelatedFiles(Recording.RecordingProperty.RecordingPath);
                        sAction(expStatus);
                        return;
                    }
                    expStatus.ExportInformation = string.Format("Export ASCII Data {0}-{1}", (index + 1), count);
                    expStatus.Percent = 10 + (int)((index + 1) * 90.0f / count);
                    sAction(expStatus);
                }
            }
            if (expStatus != null)
            {
                expStatus.ExportInformation = "Export Success";
                expStatus.Percent = 100;
                expStatus.IsExportSuccessed = true;
                sAction(expStatus);
            }
        }
        #endregion

        #region all_in_one file
        /// <summary>
        /// make all_in_one: Write Mulit Signal As Sheet, In regardless of MultiFrames
        /// </summary>
        private void WriteMulitSignalsAsSheet(List<ISignal> signals, bool bMultiFrame, bool isFrequency)
        {
            // Writes a group of signals side by side, with one X column from the first signal and
            // one Y column per signal, or two for paired complex formats. Successive frames follow
            // each other under a single header, with no blank line or heading between them. A null
            // or empty list writes nothing and reports nothing.
            if (signals == null || !(signals.Count > 0)) return;
            //write action: for update work progress
            Action<ExportStatus> sAction = DelExportStatus;
            ExportStatus expStatus = ExportStatus;

            SigExportTemplate tempTemplate = RecordingManager.Manager.SignalExportTemplate;
            ISignal signal = signals[0];

            int frameCount = 1;
            // Only one frame is written unless the multi-frame layout is on; acoustic or frequency
            // groups are then capped at MaxFrameToExport, while other groups write all their
            // frames.
            if (bMultiFrame)
            {
                frameCount = (int)signal.FrameCount;
                if (signal.Properties.nvhType == _NVHType.Acoustic | isFrequency)
                {
                    if (frameCount > RecordingManager.Manager.MaxFrameToExport) frameCount = RecordingManager.Manager.MaxFrameToExport;
                }
            }
            double myTimeFactor = 0;
            if (tempTemplate.isXValueRelate && (signal.Type == SignalType.Time || signal.Properties.SignalType == SignalType.Time))
            {
                myTimeFactor = TimeAxisHelper.GetTimeFactor();
            }
            FrequencyDomainSignalProperties frequencyDomainSignalProperties = null;
            if (isFrequency) frequencyDomainSignalProperties = signal.Properties as FrequencyDomainSignalProperties;
            int sigCount = signals.Count;
            // data is refilled for every frame: data[0] holds the first signal's X values and
            // data[j+1] signal j's Y values, so every signal in the group is printed against the
            // first signal's X grid.
            double[][] data = new double[sigCount + 1][];
            double startX = 0, endX = 0, lowerY = 0, higherY = 0;  //signal arguments
            string append = null;
            // Default date format; it is reconsidered only once, from frame 0, and then used for
            // every frame.
            string timeFormat = "MMM-dd-yyyy HH:mm:ss.fff";
            Dictionary<ISignal, int> sigBatchedColumns = new Dictionary<ISignal, int>();
            int step = CalculateStep(frameCount); // for work progress
            for (int i = 0; i < frameCount; i++)
            {
                for (int j = 0; j < sigCount; j++)
                {
                    signal = signals[j];
                    double[][] xyData = signal.GetFrame<double>(i, signal.DisplayFormat, ZAxisQuantity.NotUsed);
                    if (xyData != null && frequencyDomainSignalProperties != null && frequencyDomainSignalProperties.octaveType > OctaveType.UnKnown && tempTemplate.isExportOctaveMidFreq)
                    {
                        xyData[0] = (signal as CommonSignal).GetOctaveNominalFreqValueArray(frequencyDomainSignalProperties.octaveType, xyData[0]);
                    }
                    if (xyData != null && xyData[0] != null && xyData[1] != null && xyData[1].Length > 1)
                    {
                        startX = xyData[0][0];       //get axis data from the first xyData
                        lowerY = xyData[1][0];
                        higherY = xyData[1][1];
                        endX = xyData[0][0];
                    }
                    xyData = (signal as CommonSignal).LinearInterpolation(xyData, startX, lowerY, higherY, endX);
                    if (j == 0)
                    {
                        data[j] = new double[xyData[0].Length];
                        Array.Copy(xyData[0], data[j], xyData[0].Length);
                    }
                    data[j + 1] = new double[xyData[1].Length];
                    Array.Copy(xyData[1], data[j + 1], xyData[1].Length);
                    xyData = null;  //clear 

                    // The header is assembled while reading frame 0 only: the X column title once,
                    // then for each signal its name, an underscore and its Y format title.
                    if (i == 0)
                    {
                        if (!tempTemplate.isOnlyYAxisData && j == 0)
                        {
                            if (signal.IsComplexData)
                            {
                                append = string.Format(
                                CultureInfo.InvariantCulture,
                                "X({0}){1}"
                                , m_asciiSigProps.xUnit
                                , Separator);
                            }
                            else if (!m_asciiSigProps.isSLMSignal)
                            {
                                append = string.Format(
                                CultureInfo.InvariantCulture,
                                "X({0}){1}",
                                    (m_asciiSigProps.SignalType==SignalType.Time && tempTemplate.isXValueRelate)?"Date Time" : m_asciiSigProps.xUnit
                                , Separator);
                            }
                            else
                            {
                                append =  string.Format(
                                CultureInfo.InvariantCulture,
                                "X({0}){1}"
                                , "SLM Labels"
                                , Separator);
                            }
                        }
                        int signalBatchedColumns = 1;
                        if (signal.IsComplexData)
                        {
                            DisplayFormatController displayformatController = new DisplayFormatController(signal.DisplayFormat);
                            string typeSym = "";
                            switch (displayformatController.YFormat)
                            {
                                case DisplayFormatY.Unknown:
                                case DisplayFormatY.dB:
                                case DisplayFormatY.Linear:
                                    break;
                                case DisplayFormatY.Mag:
                                    typeSym = "Y-Mag_frm{0}{1}";
                                    break;
                                case DisplayFormatY.dBMag:
                                    typeSym = "Y-dBMag_frm{0}{1}";
                                    break;
                                case DisplayFormatY.LogMag:
                                    typeSym = "Y-LogMag_frm{0}{1}";
                                    break;
                                case DisplayFormatY.Real:
                                    typeSym = "Y-Real_frm{0}{1}";
                                    break;
                                case DisplayFormatY.dBReal:
                                    typeSym = "Y-dBReal_frm{0}{1}";
                                    break;
                                case DisplayFormatY.Imaginary:
                                    typeSym = "Y-Image_frm{0}{1}";
                                    break;
                                case DisplayFormatY.dBImaginary:
                                    typeSym = "Y-dBImage_frm{0}{1}";
                                    break;
                                case DisplayFormatY.Phase:
                                    typeSym = "Y-Phase_frm{0}{1}";
                                    break;
                                case DisplayFormatY.UnwrapPhase:
                                    typeSym = "Y-UnwrapPhase_frm{0}{1}";
                                    break;
                                case DisplayFormatY.RealImaginary:
                                    typeSym = "Y-Real_frm{0}{1}Y-Image_frm{0}{1}";
                                    signalBatchedColumns = 2;
                                    break;
                                case DisplayFormatY.MagPhase:
                                    typeSym = "Y-Mag_frm{0}{1}Y-Phase_frm{0}{1}";
                                    signalBatchedColumns = 2;
                                    break;
                                case DisplayFormatY.dBMagPhase:
                                    typeSym = "Y-dBMag_frm{0}{1}Y-Phase_frm{0}{1}";
                                    signalBatchedColumns = 2;
                                    break;
                                case DisplayFormatY.LogMagPhase:
                                    typeSym = "Y-LogMag_frm{0}{1}Y-Phase_frm{0}{1}";
                                    signalBatchedColumns = 2;
                                    break;
                                case DisplayFormatY.Polar:
                                case DisplayFormatY.Vector:
                                    break;
                            }
                            // The frame placeholder is dropped and the separator slot renumbered
                            // for the single format argument. "Y-Real_frm{0}{1}Y-Image_frm{0}{1}"
                            // becomes "Y-Real{0}Y-Image{0}". A signal named Acc1 then gets
                            // "Acc1_Y-Real", a separator, "Y-Image" and a separator.
                            if (!string.IsNullOrEmpty(typeSym))
                            {
                                typeSym = typeSym.Replace("_frm{0}", "").Replace("{1}","{0}");
                                append = append+signal.Name +"_"+ string.Format(
                            CultureInfo.InvariantCulture,
                            typeSym
                            , Separator);
                            }
                            else
                            {
                                append = append + signal.Name + "_" + string.Format(
                            CultureInfo.InvariantCulture,
                            "Y{0}"
                            , Separator);
                            }
                        }
                        else
                        {
                            append = append + signal.Name + "_" +string.Format(
                            CultureInfo.InvariantCulture,
                            "Y{0}"
                            , Separator);
                        }
                        // The pair count is stored per signal so the row loop reads each signal's
                        // Y array correctly even when display formats differ within the group.
                        sigBatchedColumns[signal] = signalBatchedColumns;
                    }
                }
                // signal was reassigned while iterating; it is reset to the first signal, whose X
                // values in data[0] drive the date conversion and the number of rows.
                signal = signals[0];
                if (i == 0)
                {
                    streamWriter.Write(append + "\r\n");
                    // Same date-format rule as in WriteSignalAsQuery, decided from the first and
                    // last X values of frame 0 only.
                    if(!tempTemplate.isOnlyYAxisData&&tempTemplate.isXValueRelate &&(signal.Type == SignalType.Time||signal.Properties.SignalType == SignalType.Time))
                    {
                        if(!double.IsNaN(data[0][0]) && !double.IsNaN(data[0][data[0].Length-1]))
                        {
                            TimeSpan dayDiff;
                            if (signal.Recording == null && signal.Properties.liveSignalType != LiveSignalType.PA
                                && signal.Properties.liveSignalType != LiveSignalType.SteppedSine)
                            {
                                TimeAxisHelper.SetToDateTime(data[0]);
                                DateTime test0 = TimeAxisHelper.XLDateToDateTimeEx(data[0][0]);
                                DateTime test1 = TimeAxisHelper.XLDateToDateTimeEx(data[0][data[0].Length-1]);
                                dayDiff = test1-test0;
                            }
                            else
                            {
                                DateTime test0 = TimeAxisHelper.XLDateToDateTimeEx(TimeAxisHelper.DateTimeToXLDateEx(signal.Properties.generatedTime.AddMinutes(data[0][0] * myTimeFactor)));
                                DateTime test1 = TimeAxisHelper.XLDateToDateTimeEx(TimeAxisHelper.DateTimeToXLDateEx(signal.Properties.generatedTime.AddMinutes(data[0][data[0].Length-1] * myTimeFactor)));
                                dayDiff = test1-test0;
                            }
                            if(dayDiff.TotalSeconds <= 5)
                            {
                                timeFormat  = "MMM-dd-yyyy HH:mm:ss.fff";
                            }
                            else 
                            {
                                timeFormat = "MMM-dd-yyyy HH:mm:ss";
                            }
                        }
                    }

                }

                // Rows follow the first signal's X count. A cleared EnableExportation throws out
                // to DoWrite, which closes the stream and returns false.
                for (int index = 0; index < data[0].Length; index++)
                {
                    if (!signal.Recording.EnableExportation)
                    {
                        throw new Exception("User aborted exportation.");
                    }

                    append = null;
                    string[] slmLabels = null;
                    int ExportCount = data[0].Length;
                    // The SLM label array is computed for every row. An SLM frame writes only its
                    // 19 labeled rows, so the loop stops at ExportCount.
                    if (m_asciiSigProps != null && m_asciiSigProps.isSLMSignal)
                    {
                        ExportCount = 19;
                        slmLabels = GetSLMLabels(data[1][9], data[1][10]);
                    }
                    if (index >= ExportCount) break;
                    int[] sortOrder = SensitivityController.SLMOrder;
                    if (!tempTemplate.isOnlyYAxisData)
                    {
                        if (m_asciiSigProps !=null && m_asciiSigProps.isSLMSignal)
                        {
                            append += string.Format(CultureInfo.InvariantCulture,
                                "{0}{1}", slmLabels[sortOrder[index]], Separator);
                        }
                        
                        else if (tempTemplate.isXValueRelate && (signal.Type == SignalType.Time || signal.Properties.SignalType == SignalType.Time))
                        {
                            double xTimeAxisXL = 0;
                            if (signal.Recording == null && signal.Properties.liveSignalType != LiveSignalType.PA
                                && signal.Properties.liveSignalType != LiveSignalType.SteppedSine)
                            {
                                xTimeAxisXL = data[0][index];
                            }
                            else
                            {
                                xTimeAxisXL = TimeAxisHelper.DateTimeToXLDateEx(signal.Properties.generatedTime.AddMinutes(data[0][index] * myTimeFactor));
                            }
                            DateTime tempTime = TimeAxisHelper.XLDateToDateTimeEx(xTimeAxisXL);
                            string tempTimeStr = tempTime.ToString(timeFormat, DateTimeFormatInfo.InvariantInfo);
                            append = append +tempTimeStr+ string.Format(CultureInfo.InvariantCulture, "{0}", Separator);
                        }
                        else append += string.Format(CultureInfo.InvariantCulture,
                            "{0:E8}{1}", data[0][index], Separator);
                    }
                    // Each signal's columns: paired complex formats read 2*index and 2*index+1,
                    // SLM signals read position SLMOrder[index], others read position index.
                    for (int k = 1; k <= sigCount; k++)
                    {
                        int signalIndex = k - 1; int signalBatchedColumns = sigBatchedColumns[signals[signalIndex]];
                        if (signals[signalIndex].IsComplexData)
                        {
                            if (signalBatchedColumns > 1)
                            {
                                append += string.Format(CultureInfo.InvariantCulture,
                                    "{0:E8}{2}{1:E8}{2}", data[k][2 * index], data[k][2 * index + 1], Separator);
                            }
                            else
                            {
                                append += string.Format(CultureInfo.InvariantCulture,
                                    "{0:E8}{1}", data[k][index], Separator);
                            }
                        }
                        else
                        {
                            if (m_asciiSigProps!=null && m_asciiSigProps.isSLMSignal)
                            {
                                append += string.Format(CultureInfo.InvariantCulture,
                                    "{0:E8}{1}", data[k][sortOrder[index]], Separator);
                            }
                            else
                            {
                                append += string.Format(CultureInfo.InvariantCulture,
                                    "{0:E8}{1}", data[k][index], Separator);
                            }
                        }
                    }

                    streamWriter.Write(append + "\r\n");
                }
                // Progress counts frames from 30 to 100%, while the message shows rows written so
                // far out of frameCount times the rows per frame.
                if (expStatus != null && i % step == 0)
                {
                    if (expStatus.IsCancelRequired)
                    {
                        expStatus.IsDelRelatedFilesIfCanceledOrFailed = true;
                        expStatus.ExportInformation = "Cancel Export Process";
                        expStatus.AddRelatedFiles(Recording.RecordingProperty.RecordingPath);
                        sAction(expStatus);
                        return;
                    }
                    expStatus.ExportInformation = string.Format("Export Signal DataRow {0}/{1}",
                    (i + 1) * data[0].Length, frameCount * data[0].Length);
                    expStatus.Percent = 30 + (int)((i + 1) * 70.0f / frameCount);
                    sAction(expStatus);
                }
            }
            if (expStatus != null)
            {
                expStatus.ExportInformation = "Export Success";
                expStatus.Percent = 100;
                expStatus.IsExportSuccessed = true; 
                sAction(expStatus);
            }
        }
        #endregion

        /// <summary>
        /// Returns the Factor of the time engineering unit currently selected: the VDC selection
        /// when the software runs in VDC mode, the general selection otherwise.
        /// </summary>
        private double GetTimeFactor()
        {
            ASAM.ODS.NVH.NVHUnit tempUnit;
            if(RecordingManager.Manager.SoftwareMode.IsVDC())
            {
                tempUnit = SensitivityController.GetVDCSelectedEU(Common.CommonConstant.WellKnownTime);
            }
            else
            {
                tempUnit = SensitivityController.GetSelectedEU(Common.CommonConstant.WellKnownTime);
            }
            return tempUnit.Factor;
        }
        /// <summary>
        /// The same factor multiplied by 10,000,000, the number of 100-nanosecond TimeSpan ticks in
        /// one second.
        /// </summary>
        private double GetTimeFactorInTicks()
        {
            return GetTimeFactor() * 10000000;
        }

        #region WriteSignal
        private bool WriteSignal(ISignal signal)
        {
            // Writes one signal to the stream opened by Write(ISignal): header, axis lines, then
            // rows in sheet or query layout. Once the try is reached, the stream is closed
            // whatever happens, so each call writes exactly one signal. In the all-in-one modes
            // the next Write(ISignal) reopens the file for append. A null signal or null
            // properties return false before anything is written.
            Action<ExportStatus> sAction = DelExportStatus;
            #region TxtFileSize
            ExportStatus expStatus = ExportStatus;
            // Size split for all-in-one files happens once the stream has passed
            // TxtFileLimitedSize megabytes; a limit of 5 means 5 * 1024 * 1024 = 5,242,880 bytes.
            // The file index is then incremented and the change reported. Any existing file named
            // after the destination plus "_" and the new index, with a csv or txt extension, is
            // deleted.
            if (expStatus != null && expStatus.Save2OneTxtFileType > BuildAllInOneASCII.NoneAllInOne && expStatus.TxtFileLimitedSize > 0 
                && fileStream!=null && fileStream.Position > expStatus.TxtFileLimitedSize * 1024 * 1024)
            {
                expStatus.curFileIndex++;
                if (sAction != null)
                {
                    sAction(expStatus);
                    string nameNoExt = System.IO.Path.GetFileNameWithoutExtension(expStatus.CurrentExportDestFileName);
                    string curDir = System.IO.Path.GetDirectoryName(expStatus.CurrentExportDestFileName);
                    string tempSaveName_copy = Path.Combine(curDir, string.Format("{0}_{1}.{2}", nameNoExt, expStatus.curFileIndex, IsCSV?"csv":"txt"));
                    if (File.Exists(tempSaveName_copy))
                    {
                        File.Delete(tempSaveName_copy);
                    }
                }
            }
            #endregion

            if (signal == null)
                return false;
            m_asciiSigProps = signal.Properties;
            if (m_asciiSigProps == null)
                return false;
            // IsForDisplay is saved, then set true only for spectra with a known octave type while
            // writing; the saved value is put back on both the success and the exception path.
            bool IsForDisplay = signal.Properties.IsForDisplay;
            signal.Properties.IsForDisplay = (signal.Properties.SignalType == SignalType.Frequency && (signal.Properties as FrequencyDomainSignalProperties).octaveType > OctaveType.UnKnown);

            // Signals without a recording get a fixed instrument text; otherwise instrument, test
            // note and user are copied from the signal's recording.
            if (signal.Recording == null)
            {
                Recording.RecordingProperty.Instruments = "No Instrument Used.";
            }
            else
            {
                RecordingProperty tempRecordingProperty = signal.Recording.RecordingProperty;
                Recording.RecordingProperty.Instruments = tempRecordingProperty.Instruments;
                // WriteProperties reads the test note and user from this recording.
                Recording.RecordingProperty.TestNote = tempRecordingProperty.TestNote;
                Recording.RecordingProperty.User = tempRecordingProperty.User;
            }

            // In the all-in-one modes each signal starts with a heading line of recording name and
            // signal name joined by an underscore; if the file already has content, two blank
            // lines come first.
            if(expStatus !=null && expStatus.Save2OneTxtFileType > BuildAllInOneASCII.NoneAllInOne && streamWriter != null)
            {
                if (fileStream != null && fileStream.Position > 0)
                {
                    streamWriter.WriteLine();
                    streamWriter.WriteLine();
                }
                string testName = signal.Name;
                if (signal.Recording != null)
                {
                    testName = signal.Recording.RecordingProperty.RecordingName + "_" + testName;
                }
                streamWriter.WriteLine(testName);
            }

            #region properties
            SigExportTemplate tempTemplate = RecordingManager.Manager.SignalExportTemplate;

            WriteProperties();
            WriteAxisRelevant();
 
            #endregion

            // The frame count, capped at MaxFrameToExport and forced to 1 for live signals, picks
            // the layout. Recorded spectra with more than one frame use the sheet layout when the
            // template's sheet option is set. Everything else gets one block per frame.
            int count = (int)signal.FrameCount;
            if (count > RecordingManager.Manager.MaxFrameToExport) count = RecordingManager.Manager.MaxFrameToExport;
            if(signal.Recording ==null)
            {
                count = 1;
            }

            if (expStatus != null)
            {                
                expStatus.ExportInformation = "Initializing ASCII Properties";
                expStatus.Percent = 10;
                sAction(expStatus);
            }

            try
            {
                if (m_asciiSigProps.signalType == SignalType.Frequency && count > 1 && tempTemplate.isMultiFramesLayoutAsSheet
                    && signal.Recording !=null)
                    WriteMulitFrmSignalAsSheet(true);
                else  
                    WriteSignalAsQuery(true);
            }
            catch(Exception )
            {
                // On failure the partly written file is closed and deleted, its path read from the
                // FileStream beneath the writer; the finally block below still runs its own close.
                string FilePath = ((streamWriter.BaseStream) as FileStream).Name;
                if (!string.IsNullOrEmpty(FilePath)&& File.Exists(FilePath))
                {
                    streamWriter.Close();
                    File.Delete(FilePath);
                }
                signal.Properties.IsForDisplay = IsForDisplay;
                return false;
            }
            finally
            {
                streamWriter.Close();
                Close();
            }
            signal.Properties.IsForDisplay = IsForDisplay;
            return true;
        }
        #endregion


        private bool DoWrite()
        {
            // Writes the source recording stored by Write(IRecording). In the separate-frame
            // all-in-one mode it groups compatible signals, and each group becomes one
            // side-by-side table with its own header. Otherwise it writes one header and the ASCII
            // recording's first signal, read from srcRecording. It returns false and closes the
            // stream when state is missing or a grouped write throws.
            if (m_asciiSigProps == null || srcRecording==null)
            {
                streamWriter.Close();
                Close();
                return false;
            }

            ExportStatus expStatus = ExportStatus;
            SigExportTemplate tempTemplate = RecordingManager.Manager.SignalExportTemplate;
            // For each group, every signal's IsForDisplay and DisplayFormat are saved, then set to
            // no octave mid-frequencies and the manager's export format; the finally block
            // restores them even when writing throws.
            if (expStatus != null && expStatus.Save2OneTxtFileType == BuildAllInOneASCII.EachSignalHasSeperateFrame)
            {
                Dictionary<string, List<ISignal>> tempDict = GetExportSignalsGroup(srcRecording);

                if (tempDict == null) return false;
                foreach (List<ISignal> tempSigs in tempDict.Values)
                {
                    Dictionary<ISignal,Tuple<bool,DisplayFormat>> DF_Backup = new Dictionary<ISignal,Tuple<bool,DisplayFormat>>();
                    try
                    {
                        foreach (ISignal sig in tempSigs)
                        {
                            DF_Backup[sig] = new Tuple<bool,DisplayFormat>(sig.Properties.IsForDisplay,sig.DisplayFormat);
                            sig.Properties.IsForDisplay = false;    //no octave mid freq
                            DisplayFormat expectedDF;
                            DisplayFormatY expectedDFY;
                            _SpectrumScalingType expectedSST;
                            RecordingManager.Manager.GetSpectrumFormatExportSetting(sig.Properties.NvhType,
                                sig.Properties.isHistogram || sig.Properties.isSLMHistogram,

                                (sig.Properties is FrequencyDomainSignalProperties)?(sig.Properties as FrequencyDomainSignalProperties).octaveType:OctaveType.UnKnown,   

                                out expectedDF, out expectedDFY, out expectedSST);
                            sig.DisplayFormat = expectedDF;
                        }
                        // The group's first signal supplies the properties that WriteProperties,
                        // WriteAxisRelevant and the side-by-side writer read through
                        // m_asciiSigProps.
                        m_asciiSigProps = tempSigs[0].Properties;
                        RecordingProperty recordingProperty = m_asciiSigProps.RecordingProperties;

                        WriteProperties(tempSigs);
                        WriteAxisRelevant(tempSigs);

                        if (m_asciiSigProps.signalType == SignalType.Frequency)
                        {
                            WriteMulitSignalsAsSheet(tempSigs, tempTemplate.isMultiFramesLayoutAsSheet, true);
                        }
                        else
                        {
                            WriteMulitSignalsAsSheet(tempSigs, tempTemplate.isMultiFramesLayoutAsSheet, false);
                        }
                    }
                    catch (Exception e1)
                    {
                        // A failed group stops the whole export: the message goes to the trace
                        // output and the stream is closed, then that group's formats are restored
                        // by the finally block before false is returned.
                        System.Diagnostics.Trace.WriteLine(e1.Message);
                        streamWriter.Close();
                        Close();
                        return false;
                    }
                    finally
                    {
                        foreach (ISignal sig in DF_Backup.Keys)
                        {
                            sig.Properties.IsForDisplay = DF_Backup[sig].Item1;
                            sig.DisplayFormat = DF_Backup[sig].Item2;
                        }
                    }

                }
                
            }
            else 
            {
                // Non-grouped path: a single header, then frames read from srcRecording by signal
                // index (writeSignal false); the sheet layout is used only for multi-frame spectra
                // with the template's sheet option.
                RecordingProperty recordingProperty = m_asciiSigProps.RecordingProperties;
                WriteProperties();
                WriteAxisRelevant(srcRecording.Signals);

                ISignal signal = srcRecording.Signals[0];
                int count = (int)signal.FrameCount;
                if (count > RecordingManager.Manager.MaxFrameToExport) count = RecordingManager.Manager.MaxFrameToExport;

                if (m_asciiSigProps.signalType == SignalType.Frequency && count > 1 && tempTemplate.isMultiFramesLayoutAsSheet)
                    WriteMulitFrmSignalAsSheet(false);
                else
                    WriteSignalAsQuery(false);
            }
            streamWriter.Flush();
            streamWriter.Close();
            Close();
            return true;
        }

        /// <summary>
        /// Groups signals that can share rows: same NVH type, x step, frame size and frame count,
        /// concatenated into a string key. A single set filter flag keeps only its signal type;
        /// with both flags set, or neither, no signal is filtered out.
        /// </summary>
        private Dictionary<string, List<ISignal>> GetExportSignalsGroup(IRecording srcRec)
        {
            // Returns null when the recording is missing, holds no signals, or has exportation
            // disabled.
            if (srcRec == null || srcRec.SignalCount <1 || !srcRec.EnableExportation) return null;
            Dictionary<string, List<ISignal>> tempDict = new Dictionary<string, List<ISignal>>();
            foreach (ISignal sig in srcRec.Signals)
            {
                if (ExportStatus.IsExportFrequencySingal && !ExportStatus.IsExportTimeSingal && sig.Type!=SignalType.Frequency) continue;
                if (ExportStatus.IsExportTimeSingal && !ExportStatus.IsExportFrequencySingal && sig.Type != SignalType.Time) continue;
                // Values are concatenated without separators, with xStep in the current culture's
                // default format: Acoustic, 0.5, 1024 and 3 give "Acoustic0.510243". Only signals
                // with equal keys share a table.
                string tempKEY = sig.Properties.nvhType.ToString() + sig.Properties.xStep.ToString() + sig.FrameSize.ToString()+sig.FrameCount.ToString();
                if(!tempDict.ContainsKey(tempKEY))
                {
                    tempDict[tempKEY] = new List<ISignal>();
                }
                tempDict[tempKEY].Add(sig);
            }
            return tempDict;
        }

        /// <summary>
        /// Group According XStep and NVHTYPE;
        /// </summary>
        /// <param name="signals"></param>
        /// <returns></returns>
        private Dictionary<string, List<ISignal>> GetExportSignalsGroup(List<ISignal> signals,bool isAlwaysTieData=false)
        {
            // Groups by the recording's FileGUID (empty when absent), NVH type and frame size,
            // plus frame count unless isAlwaysTieData, so signals from different recordings never
            // share a group; the X step is not part of the key. Frequency or time signals are
            // skipped when their export flag is off, and an empty list returns null.
            if (signals.Count == 0) return null;
            Dictionary<string, List<ISignal>> tempDict = new Dictionary<string, List<ISignal>>();
            foreach (ISignal sig in signals)
            {
                if (sig.Type == SignalType.Frequency && !ExportStatus.IsExportFrequencySingal) continue;
                if (sig.Type == SignalType.Time && !ExportStatus.IsExportTimeSingal) continue;
                string testName = sig.Recording?.RecordingProperty?.FileGUID;
                if (testName == null)
                {
                    testName = string.Empty;
                }
                string tempKEY = testName +sig.Properties.nvhType.ToString()  + sig.FrameSize.ToString();
                if (!isAlwaysTieData) tempKEY += sig.FrameCount.ToString();
                if (!tempDict.ContainsKey(tempKEY))
                {
                    tempDict[tempKEY] = new List<ISignal>();
                }
                tempDict[tempKEY].Add(sig);
            }
            return tempDict;
        }

        public override bool Write(ISignal signal)
        {
            // All-in-one exports append so successive signals build up in one file; otherwise the
            // file is created or truncated. The stream writes UTF-8, emitting a byte order mark
            // only when the file starts empty, and WriteSignal closes it before returning.
            if (ExportStatus != null && ExportStatus.Save2OneTxtFileType > BuildAllInOneASCII.NoneAllInOne)
            {
                fileStream = new FileStream(Recording.RecordingProperty.RecordingPath, FileMode.Append, FileAccess.Write, FileShare.Read);
                streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
            }
            else
            {
                fileStream = new FileStream(Recording.RecordingProperty.RecordingPath, FileMode.Create, FileAccess.Write, FileShare.Read);
                streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
            }
            return WriteSignal(signal);
        }

        public override bool Write(IRecording srcRec)
        {
            // Any earlier stream is closed first. The file is always opened for append, so
            // existing content is kept. The ASCII recording's first signal provides the starting
            // properties, and srcRec the frames DoWrite reads.
            if (fileStream != null)
            {
                Close();
            }
            ASCIIRecording recording = Recording as ASCIIRecording;
            fileStream = new FileStream(recording.RecordingProperty.RecordingPath, FileMode.Append, FileAccess.Write, FileShare.Read);
            streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
            System.Diagnostics.Debug.Assert((recording.Signals.Count > 0));
            m_asciiSigProps = recording.Signals[0].Properties;
            srcRecording = srcRec;
            return DoWrite();
        }
        public override bool Write(string recordingPath)
        {
            // Writing by path, by stream, or by recording plus path is not supported by this
            // writer; these overloads always throw.
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(System.IO.Stream recordingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(IRecording recording, string recordingPath)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// this is a matrix transposition method use nested arrays, yes I don't use "System.array.Transpose"..
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="matrixOrg"></param>
        /// <returns></returns>
        private T[,] TranspositionMatrix<T>(T[,] matrixOrg)
        {
            // Transposes by copying each element to the swapped index: a 2 x 3 input becomes 3 x
            // 2, with element [1, 2] moving to [2, 1].
            int thisArrayXLen = matrixOrg.GetLength(0);//rows of origian matrix
            int thisArrayYLen = matrixOrg.GetLength(1);//columns of origian matrix
            T[,] newMatrix = new T[thisArrayYLen, thisArrayXLen];//Prepare memory for new Matrix

            for (int row = 0; row < thisArrayXLen; row++)//run through the origian matrix by row
            {
                for (int column = 0; column < thisArrayYLen; column++)
                {
                    //transposition
                    newMatrix[column, row] = matrixOrg[row, column];
                }
            }
            return newMatrix;
        }
        /// <summary>
        /// Turns a one-dimensional array into an n x 1 column matrix: {4, 5, 6} becomes rows [4],
        /// [5] and [6].
        /// </summary>
        private T[,] TranspositionMatrix<T>(T[] matrixOrg)
        {
            int count = matrixOrg.Length;
            T[,] newMatrix = new T[count,1];//Prepare memory for new Matrix

            for (int row = 0; row < count; row++)//run through the origian matrix by row
            {
                newMatrix[row,0] = matrixOrg[row];
            }
            return newMatrix;
        }
    }
    
}
