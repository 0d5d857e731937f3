/*
 * Exports signal frames to universal-file-format files in text or binary form, and converts whole
 * files between the two forms. Write(ISignal) and Write(IRecording) fetch each frame, rescale time
 * data by a sensitivity ratio, write a header through the recording's CurrentHeader, then append
 * the values through WriteData. WriteData dispatches on binary or text, even or uneven spacing,
 * and ordinate data type. Time signals get one header and one terminator around all frames;
 * frequency and multi-frame ODS signals get one per frame. Write(string) and Write(Stream) reread
 * the data after each header in the source file and rewrite it in the other form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using EDM.RecordingInterface;

using Common;
using EDM.Utils;
using System.Diagnostics;

namespace EDM.Recording
{
    /// <summary>
    /// UFFRecordingWriter
    /// </summary>
    class UFFRecordingWriter : CommonRecordingWriter
    {
        /// <summary>
        /// Created by WriteData on each call whose current header is binary, over the same
        /// fileStream. Closing it also closes that stream, so callers drop streamWriter as well
        /// once it is closed.
        /// </summary>
        BinaryWriter binaryWriter;
        /// <summary>
        /// Text writer over fileStream, opened right after each header is written. The text data
        /// writers append values through it, and the signal exports write the "    -1" terminator
        /// through it for text headers.
        /// </summary>
        StreamWriter streamWriter;
        // Set once a signal has been written, so that later signals are added to the same file.
        bool signalWritten;

        /// <summary>
        /// write signal to file
        /// </summary>
        /// <param name="signal">ISignal</param>
        /// <returns>bool</returns>
        public override bool Write(ISignal signal)
        {
            // Progress and outcome are reported by passing the shared ExportStatus to this
            // delegate. When ExportStatus is null, this method reports no progress, checks no
            // cancel and reports no result.
            Action<ExportStatus> action = DelExportStatus;
            ExportStatus exportStatus = this.ExportStatus;


            // A file stream left open by an earlier write is closed before a new header is
            // written.
            if (fileStream != null)
            {
                Close();
            }
            // These export settings decide whether the sensitivity ratio is applied and whether
            // octave bands are written at their nominal mid-frequencies.
            SigExportTemplate signalExportTemplate = RecordingManager.Manager.SignalExportTemplate;

            UFFRecording uffRec = this.Recording as UFFRecording;
            // This path is the target. On failure the catch deletes whatever is at the path then
            // held in signalFileName, which may have been changed below.
            string signalFileName = uffRec.RecordingProperty.RecordingPath;
            // Paths ending in "unv" use the .unv/.bunv pair and all others use .uff/.buff. The
            // header is written in binary form only when the path carries the binary extension of
            // its pair.
            // Extensions are compared in lower case, as GetRecordingTypeByFileName does.
            string ext = Path.GetExtension(signalFileName).ToLower();
            bool isChangeExt = ext.EndsWith("unv");
            string unvExtName = isChangeExt ? ".unv" : ".uff";
            string bUNVExtName = isChangeExt ? ".bunv" : ".buff";
            try
            {
                // The display flag is cleared so frames are fetched for export. It is set again
                // only for octave frames and is restored just before the successful return.
                bool IsForDisplay = signal.Properties.IsForDisplay;
                signal.Properties.IsForDisplay = false;
                FrequencyDomainSignalProperties properties = signal.Properties as FrequencyDomainSignalProperties;
                // Only ODS signals can be multi-frame or portion exports; other signals are neither.
                bool isMoreFrame = (signal as ODSSignal)?.IsMoreFrame == true;
                bool isPortionExport = (signal as ODSSignal)?.IsPortionExport == true;

                // lastWritten is the running point count used for text row breaks. It spans all
                // frames of a time signal and is reset for each frame of a per-frame export.
                long lastWritten = 0;
                // A signal with no recording is exported as a single frame, index 0.
                ulong fCount = 1;
                if (signal.Recording != null)
                {
                    fCount = signal.FrameCount;
                }
                // Progress is reported only on frames whose index is a multiple of this step,
                // which CalculateStep derives from the frame count.
                int stepValue = Utility.CalculateStep((int)fCount);
                // These hold values from the last frame that had at least two y-values. A later
                // frame that comes back shorter or null is passed to LinearInterpolation with
                // them.
                double oldStartPosition = 0;
                double oldStartX = 0;
                double oldMaxX = 0;
                double oldFrequency = 0;

                // A time signal that is not multi-frame gets one header before the loop, and all
                // its frames are appended after it as one continuous data block.
                if (signal.Type == SignalType.Time && !isMoreFrame)
                {
                    // A new export replaces an existing file; later signals of it are appended.
                    if (!signalWritten && File.Exists(signalFileName)) File.Delete(signalFileName);
                    // The header is written in binary form when the lowered extension is ".buff"
                    // or ".bunv". The stream is then opened in append mode so the values follow
                    // the header.
                    uffRec.CurrentHeader.WriteHeader(signalFileName, ext == bUNVExtName);
                    this.fileStream = new FileStream(signalFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.Read);
                    streamWriter = new System.IO.StreamWriter(this.fileStream);
                    streamWriter.AutoFlush = true;
                }

                for (ulong i = 0; i < fCount; i++)
                {
                    if (signal.Recording != null)
                    {
                        // Checked before each frame. Clearing EnableExportation makes the loop
                        // throw, so the catch below reports failure and deletes the partly written
                        // file.
                        if (!signal.Recording.EnableExportation)
                        {
                            this.fileStream.Close();


                            throw new Exception("User aborted exportation.");
                        }
                    }
                    // Portion exports keep only frames whose index lies from
                    // PortionExportStartFrame to PortionExportEndFrame, both included. For
                    // example, start 2 and end 4 write frames 2, 3 and 4.
                    if (isPortionExport && ((int)i < (signal as ODSSignal).PortionExportStartFrame || (int)i > (signal as ODSSignal).PortionExportEndFrame))
                        continue;

                    double[][] xYValues = null;
                    CommonSignal commSig = signal as CommonSignal;
                    try
                    {
                        // IsExportingUFF stays true only while the frame is fetched. The finally
                        // resets it even when fetching throws.
                        if (commSig != null)
                            commSig.IsExportingUFF = true;

                        // Signals without a recording and octave signals are read through
                        // GetFrame; all others take the raw frame path below.
                        if (signal.Recording == null || (properties != null && properties.octaveType > 0))
                        {
                            // Octave band frames are fetched with the display flag set. With
                            // isExportOctaveMidFreq, their abscissa is replaced by the nominal
                            // band mid-frequencies for the octave type.
                            if (properties != null && properties.octaveType > 0 && !properties.isOctaveTrace)
                            {
                                signal.Properties.IsForDisplay = true;
                                xYValues = signal.GetFrame((int)i);
                                if (xYValues != null && signalExportTemplate.isExportOctaveMidFreq)
                                {
                                    xYValues[0] = (signal as CommonSignal).GetOctaveNominalFreqValueArray(properties.octaveType, xYValues[0]);
                                }
                            }
                            else
                            {
                                xYValues = signal.GetFrame((int)i);
                            }
                        }
                        else
                        {
                            // Raw frames come from the signal itself unless the writer's recording
                            // path has the atfx extension, in which case the recording supplies
                            // the frame. ApplyDataSettings is then applied to the array.
                            if (this.Recording == null || Path.GetExtension(this.Recording.RecordingProperty.RecordingPath) != CommonConstant.atfxFileExt)
                                xYValues = signal.GetRawFrame((int)i);
                            else
                                xYValues = signal.Recording.GetSignalFrame(signal, (int)i);

                            if (signal is CommonSignal)
                            {
                                (signal as CommonSignal).ApplyDataSettings(xYValues);
                            }
                        }
                    }
                    finally
                    {
                        if (commSig != null)
                            commSig.IsExportingUFF = false;
                    }
                    // Only a frame with x and y arrays and at least two y-values updates the saved
                    // values. x[0] becomes both the start position and the frequency, and y[0] and
                    // y[1] become the start and max values passed on.
                    if (xYValues != null && xYValues[0] != null && xYValues[1] != null && xYValues[1].Length > 1)
                    {
                        oldStartPosition = xYValues[0][0];
                        oldStartX = xYValues[1][0];
                        oldMaxX = xYValues[1][1];
                        oldFrequency = xYValues[0][0];
                    }


                    // The frame is replaced by the result of LinearInterpolation, called with the
                    // saved values, before any scaling or writing.
                    xYValues = (signal as CommonSignal).LinearInterpolation(xYValues, oldStartPosition, oldStartX, oldMaxX, oldFrequency);

                    //仅输出时域信号时, 根据Transfer Sensitivity状态选择是否对y值做转换
                    double coef = 1.0;
                    if (signal.Properties.SignalType == SignalType.Time)   // 时域信号
                    {
                        CommonSignal cSig = signal as CommonSignal;
                        if (cSig != null && cSig.ChnSensitivity != null)   // 有传感器信息
                        {
                            if (!signalExportTemplate.isTransferSensitivity)    // 如果Export设置没有Transfer Sensitivity, 则需要根据valid和orig值的计算结果
                            {
                                double validVal = cSig.ChnSensitivity.GetStandardValue();
                                double origVal = cSig.ChnSensitivity.GetStandardOrigValue();
                                if (validVal != 0 && origVal != 0 && Math.Abs(validVal - origVal) > 1e-6)       // 有sensitivity信息，不是0，且validVal和OrigVal不一样时做转化
                                {
                                    // Example: a valid value of 10 and an original value of 5 give
                                    // coef 2, so every y-value below is doubled. Equal values, or
                                    // a zero on either side, leave coef at 1.
                                    coef = validVal / origVal;
                                }
                            }
                        }
                    }
                    // coef is set only in the time-signal branch, so frames of other signal types
                    // are never rescaled here.
                    if (coef != 1)
                    {
                        for (int j = 0; j < xYValues[1].Length; j++)
                            xYValues[1][j] *= coef;
                    }

                    // Frequency signals and multi-frame ODS signals are written as one header plus
                    // one data block per frame, and each block is closed with its own terminator.
                    if (signal.Type == SignalType.Frequency || isMoreFrame)
                    {
                        string tempSignalName = uffRec.RecordingProperty.RecordingPath;
                        // When the signal name differs from the file name and the path contains
                        // '!', every '!' is removed to form the target path.
                        if (signal.Name != Path.GetFileNameWithoutExtension(tempSignalName))
                        {
                            if (tempSignalName.IndexOf('!') != -1)
                                signalFileName = tempSignalName.Replace("!", "");
                        }
                        // An existing file is deleted before the first frame of the first signal
                        // because every later frame and signal is appended.
                        if (i == 0 && !signalWritten)
                        {
                            if (File.Exists(signalFileName)) File.Delete(signalFileName);
                        }
                        // In a multi-frame export that is not a portion export, header record 1 is
                        // set to the signal name plus a 1-based frame number, so "Sig" at frame
                        // index 2 becomes "Sig-3". Field 3 of record 7 is set to the saved
                        // frequency, right-aligned in 13 characters.
                        if (isMoreFrame && !isPortionExport)
                        {
                            uffRec.CurrentHeader[1].SetFieldValue(new object[] { (string.Format("{0}-{1}", signal.Name, i + 1)) });
                            uffRec.CurrentHeader[7].Fields[3].DataString = string.Format("{0,13}",(float) oldFrequency);
                            var dt = this.Recording != null && signal.Properties.generatedTime._DateTime == DateTime.MinValue ? this.Recording.RecordingProperty.CreateTime : signal.Properties.GeneratedTime._DateTime;
                        }
                        // The per-frame header is written before the stream is reopened in append
                        // mode. lastWritten is reset so the text row layout starts fresh for this
                        // frame.
                        uffRec.CurrentHeader.WriteHeader(signalFileName, ext == bUNVExtName);
                        lastWritten = 0;
                        this.fileStream = new FileStream(signalFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.Read);
                        streamWriter = new System.IO.StreamWriter(this.fileStream);
                    }
                    // Portion exports let GetPortionFrameExportData reshape the frame after its
                    // header is in place.
                    if (isPortionExport) xYValues = (signal as ODSSignal).GetPortionFrameExportData(xYValues,(int) i, false);
                    // Octave frames drop their last two values before writing, so a frame of 33
                    // values writes 31 points.
                    if( properties != null && properties.octaveType>0 && !properties.isOctaveTrace)
                    {
                        int maxLen = xYValues[1].Length-2;

                        //截取真实的的倍频成分
                        double[][] xy = new double[2][];
                        xy[0] = new double[maxLen];
                        xy[1] = new double[maxLen];

                        Array.Copy(xYValues[0], xy[0], maxLen);
                        Array.Copy(xYValues[1], xy[1], maxLen);
                        lastWritten = WriteData(xy, lastWritten);

                    }
                    else
                    {
                        // The returned count is fed back on the next frame, so a time signal's
                        // text rows continue where the previous frame left off.
                        lastWritten = WriteData(xYValues, lastWritten);
                    }
                    

                    if (signal.Type == SignalType.Frequency || isMoreFrame)
                    {
                        // Closing the binary writer also closes fileStream, so streamWriter over
                        // that stream is dropped without a second close.
                        if (uffRec.CurrentHeader.IsBinary)
                        {
                            binaryWriter.Write("    -1\r\n");
                            binaryWriter.Close();
                            binaryWriter = null;
                            streamWriter = null;
                        }
                        else
                        {
                            streamWriter.Write("\r\n    -1\r\n");
                            streamWriter.Close();
                            streamWriter = null;
                        }
                    }

                    // Cancellation is seen only on frames that report progress. A cancel marks the
                    // recording path for deletion, reports it, and returns false without writing a
                    // terminator.
                    if (exportStatus != null)
                    {
                        if ((int)i % stepValue == 0)
                        {
                            if (exportStatus.IsCancelRequired)
                            {
                                exportStatus.IsDelRelatedFilesIfCanceledOrFailed = true;
                                exportStatus.ExportInformation = "Cancel Export Process";
                                exportStatus.AddRelatedFiles(this.Recording.RecordingProperty.RecordingPath);
                                action(exportStatus);
                                return false;
                            }

                            exportStatus.ExportInformation = string.Format("Export Signal Data {0}/{1}", i + 1, fCount);
                            // Example: frame index 4 of 10 reports "5/10" and 50 percent.
                            exportStatus.Percent = (int)((float)(i + 1) * 100 / fCount);
                            action(exportStatus);
                        }

                    }
                }
                // After the last frame, a single-block time export is closed with one terminator,
                // written in binary or text form as the header says.
                if (signal.Type == SignalType.Time && !isMoreFrame)
                {
                    if (uffRec.CurrentHeader.IsBinary)
                    {
                        binaryWriter.Write("    -1\r\n");//write end of file flag
                    }
                    else
                    {
                        streamWriter.Write("\r\n    -1\r\n");//write end of file flag
                    }
                }

                // Success is reported only after all frames and the terminator are written.
                // signalWritten then makes the next signal append to the same file instead of
                // deleting it.
                if (exportStatus != null)
                {
                    exportStatus.ExportInformation = "Export Success";
                    exportStatus.Percent = 100;
                    exportStatus.IsExportSuccessed = true;
                    action(exportStatus);
                }
                signal.Properties.IsForDisplay = IsForDisplay;
                signalWritten = true;
                return true;
            }
            catch (Exception error)
            {
                // Any exception, including a user abort, is reported and logged, and the target
                // file is then deleted.
                if (exportStatus != null)
                {
                    exportStatus.ExporteException = error;
                    exportStatus.ExportInformation = error.Message;
                    exportStatus.IsExportSuccessed = false;
                    action(exportStatus);
                }
                Utility.Log(error);
                if (!string.IsNullOrEmpty(signalFileName) && File.Exists(signalFileName))
                {
                    File.Delete(signalFileName);
                }
                return false;
            }
            finally
            {
                // Writers are closed only while exportation is still enabled. In every case the
                // fields are cleared and the inherited Close runs.
                if (streamWriter != null)
                {
                    if (signal.Recording != null)
                    {
                        if (signal.Recording.EnableExportation)
                        {
                            streamWriter.Close();
                            streamWriter.Dispose();
                        }
                    }
                    streamWriter = null;
                }
                if (binaryWriter != null)
                {
                    if (signal.Recording != null)
                    {
                        if (signal.Recording.EnableExportation)
                        {
                            binaryWriter.Close();
                        }
                    }
                    binaryWriter = null;
                }
                Close();
            }

        }

        /// <summary>
        /// write recording to file
        /// </summary>
        /// <param name="srcRecording">IRecording</param>
        /// <returns>bool</returns>
        public override bool Write(IRecording srcRecording)
        {
            // ExportStatus must be set, since its Percent is read before any check. Progress for
            // this recording is added on top of that starting value.
            Action<ExportStatus> action = DelExportStatus;
            ExportStatus exportStatus = this.ExportStatus;
            int Percent = exportStatus.Percent;

            if (fileStream != null)
            {
                Close();
            }
            SigExportTemplate signalExportTemplate = RecordingManager.Manager.SignalExportTemplate;

            UFFRecording uffRec = this.Recording as UFFRecording;
            string signalFileName = uffRec.RecordingProperty.RecordingPath;
            // The first signal of the writer's recording decides the type and the frame count, and
            // through SignalIndex it picks which source signal is copied.
            ISignal signal = this.Recording.Signals[0];
            // Extensions are compared in lower case, as GetRecordingTypeByFileName does.
            string ext = Path.GetExtension(signalFileName).ToLower();
            bool isChangeExt = ext.EndsWith("unv");
            string unvExtName = isChangeExt ? ".unv" : ".uff";
            string bUNVExtName = isChangeExt ? ".bunv" : ".buff";
            // A time signal gets one header before the loop. An abort at this point closes the
            // stream and throws before the try is entered.
            if (signal.Type == SignalType.Time)
            {
                if (!srcRecording.EnableExportation)
                {
                    this.fileStream.Close();


                    throw new Exception("User aborted exportation.");
                }
                uffRec.CurrentHeader.WriteHeader(signalFileName, ext == bUNVExtName);

                this.fileStream = new FileStream(uffRec.RecordingProperty.RecordingPath, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.Read);
                streamWriter = new System.IO.StreamWriter(this.fileStream);
            }
            try
            {
                long lastWritten = 0;
                for (ulong i = 0; i < signal.FrameCount; i++)
                {
                    // An abort inside the loop throws into the catch below, which logs it and
                    // deletes the target file.
                    if (!srcRecording.EnableExportation)
                    {
                        if (signal.Type == SignalType.Time)
                        {
                            this.fileStream.Close();
                        }


                        throw new Exception("User aborted exportation.");
                    }
                    if (signal.Type == SignalType.Frequency)//switch file for output data of every signal in every position
                    {
                        // Each frame of a frequency signal gets its own header and a fresh append
                        // stream, and the text row count is reset.
                        uffRec.CurrentHeader.WriteHeader(signalFileName, ext == bUNVExtName);
                        lastWritten = 0;
                        this.fileStream = new FileStream(signalFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.Read);
                        streamWriter = new System.IO.StreamWriter(this.fileStream);
                    }


                    // The source signal is looked up by the template signal's SignalIndex. Its
                    // display flag is cleared while the frame is fetched and restored after the
                    // frame is written.
                    ISignal srcSignal = srcRecording.Signals[(int)signal.SignalIndex];
                    bool IsForDisplay = srcSignal.Properties.IsForDisplay;
                    srcSignal.Properties.IsForDisplay = false;
                    FrequencyDomainSignalProperties properties = srcSignal.Properties as FrequencyDomainSignalProperties;
                    double[][] xYValues = null;
                    // Octave band frames are fetched with the display flag set and may take
                    // nominal mid-frequencies as abscissa. Other frames come from the source
                    // recording and get the default EU setting applied.
                    if (properties != null && properties.octaveType > 0 && !properties.isOctaveTrace)
                    {
                        srcSignal.Properties.IsForDisplay = true;
                        xYValues = srcSignal.GetFrame((int)i);
                        if (xYValues != null && signalExportTemplate.isExportOctaveMidFreq)
                        {
                            xYValues[0] = (srcSignal as CommonSignal).GetOctaveNominalFreqValueArray(properties.octaveType, xYValues[0]);
                        }
                    }
                    else
                    {
                        xYValues = srcRecording.GetSignalFrame(srcSignal, (int)i);
                        if (srcSignal is CommonSignal)
                        {
                            (srcSignal as CommonSignal).ApplyEUSetting(xYValues, default(SignalDataSetting));
                        }
                    }

                    //仅输出时域信号时, 根据Transfer Sensitivity状态选择是否对y值做转换
                    double coef = 1.0;
                    // The sensitivity ratio is taken from the template signal and applied to the
                    // y-values of the frame fetched from the source signal.
                    if (signal.Properties.SignalType == SignalType.Time)   // 时域信号
                    {
                        CommonSignal cSig = signal as CommonSignal;
                        if (cSig != null && cSig.ChnSensitivity != null)   // 有传感器信息
                        {
                            if (!signalExportTemplate.isTransferSensitivity)    // 如果Export设置没有Transfer Sensitivity, 则需要根据valid和orig值的计算结果
                            {
                                double validVal = cSig.ChnSensitivity.GetStandardValue();
                                double origVal = cSig.ChnSensitivity.GetStandardOrigValue();
                                if (validVal != 0 && origVal != 0 && Math.Abs(validVal - origVal) > 1e-6)       // 有sensitivity信息，不是0，且validVal和OrigVal不一样时做转化
                                {
                                    coef = validVal / origVal;
                                }
                            }
                        }
                    }
                    if (coef != 1 && xYValues != null && xYValues[1] != null)
                    {
                        for (int j = 0; j < xYValues[1].Length; j++)
                            xYValues[1][j] *= coef;
                    }

                    // Octave frames drop their last two values, as in the single-signal export.
                    if (properties != null && properties.octaveType > 0 && !properties.isOctaveTrace)
                    {
                        int maxLen = xYValues[1].Length - 2;

                        //截取真实的的倍频成分
                        double[][] xy = new double[2][];
                        xy[0] = new double[maxLen];
                        xy[1] = new double[maxLen];

                        Array.Copy(xYValues[0], xy[0], maxLen);
                        Array.Copy(xYValues[1], xy[1], maxLen);
                        lastWritten = WriteData(xy, lastWritten);
                    }
                    else
                    {
                        lastWritten = WriteData(xYValues, lastWritten);
                    }

                    // Frequency frames are closed one by one. Closing the binary writer also
                    // closes the stream, so streamWriter is dropped without being closed.
                    if (signal.Type == SignalType.Frequency)
                    {
                        if (uffRec.CurrentHeader.IsBinary)
                        {
                            binaryWriter.Write("    -1\r\n");
                            binaryWriter.Close();
                            binaryWriter = null;
                            streamWriter = null;
                        }
                        else
                        {
                            streamWriter.Write("\r\n    -1\r\n");
                            streamWriter.Close();
                            streamWriter = null;
                        }
                    }
                    srcSignal.Properties.IsForDisplay = IsForDisplay;

                    // Cancel is checked after every frame. The target path is marked for deletion,
                    // the status is reported, and the method returns false.
                    if (exportStatus.IsCancelRequired)
                    {
                        exportStatus.IsDelRelatedFilesIfCanceledOrFailed = true;
                        exportStatus.ExportInformation = "CancelExportProcess";
                        exportStatus.AddRelatedFiles(this.Recording.RecordingProperty.RecordingPath);
                        action(exportStatus);
                        return false;
                    }
                    exportStatus.ExportInformation = string.Format("ExportSignalData {0}/{1}", i + 1, signal.FrameCount);
                    // Each recording adds its share of the whole export. Example: a start of 20
                    // percent with 10 frames and 4 signals gives 20 + 5*100/10/4 = 32 after frame
                    // index 4.
                    exportStatus.Percent = Percent + (int)((float)(i + 1) * 100 / signal.FrameCount / srcRecording.SignalCount);

                    action(exportStatus);
                }
                // A time export ends with one terminator after all frames.
                if (signal.Type == SignalType.Time)
                {
                    if (uffRec.CurrentHeader.IsBinary)
                    {
                        binaryWriter.Write("    -1\r\n");//write end of file flag
                    }
                    else
                    {
                        streamWriter.Write("\r\n    -1\r\n");//write end of file flag
                    }
                }

                return true;
            }
            catch (Exception error)
            {
                // Failures are only logged here, not reported through ExportStatus, and the target
                // file is deleted.
                Utility.Log(error);
                if (!string.IsNullOrEmpty(signalFileName) && File.Exists(signalFileName))
                {
                    File.Delete(signalFileName);
                }
                return false;
            }
            finally
            {
                // As in the signal export, writers are closed only while exportation is enabled,
                // then cleared before the inherited Close.
                if (streamWriter != null)
                {
                    if (srcRecording.EnableExportation)
                    {
                        streamWriter.Close();
                        streamWriter.Dispose();
                    }
                    streamWriter = null;
                }
                if (binaryWriter != null)
                {
                    if (srcRecording.EnableExportation)
                    {
                        binaryWriter.Close();
                    }
                    binaryWriter = null;
                }
                Close();
            }
        }

        /// <summary>
        /// Returns the running point count used for text row breaks. For a binary header, a new
        /// BinaryWriter over fileStream is stored in binaryWriter so the caller can write the
        /// terminator and close it. Text data goes through the existing streamWriter.
        /// </summary>
        private long WriteData(double[][] values, long preWrittenCnt)
        {
            UFFRecording uffRec = this.Recording as UFFRecording;
            if (uffRec.CurrentHeader.IsBinary)
            {
                this.binaryWriter = new BinaryWriter(this.fileStream);
                return WriteDataBinary(this.binaryWriter, values, preWrittenCnt);
            }
            else
            {
                return WriteDataAscii(this.streamWriter, values, preWrittenCnt);
            }
        }

        /// <summary>
        /// write file
        /// </summary>
        /// <param name="recording">IRecording</param>
        /// <param name="recordingPath">string</param>
        /// <returns>bool</returns>
        public override bool Write(IRecording recording, string recordingPath)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// write file
        /// </summary>
        /// <param name="recordingPath">string</param>
        /// <returns>bool</returns>
        public override bool Write(string recordingPath)
        {
            // Data is appended to the target after each header, so any existing target file is
            // removed first.
            if (File.Exists(recordingPath)) File.Delete(recordingPath);
            UFFRecording currentUFF = this.Recording as UFFRecording;
            ExportStatus exportStatus = currentUFF.exportStatus;
            Action<ExportStatus> action = currentUFF.delExportStatus;
            // With no header there is nothing to convert, and false is returned.
            int headCount = currentUFF.Headers.Count;
            if (headCount < 1) return false;

            long totalLength = 0; //total length of headers and recordingData
            string inputRec = this.Recording.RecordingProperty.RecordingPath;
            // The target's form comes from its extension, compared in lower case: binary only for
            // .buff or .bunv.
            string destExt = Path.GetExtension(recordingPath).ToLower();
            bool toBinary = destExt == ".buff" || destExt == ".bunv";

            int i = 0;
            for (; i < headCount; i++)
            {
                if (exportStatus != null)
                {
                    if (exportStatus.IsCancelRequired)
                    {

                        return false;
                    }
                    // Progress is reported before each header, so 3 headers show 0, 33 and 66
                    // percent. 100 is reported only after all headers succeed.
                    exportStatus.ExportInformation = string.Format("ExportRecordingData {0}/{1}", i, headCount);
                    exportStatus.Percent = (int)((float)(i) * 100 / headCount);
                    action(exportStatus);
                }
                // CurrentHeader is switched to each header in turn because WriteHeader and the
                // converters read their layout from it.
                currentUFF.CurrentHeader = currentUFF.Headers[i];
                currentUFF.CurrentHeader.WriteHeader(recordingPath, toBinary);

                // totalLength is the read offset in the source. Adding this header's length points
                // it at the header's data block, and the data length added after conversion moves
                // it on to the next header.
                totalLength += currentUFF.CurrentHeader.HeaderLength;
                // Case of a text source and a binary target. The data after the header is reread
                // as fixed-width text and written as binary values, and the converter closes both
                // streams it is given.
                if (!currentUFF.CurrentHeader.IsBinary && toBinary)
                {
                    BinaryReader asciiBr = new BinaryReader(new FileStream(inputRec, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    asciiBr.BaseStream.Seek(totalLength, SeekOrigin.Begin);

                    BinaryWriter binaryBw = new BinaryWriter(new FileStream(recordingPath, FileMode.Append, FileAccess.Write, FileShare.Read));
                    if (!WriteAsciiToBinary(currentUFF.CurrentHeader, binaryBw, asciiBr))
                    {
                        break;
                    }
                    //caculate bytes need to copy 
                    int leftPointsThisRow = (int)(currentUFF.CurrentHeader.PointsCount % currentUFF.CurrentHeader.PointsPerRow);
                    long fullRows = currentUFF.CurrentHeader.PointsCount / currentUFF.CurrentHeader.PointsPerRow;
                    if (leftPointsThisRow != 0)
                        fullRows++;
                    totalLength += currentUFF.CurrentHeader.PointsCount * currentUFF.CurrentHeader.CharsPerPoint + fullRows * 2 + 6 + 2;
                }
                else if (currentUFF.CurrentHeader.IsBinary &&
                            (
                                (destExt == ".uff") ||
                                destExt == ".unv"
                            )
                        )
                {
                    // Case of a binary source and a .uff or .unv target. The offset then skips
                    // B_ByteCount plus the terminator bytes counted on the line below.
                    BinaryReader binaryBr = new BinaryReader(new FileStream(inputRec, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    binaryBr.BaseStream.Seek(totalLength, SeekOrigin.Begin);
                    StreamWriter asciiSw = new StreamWriter(new FileStream(recordingPath, FileMode.Append, FileAccess.Write, FileShare.Read));
                    if (!WriteBinaryToAscii(currentUFF.CurrentHeader, asciiSw, binaryBr))
                    {
                        break;
                    }

                    totalLength += currentUFF.CurrentHeader.B_ByteCount + 6 + 2 + 1;// extra \r\n and\r and \n    -1\r\n       -1\r\n
                }
                else
                {
                    // A header whose form already matches the target form is not converted, and
                    // the whole conversion returns false at once.
                    return false;
                }


            }
            // A loop left early by break means a converter reported failure, so false is returned
            // without reporting success.
            if (i < headCount)
            {
                return false;
            }
            if (exportStatus != null)
            {
                exportStatus.ExportInformation = "Export Success";
                exportStatus.Percent = 100;

                action(exportStatus);
            }
            return true;
        }

        /// <summary>
        /// write file
        /// </summary>
        /// <param name="recordingStream">Stream</param>
        /// <returns>bool</returns>
        public override bool Write(Stream recordingStream)
        {

            // The new header is read from the given file and compared with the current header.
            // Data is converted only in the direction in which their binary forms differ.
            UFFFileHeader newHeader = new UFFFileHeader();
            string filePath = (recordingStream as FileStream).Name;
            recordingStream.Close(); // Cannot get the path after copying the header, so close it first and get the path.
            long startPosition = 0;
            if (!newHeader.ReadHeader(recordingStream as FileStream, ref startPosition))
            {
                return false;
            }

            string inputRec = this.Recording.RecordingProperty.RecordingPath;
            UFFRecording uffRec = recording as UFFRecording;
            UFFFileHeader curHeader = uffRec.CurrentHeader;


            // Text data of the current recording, read from just after the current header, becomes
            // binary data appended to the given file.
            if (!curHeader.IsBinary && newHeader.IsBinary)
            {
                BinaryReader br = new BinaryReader(new FileStream(inputRec, FileMode.Open, FileAccess.Read, FileShare.None));
                br.BaseStream.Seek(curHeader.HeaderLength, SeekOrigin.Begin); //Can only get the length of header not header plus frequency axis.
                BinaryWriter bw = new BinaryWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.None));
                return WriteAsciiToBinary(newHeader, bw, br);
            }
            else if (curHeader.IsBinary && !newHeader.IsBinary)
            {
                // Binary data of the current recording becomes text appended to the given file.
                // When both headers have the same form, false is returned.
                BinaryReader br = new BinaryReader(new FileStream(inputRec, FileMode.Open, FileAccess.Read, FileShare.None));
                br.BaseStream.Seek(curHeader.HeaderLength, SeekOrigin.Begin);
                StreamWriter sw = new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.None));
                return WriteBinaryToAscii(newHeader, sw, br);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses the uneven layout, where each point carries its own abscissa, or the even
        /// layout, where only ordinates are stored.
        /// </summary>
        bool WriteAsciiToBinary(UFFFileHeader newHeader, BinaryWriter bw, BinaryReader br)
        {


            if (newHeader.IsEvenSpacing)
                return Write_AtoB_Even(newHeader, bw, br);
            else
                return Write_AtoB_Uneven(newHeader, bw, br);
        }
        /// <summary>
        /// Same spacing dispatch as WriteAsciiToBinary, for the binary-to-text direction.
        /// </summary>
        bool WriteBinaryToAscii(UFFFileHeader newHeader, StreamWriter sw, BinaryReader br)
        {
            if (newHeader.IsEvenSpacing)
                return Write_BtoA_Even(newHeader, sw, br);
            else
                return Write_BtoA_Uneven(newHeader, sw, br);
        }
        /// <summary>
        /// Picks the converter by ordinate type. Single types parse 13-character fields into
        /// floats, double types parse 20-character fields into doubles, and the method returns
        /// true.
        /// </summary>
        bool Write_AtoB_Even(UFFFileHeader newHeader, BinaryWriter bw, BinaryReader br)
        {
            int pointsPerRow = newHeader.PointsPerRow;
            long pointsCount = newHeader.PointsCount;
            switch (newHeader.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    Write_AtoB_EvenReal(pointsPerRow, pointsCount, bw, br, true);
                    break;
                case R7F1_OrdinateDataType.RealDouble:
                    Write_AtoB_EvenReal(pointsPerRow, pointsCount, bw, br, false);
                    break;
                case R7F1_OrdinateDataType.ComplexSingle:
                    Write_AtoB_EvenComplex(pointsPerRow, pointsCount, bw, br, true);
                    break;
                case R7F1_OrdinateDataType.ComplexDouble:
                    Write_AtoB_EvenComplex(pointsPerRow, pointsCount, bw, br, false);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Same dispatch for unevenly spaced data, whose rows also hold an abscissa for every
        /// point.
        /// </summary>
        bool Write_AtoB_Uneven(UFFFileHeader newHeader, BinaryWriter bw, BinaryReader br)
        {
            int pointsPerRow = newHeader.PointsPerRow;
            long pointsCount = newHeader.PointsCount;
            switch (newHeader.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    Write_AtoB_UnevenReal(pointsPerRow, pointsCount, bw, br, true);
                    break;
                case R7F1_OrdinateDataType.RealDouble:
                    Write_AtoB_UnevenReal(pointsPerRow, pointsCount, bw, br, false);
                    break;
                case R7F1_OrdinateDataType.ComplexSingle:
                    Write_AtoB_UnevenComplex(pointsPerRow, pointsCount, bw, br, true);
                    break;
                case R7F1_OrdinateDataType.ComplexDouble:
                    Write_AtoB_UnevenComplex(pointsPerRow, pointsCount, bw, br, false);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Writes an ordinate field as float for single data; double data stays double, as the
        /// header's data type and byte count say.
        /// </summary>
        static void WriteValue(BinaryWriter bw, string field, bool isSingle)
        {
            // Invariant culture makes '.' the decimal separator whatever the machine locale. The
            // leading spaces of a padded field are accepted by the default parse styles.
            if (isSingle) bw.Write(float.Parse(field, CultureInfo.InvariantCulture));
            else bw.Write(double.Parse(field, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads one fixed-width field per point and skips the 2-byte line break after each full
        /// row; with 6 points per row, the seek follows points 6, 12 and so on. The method then
        /// writes the binary terminator and closes both streams.
        /// </summary>
        void Write_AtoB_EvenReal(int pointsPerRow, long pointsCount, BinaryWriter bw, BinaryReader br, bool isSingle)
        {
            int copyBytes = 0;
            if (isSingle) copyBytes = 13; else copyBytes = 20;
            char[] tempChars = new char[copyBytes];
            for (long i = 0; i < pointsCount; i++)
            {
                tempChars = br.ReadChars(copyBytes);
                string sValue = new string(tempChars);
                WriteValue(bw, sValue, isSingle);
                if ((i + 1) % pointsPerRow == 0)
                    br.BaseStream.Seek(2, SeekOrigin.Current);
            }
            bw.Write("    -1\r\n");//write end of file flag
            bw.Close();
            br.Close();
        }

        /// <summary>
        /// A complex point is one field of 26 or 40 characters, split into equal real and imaginary
        /// halves.
        /// </summary>
        void Write_AtoB_EvenComplex(int pointsPerRow, long pointsCount, BinaryWriter bw, BinaryReader br, bool isSingle)
        {
            int copyBytes = 0;
            if (isSingle) copyBytes = 26; else copyBytes = 40;
            char[] tempChars = new char[copyBytes];
            for (long i = 0; i < pointsCount; i++)
            {
                tempChars = br.ReadChars(copyBytes);
                string sFirst = new string(tempChars, 0, copyBytes / 2);
                string sSecond = new string(tempChars, copyBytes / 2, copyBytes / 2);
                WriteValue(bw, sFirst, isSingle);
                WriteValue(bw, sSecond, isSingle);
                if ((i + 1) % pointsPerRow == 0)
                    br.BaseStream.Seek(2, SeekOrigin.Current);
            }
            bw.Write("    -1\r\n");//write end of file flag
            bw.Close();
            br.Close();
        }

        /// <summary>
        /// Each point is a 13-character abscissa, always written as a float, followed by an
        /// ordinate of 13 or 20 characters.
        /// </summary>
        void Write_AtoB_UnevenReal(int pointsPerRow, long pointsCount, BinaryWriter bw, BinaryReader br, bool isSingle)
        {
            int byte1 = 13;
            int byte2 = 0;
            if (isSingle) byte2 = 13; else byte2 = 20;
            int copyBytes = byte1 + byte2;
            char[] tempChars = new char[copyBytes];
            for (long i = 0; i < pointsCount; i++)
            {
                tempChars = br.ReadChars(copyBytes);
                string sFirst = new string(tempChars, 0, byte1);
                string sSecond = new string(tempChars, byte1, byte2);
                float fFirst = float.Parse(sFirst, CultureInfo.InvariantCulture);

                bw.Write(fFirst);
                WriteValue(bw, sSecond, isSingle);
                if ((i + 1) % pointsPerRow == 0)
                    br.BaseStream.Seek(2, SeekOrigin.Current);
            }
            bw.Write("    -1\r\n");//write end of file flag
            bw.Close();
            br.Close();
        }

        /// <summary>
        /// Each point is a 13-character float abscissa followed by the real and imaginary halves of
        /// a 26 or 40 character field. For double data that is 13 + 20 + 20 = 53 characters per
        /// point.
        /// </summary>
        void Write_AtoB_UnevenComplex(int pointsPerRow, long pointsCount, BinaryWriter bw, BinaryReader br, bool isSingle)
        {
            int byte1 = 13;
            int byte2 = 0;
            if (isSingle) byte2 = 26; else byte2 = 40;
            int copyBytes = byte1 + byte2;
            char[] tempChars = new char[copyBytes];
            for (long i = 0; i < pointsCount; i++)
            {
                tempChars = br.ReadChars(copyBytes);
                string sFirst = new string(tempChars, 0, byte1);
                string sSecond = new string(tempChars, byte1, byte2 / 2);
                string sThird = new string(tempChars, (byte1 + byte2 / 2), byte2 / 2);
                float fFirst = float.Parse(sFirst, CultureInfo.InvariantCulture);
                bw.Write(fFirst);
                WriteValue(bw, sSecond, isSingle);
                WriteValue(bw, sThird, isSingle);
                if ((i + 1) % pointsPerRow == 0)
                    br.BaseStream.Seek(2, SeekOrigin.Current);
            }
            bw.Write("    -1\r\n");//write end of file flag
            bw.Close();
            br.Close();
        }

        /// <summary>
        /// Picks the text converter by ordinate type and returns true.
        /// </summary>
        bool Write_BtoA_Even(UFFFileHeader newHeader, StreamWriter sw, BinaryReader br)
        {
            int pointsPerRow = newHeader.PointsPerRow;
            long pointsCount = newHeader.PointsCount;
            switch (newHeader.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    Write_BtoA_EvenReal(pointsPerRow, pointsCount, sw, br, true);
                    break;
                case R7F1_OrdinateDataType.RealDouble:
                    Write_BtoA_EvenReal(pointsPerRow, pointsCount, sw, br, false);
                    break;
                case R7F1_OrdinateDataType.ComplexSingle:
                    Write_BtoA_EvenComplex(pointsPerRow, pointsCount, sw, br, true);
                    break;
                case R7F1_OrdinateDataType.ComplexDouble:
                    Write_BtoA_EvenComplex(pointsPerRow, pointsCount, sw, br, false);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Uneven variant: each point starts with its float abscissa.
        /// </summary>
        bool Write_BtoA_Uneven(UFFFileHeader newHeader, StreamWriter sw, BinaryReader br)
        {
            int pointsPerRow = newHeader.PointsPerRow;
            long pointsCount = newHeader.PointsCount;
            switch (newHeader.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    Write_BtoA_UnevenReal(pointsPerRow, pointsCount, sw, br, true);
                    break;
                case R7F1_OrdinateDataType.RealDouble:
                    Write_BtoA_UnevenReal(pointsPerRow, pointsCount, sw, br, false);
                    break;
                case R7F1_OrdinateDataType.ComplexSingle:
                    Write_BtoA_UnevenComplex(pointsPerRow, pointsCount, sw, br, true);
                    break;
                case R7F1_OrdinateDataType.ComplexDouble:
                    Write_BtoA_UnevenComplex(pointsPerRow, pointsCount, sw, br, false);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Reads little-endian floats or doubles and writes them in E format. Single values take 5
        /// decimals padded to 13 characters, and double values take 12 decimals padded to 20.
        /// </summary>
        void Write_BtoA_EvenReal(int pointsPerRow, long pointsCount, StreamWriter sw, BinaryReader br, bool isSingle)
        {

            for (long i = 0; i < pointsCount; i++)
            {
                string resultValue = null;
                if (isSingle)
                {
                    resultValue = br.ReadSingle().ToString("E5", CultureInfo.InvariantCulture);
                    resultValue = resultValue.PadLeft(13, ' ');
                }
                else
                {
                    resultValue = br.ReadDouble().ToString("E12", CultureInfo.InvariantCulture);
                    resultValue = resultValue.PadLeft(20, ' ');
                }
                sw.Write(resultValue);
                // A line break follows each full row; a partial last row is closed by the
                // terminator's leading "\r\n", so no empty line comes before "    -1".
                if ((i + 1) % pointsPerRow == 0)
                    sw.Write("\r\n");
            }
            // Example: 10 points with 4 per row leave a partial row, so the terminator takes the
            // leading line break. With 8 points, the last full row's break has already been
            // written.
            sw.Write(pointsCount % pointsPerRow == 0 ? "    -1\r\n" : "\r\n    -1\r\n");//write end of file flag
            sw.Close();
            br.Close();
        }

        /// <summary>
        /// Each complex point is read as a real and imaginary pair and written as two adjacent
        /// fields of the same width.
        /// </summary>
        void Write_BtoA_EvenComplex(int pointsPerRow, long pointsCount, StreamWriter sw, BinaryReader br, bool isSingle)
        {
            for (long i = 0; i < pointsCount; i++)
            {
                string resultFirst = null;
                string resultSecond = null;
                if (isSingle)
                {
                    float f1 = br.ReadSingle();
                    float f2 = br.ReadSingle();
                    resultFirst = f1.ToString("E5", CultureInfo.InvariantCulture);
                    resultSecond = f2.ToString("E5", CultureInfo.InvariantCulture);
                    resultFirst = resultFirst.PadLeft(13, ' ');
                    resultSecond = resultSecond.PadLeft(13, ' ');
                }
                else
                {
                    double d1 = br.ReadDouble();
                    double d2 = br.ReadDouble();
                    resultFirst = d1.ToString("E12", CultureInfo.InvariantCulture);
                    resultSecond = d2.ToString("E12", CultureInfo.InvariantCulture);
                    resultFirst = resultFirst.PadLeft(20, ' ');
                    resultSecond = resultSecond.PadLeft(20, ' ');
                }

                sw.Write(resultFirst);
                sw.Write(resultSecond);
                if ((i + 1) % pointsPerRow == 0)
                    sw.Write("\r\n");
            }
            sw.Write(pointsCount % pointsPerRow == 0 ? "    -1\r\n" : "\r\n    -1\r\n");//write end of file flag
            sw.Close();
            br.Close();
        }

        /// <summary>
        /// The abscissa is always read as a float and written with 5 decimals. Only the ordinate
        /// follows the single or double choice.
        /// </summary>
        void Write_BtoA_UnevenReal(int pointsPerRow, long pointsCount, StreamWriter sw, BinaryReader br, bool isSingle)
        {
            for (long i = 0; i < pointsCount; i++)
            {
                string resultFirst = null;
                string resultSecond = null;
                resultFirst = br.ReadSingle().ToString("E5", CultureInfo.InvariantCulture);
                resultFirst = resultFirst.PadLeft(13, ' ');
                if (isSingle)
                {
                    resultSecond = br.ReadSingle().ToString("E5", CultureInfo.InvariantCulture);
                    resultSecond = resultSecond.PadLeft(13, ' ');
                }
                else
                {
                    resultSecond = br.ReadDouble().ToString("E12", CultureInfo.InvariantCulture);
                    resultSecond = resultSecond.PadLeft(20, ' ');
                }

                sw.Write(resultFirst);
                sw.Write(resultSecond);
                if ((i + 1) % pointsPerRow == 0)
                    sw.Write("\r\n");
            }
            sw.Write(pointsCount % pointsPerRow == 0 ? "    -1\r\n" : "\r\n    -1\r\n");//write end of file flag
            sw.Close();
            br.Close();
        }

        /// <summary>
        /// The float abscissa comes first, then the real and imaginary ordinate pair at the chosen
        /// precision.
        /// </summary>
        void Write_BtoA_UnevenComplex(int pointsPerRow, long pointsCount, StreamWriter sw, BinaryReader br, bool isSingle)
        {
            for (long i = 0; i < pointsCount; i++)
            {
                string resultFirst = null;
                string resultSecond = null;
                resultFirst = br.ReadSingle().ToString("E5", CultureInfo.InvariantCulture);
                resultFirst = resultFirst.PadLeft(13, ' ');
                string resultThird;
                if (isSingle)
                {
                    float f1 = br.ReadSingle();
                    float f2 = br.ReadSingle();
                    resultSecond = f1.ToString("E5", CultureInfo.InvariantCulture);
                    resultThird = f2.ToString("E5", CultureInfo.InvariantCulture);
                    resultSecond = resultSecond.PadLeft(13, ' ');
                    resultThird = resultThird.PadLeft(13, ' ');
                }
                else
                {
                    double d1 = br.ReadDouble();
                    double d2 = br.ReadDouble();
                    resultSecond = d1.ToString("E12", CultureInfo.InvariantCulture);
                    resultThird = d2.ToString("E12", CultureInfo.InvariantCulture);
                    resultSecond = resultSecond.PadLeft(20, ' ');
                    resultThird = resultThird.PadLeft(20, ' ');
                }

                sw.Write(resultFirst);
                sw.Write(resultSecond);
                sw.Write(resultThird);
                if ((i + 1) % pointsPerRow == 0)
                    sw.Write("\r\n");
            }
            sw.Write(pointsCount % pointsPerRow == 0 ? "    -1\r\n" : "\r\n    -1\r\n");//write end of file flag
            sw.Close();
            br.Close();
        }

        /// <summary>
        /// The text layout follows the current header: spacing picks the variant here, and the data
        /// type then picks the field width.
        /// </summary>
        long WriteDataAscii(StreamWriter sw, double[][] values, long preWritten)
        {
            UFFRecording currentUFF = this.Recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            if (header.IsEvenSpacing)
                return WriteDataAscii_Even(sw, values, preWritten);
            else
                return WriteDataAscii_Uneven(sw, values, preWritten);
        }

        long WriteDataAscii_Even(StreamWriter sw, double[][] values, long preWritten)
        {
            UFFRecording currentUFF = this.Recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            switch (header.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    return WriteDataAscii_EvenReal(sw, values, true, preWritten);
                case R7F1_OrdinateDataType.RealDouble:
                    return WriteDataAscii_EvenReal(sw, values, false, preWritten);
                case R7F1_OrdinateDataType.ComplexSingle:
                    return WriteDataAscii_EvenComplex(sw, values, true, preWritten);
                case R7F1_OrdinateDataType.ComplexDouble:
                    return WriteDataAscii_EvenComplex(sw, values, false, preWritten);
                // A data type outside the four handled cases writes nothing and returns 0.
                default:
                    return 0;
            }
        }

        long WriteDataAscii_Uneven(StreamWriter sw, double[][] values, long preWritten)
        {
            UFFRecording currentUFF = this.Recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            switch (header.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    return WriteDataAscii_UnevenReal(sw, values, true, preWritten);
                case R7F1_OrdinateDataType.RealDouble:
                    return WriteDataAscii_UnevenReal(sw, values, false, preWritten);
                case R7F1_OrdinateDataType.ComplexSingle:
                    return WriteDataAscii_UnevenComplex(sw, values, true, preWritten);
                case R7F1_OrdinateDataType.ComplexDouble:
                    return WriteDataAscii_UnevenComplex(sw, values, false, preWritten);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 将数据转换为科学计数法
        /// </summary>
        /// <param name="d">要输出的double值</param>
        /// <param name="totalLen">拼接后字符串总长度</param>
        /// <param name="decimLen">小数点后数字的长度</param>
        /// <returns>处理后的科学计数法拼接字符</returns>
        private string ToScientificNotation(double d, int totalLen, int decimLen)
        {
            string resultValue = string.Empty;
            if (Double.IsNaN(d))
            {
                // NaN is written as the text "NaN", padded to the same width as a number.
                resultValue = "NaN";
            }
            else
            {
                string format = string.Format("E{0}", decimLen);
                resultValue = d.ToString(format, CultureInfo.InvariantCulture);
                // The .NET E format gives at least three exponent digits, so 1234.5678 with E5 is
                // "1.23457E+003". index points at the sign, and removing the character after it
                // gives "1.23457E+03", 11 characters, which is padded to 13.
                int index = resultValue.IndexOf('E') + 1;
                resultValue = resultValue.Remove(index + 1, 1);
            }
            resultValue = resultValue.PadLeft(totalLen, ' ');
            return resultValue;
        }
        /// <summary>
        /// leftPointsInThisRow counts the points already in the current row. A line break goes
        /// before any value that opens a new row, except the first value of the block; with 4 per
        /// row, preWritten 6 gives 2, so two values finish the row and the third starts a new one.
        /// </summary>
        long WriteDataAscii_EvenReal(StreamWriter sw, double[][] values, bool isSingle, long preWritten)
        {
            long sampleCount = values[1].Length;
            UFFRecording currentUFF = recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            int leftPointsInThisRow = (int)(preWritten % header.PointsPerRow);
            long i = 0;
            for (i = 0; i < sampleCount; i++, preWritten++)
            {
                if ((leftPointsInThisRow == 0) && preWritten != 0)
                {
                    sw.Write("\r\n");
                }
                if (isSingle)
                {
                    string resultValue = ToScientificNotation(values[1][i], 13, 5);
                    sw.Write(resultValue);
                }
                else
                {
                    string resultValue = ToScientificNotation(values[1][i], 20, 12);
                    sw.Write(resultValue);
                }
                leftPointsInThisRow++;
                if (leftPointsInThisRow == header.PointsPerRow)
                    leftPointsInThisRow = 0;
            }
            // The returned count is passed back in for the next frame, so rows continue across
            // frames.
            return preWritten;
        }

        /// <summary>
        /// The y-values hold interleaved real and imaginary parts, so a 20-element array is 10
        /// complex points. The row count and the returned count advance by one per complex point.
        /// </summary>
        long WriteDataAscii_EvenComplex(StreamWriter sw, double[][] values, bool isSingle, long preWritten)
        {
            long sampleCount = values[1].Length / 2;
            UFFRecording currentUFF = recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            int leftPointsInThisRow = (int)(preWritten % header.PointsPerRow);
            long i = 0;
            for (i = 0; i < sampleCount; i++, preWritten++)
            {
                long pointNumber = 2 * i;
                if ((leftPointsInThisRow == 0) && preWritten != 0)
                {
                    sw.Write("\r\n");
                }
                if (isSingle)
                {

                    string resultFirst = ToScientificNotation(values[1][pointNumber], 13, 5);
                    sw.Write(resultFirst);
                    string resultSecond = ToScientificNotation(values[1][pointNumber + 1], 13, 5);
                    sw.Write(resultSecond);
                }
                else
                {
                    string resultFirst = ToScientificNotation(values[1][pointNumber], 20, 12);
                    sw.Write(resultFirst);
                    string resultSecond = ToScientificNotation(values[1][pointNumber + 1], 20, 12);
                    sw.Write(resultSecond);
                }
                leftPointsInThisRow++;
                if (leftPointsInThisRow == header.PointsPerRow)
                    leftPointsInThisRow = 0;
            }
            return preWritten;
        }

        /// <summary>
        /// Each point writes its abscissa from values[0] and its ordinate from values[1] at the
        /// same index, both at the single or double width.
        /// </summary>
        long WriteDataAscii_UnevenReal(StreamWriter sw, double[][] values, bool isSingle, long preWritten)
        {
            long sampleCount = values[1].Length;
            UFFRecording currentUFF = recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            int leftPointsInThisRow = (int)(preWritten % header.PointsPerRow);
            long i = 0;
            for (i = 0; i < sampleCount; i++, preWritten++)
            {
                if ((leftPointsInThisRow == 0) && preWritten != 0)
                {
                    sw.Write("\r\n");
                }
                if (isSingle)
                {
                    string resultFirst = ToScientificNotation(values[0][i], 13, 5);
                    sw.Write(resultFirst);
                    string resultSecond = ToScientificNotation(values[1][i], 13, 5);
                    sw.Write(resultSecond);
                }
                else
                {
                    string resultFirst = ToScientificNotation(values[0][i], 20, 12);
                    sw.Write(resultFirst);
                    string resultSecond = ToScientificNotation(values[1][i], 20, 12);
                    sw.Write(resultSecond);
                }
                leftPointsInThisRow++;
                if (leftPointsInThisRow == header.PointsPerRow)
                    leftPointsInThisRow = 0;
            }
            return preWritten;
        }

        /// <summary>
        /// The abscissa values[0][i] pairs with the interleaved y-values at 2i and 2i+1. The
        /// abscissa is written at 13 characters with 5 decimals for both precisions, as the binary
        /// form writes it as a float.
        /// </summary>
        long WriteDataAscii_UnevenComplex(StreamWriter sw, double[][] values, bool isSingle, long preWritten)
        {
            long sampleCount = values[1].Length / 2;
            UFFRecording currentUFF = recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            int leftPointsInThisRow = (int)(preWritten % header.PointsPerRow);
            long i = 0;
            for (i = 0; i < sampleCount; i++, preWritten++)
            {
                long pointNumber = i * 2;
                if ((leftPointsInThisRow == 0) && preWritten != 0)
                {
                    sw.Write("\r\n");
                }
                if (isSingle)
                {

                    string xValue = ToScientificNotation(values[0][i], 13, 5);
                    sw.Write(xValue);
                    string yRealValue = ToScientificNotation(values[1][pointNumber], 13, 5);
                    sw.Write(yRealValue);
                    string yImageValue = ToScientificNotation(values[1][pointNumber + 1], 13, 5);
                    sw.Write(yImageValue);
                }
                else
                {
                    string xValue = ToScientificNotation(values[0][i], 13, 5);
                    sw.Write(xValue);
                    string yRealValue = ToScientificNotation(values[1][pointNumber], 20, 12);
                    sw.Write(yRealValue);
                    string yImageValue = ToScientificNotation(values[1][pointNumber + 1], 20, 12);
                    sw.Write(yImageValue);
                }
                leftPointsInThisRow++;
                if (leftPointsInThisRow == header.PointsPerRow)
                    leftPointsInThisRow = 0;
            }
            return preWritten;
        }

        /// <summary>
        /// Binary data has no row breaks, so preWritten is only advanced by the values written and
        /// returned.
        /// </summary>
        long WriteDataBinary(BinaryWriter bw, double[][] values, long preWritten)
        {
            UFFRecording currentUFF = this.Recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            if (header.IsEvenSpacing)
                return WriteDataBinary_Even(bw, values, preWritten);
            else
                return WriteDataBinary_Uneven(bw, values, preWritten);
        }

        long WriteDataBinary_Even(BinaryWriter bw, double[][] values, long preWritten)
        {
            UFFRecording currentUFF = this.Recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            switch (header.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    return WriteDataBinary_EvenReal(bw, values, true, preWritten);
                case R7F1_OrdinateDataType.RealDouble:
                    return WriteDataBinary_EvenReal(bw, values, false, preWritten);
                case R7F1_OrdinateDataType.ComplexSingle:
                    return WriteDataBinary_EvenComplex(bw, values, true, preWritten);
                case R7F1_OrdinateDataType.ComplexDouble:
                    return WriteDataBinary_EvenComplex(bw, values, false, preWritten);
                // A data type outside the four handled cases writes nothing and returns 0.
                default:
                    return 0;
            }
        }

        long WriteDataBinary_Uneven(BinaryWriter bw, double[][] values, long preWritten)
        {
            UFFRecording currentUFF = this.Recording as UFFRecording;
            UFFFileHeader header = currentUFF.CurrentHeader;
            switch (header.DataType)
            {
                case R7F1_OrdinateDataType.RealSingle:
                    return WriteDataBinary_UnevenReal(bw, values, true, preWritten);
                case R7F1_OrdinateDataType.RealDouble:
                    return WriteDataBinary_UnevenReal(bw, values, false, preWritten);
                case R7F1_OrdinateDataType.ComplexSingle:
                    return WriteDataBinary_UnevenComplex(bw, values, true, preWritten);
                case R7F1_OrdinateDataType.ComplexDouble:
                    return WriteDataBinary_UnevenComplex(bw, values, false, preWritten);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Single data is narrowed to a 4-byte float, and double data is written as an 8-byte
        /// double. The method returns preWritten plus the number of values written.
        /// </summary>
        long WriteDataBinary_EvenReal(BinaryWriter bw, double[][] values, bool isSingle, long preWritten)
        {
            long sampleCount = values[1].Length;
            long i = 0;
            for (i = 0; i < sampleCount; i++)
            {
                if (isSingle)
                {
                    bw.Write(Convert.ToSingle(values[1][i], CultureInfo.InvariantCulture));
                }
                else
                {
                    bw.Write(Convert.ToDouble(values[1][i], CultureInfo.InvariantCulture));
                }
            }
            return preWritten + i;
        }

        /// <summary>
        /// Real then imaginary is written for each pair. The returned count grows by two per
        /// complex point, one for each stored value.
        /// </summary>
        long WriteDataBinary_EvenComplex(BinaryWriter bw, double[][] values, bool isSingle, long preWritten)
        {
            long sampleCount = values[1].Length / 2;
            long i = 0;
            for (i = 0; i < sampleCount; i++)
            {
                long pointNumber = 2 * i;
                if (isSingle)
                {
                    bw.Write(Convert.ToSingle(values[1][pointNumber], CultureInfo.InvariantCulture));
                    bw.Write(Convert.ToSingle(values[1][pointNumber + 1], CultureInfo.InvariantCulture));
                }
                else
                {
                    bw.Write(Convert.ToDouble(values[1][pointNumber], CultureInfo.InvariantCulture));
                    bw.Write(Convert.ToDouble(values[1][pointNumber + 1], CultureInfo.InvariantCulture));
                }
            }
            return preWritten + i * 2;
        }
        /// <summary>
        /// The abscissa is always written as a 4-byte float and the ordinate as a float or a
        /// double.
        /// </summary>
        long WriteDataBinary_UnevenReal(BinaryWriter bw, double[][] values, bool isSingle, long preWritten)
        {
            long sampleCount = values[1].Length;
            long i = 0;
            for (i = 0; i < sampleCount; i++)
            {
                if (isSingle)
                {
                    bw.Write(Convert.ToSingle(values[0][i], CultureInfo.InvariantCulture));
                    bw.Write(Convert.ToSingle(values[1][i], CultureInfo.InvariantCulture));
                }
                else
                {
                    bw.Write(Convert.ToSingle(values[0][i], CultureInfo.InvariantCulture));
                    bw.Write(Convert.ToDouble(values[1][i], CultureInfo.InvariantCulture));
                }
            }
            return preWritten + i;
        }

        /// <summary>
        /// Float abscissa, then the real and imaginary ordinate. The returned count grows by two
        /// per point.
        /// </summary>
        long WriteDataBinary_UnevenComplex(BinaryWriter bw, double[][] values, bool isSingle, long preWritten)
        {
            long sampleCount = values[1].Length / 2;
            long i = 0;
            for (i = 0; i < sampleCount; i++)
            {
                long pointNumber = i * 2;
                if (isSingle)
                {
                    bw.Write(Convert.ToSingle(values[0][i], CultureInfo.InvariantCulture));
                    bw.Write(Convert.ToSingle(values[1][pointNumber], CultureInfo.InvariantCulture));
                    bw.Write(Convert.ToSingle(values[1][pointNumber + 1], CultureInfo.InvariantCulture));
                }
                else
                {
                    bw.Write(Convert.ToSingle(values[0][i], CultureInfo.InvariantCulture));
                    bw.Write(Convert.ToDouble(values[1][pointNumber], CultureInfo.InvariantCulture));
                    bw.Write(Convert.ToDouble(values[1][pointNumber + 1], CultureInfo.InvariantCulture));
                }
            }
            return preWritten + i * 2;
        }

    }

}
