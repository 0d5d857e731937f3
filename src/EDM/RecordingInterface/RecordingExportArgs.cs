/*
 * Defines the event arguments for a recording export and the mutable progress state an export run
 * updates. RecordingExportArgs pairs a result with the exported file list, a caller tag and an
 * optional exception. ExportStatus is a shared bag of public fields. Initialize starts a run,
 * Reset clears progress between stages, and the Add methods append file names without duplicates.
 * Initialize must run before Reset or either Add method, because both lists start null.
 */
using System;
using System.Collections.Generic;

namespace EDM.RecordingInterface
{
    public class RecordingExportArgs:EventArgs
    {
        public RecordingExportArgs()
            : base()
        { }

        public RecordingExportArgs(ExportRecordingResult result, string[] files, object tag)
        {
            Result = result;
            Files = files;
            Tag = tag;
        }

        /// <summary>
        /// Wraps the single name in a one-element array so handlers read Files the same way for one
        /// file or many.
        /// </summary>
        public RecordingExportArgs(ExportRecordingResult result, string file, object tag)
        {
            Result = result;
            Files = new string[] { file };
            Tag = tag;
        }

        private string[] files = null;

        private Exception exportException;

        private ExportRecordingResult result;

        private object tag = null;

        public ExportRecordingResult Result
        {
            get { return result; }
            set { result = value; }
        }

        public string[] Files
        {
            get
            {
                return files;
            }

            set
            {
                files = value;
            }
        }

        public object Tag
        {
            get
            {
                return tag;
            }

            set
            {
                tag = value;
            }
        }

        public Exception ExportException
        {
            get { return exportException; }
            set { exportException = value; }
        }
    }

    public class ExportStatus
    {
        public bool IsRecordingExport = false;

        public bool IsExportSuccessed = false;

        /// <summary>
        /// Has no initializer; Initialize sets it to true and Reset sets it to false.
        /// </summary>
        public bool IsDelRelatedFilesIfCanceledOrFailed;

        public bool IsCancelRequired = false;

        public bool IsRecordingShouldClose = false;

        public bool IsSDCardFileExport = false;

        public string CurrentExportSourceFileName;

        public string CurrentExportDestFileName;

        public string ExportInformation;

        public int Percent = 0;

        public int TotalFileCount = 0;

        public int ExporteFileCount = 0;

        public DateTime StartTime;

        public TimeSpan RemainTime;

        public List<string> RelatedFiles = null;

        public bool IsSkippedFiles = false;

        public List<string> SkippedFiles = null;

        public Exception ExporteException = null;

        public int MaxPercentOfStage = 0;

        public int Save2OneTxtFileType = 0;

        public int TxtFileLimitedSize = 0;

        //for multi txt file
        public int curFileIndex = 0;

        public bool IsExportTimeSingal = false;

        public bool IsExportFrequencySingal = false;

        public bool IsExportDisplayPortionSignal = false;

        public long ExportStartXIndex;

        public long ExportEndXIndex;

        public string ExportOperatorName;

        public double CurrentExportSignalXaxisRange;

        public bool IsVDCDownloadExport = false;

        public List<string> RelatedResveredInfo;

        public object DownloadInfo = null;

        /// <summary>
        /// Replaces RelatedFiles, SkippedFiles and RelatedResveredInfo with new lists, so lists
        /// taken earlier keep their old contents. It leaves IsExportSuccessed, IsCancelRequired and
        /// IsSDCardFileExport unchanged.
        /// </summary>
        public void Initialize(bool isRecording,bool closeRecording, int total)
        {
            IsRecordingExport = isRecording;
            IsRecordingShouldClose = closeRecording;
            TotalFileCount = total;
            Percent = 0;
            CurrentExportDestFileName = string.Empty;
            CurrentExportDestFileName = string.Empty;
            ExportInformation = string.Empty;
            ExporteFileCount = 0;

            StartTime = DateTime.Now;
            RemainTime = TimeSpan.MinValue;

            RelatedFiles = new List<string>();
            SkippedFiles = new List<string>();

            IsDelRelatedFilesIfCanceledOrFailed = true;
            Save2OneTxtFileType = 0;
            TxtFileLimitedSize = 0;

            curFileIndex = 0;

            IsExportFrequencySingal = false;
            IsExportTimeSingal = false;
            IsExportDisplayPortionSignal = false;

            IsVDCDownloadExport = false;
            RelatedResveredInfo = new List<string>();
        }

        /// <summary>
        /// Unlike Initialize, Reset clears RelatedFiles in place instead of replacing it. It keeps
        /// SkippedFiles and the file counters, and turns off deleting related files on cancel or
        /// failure. It throws NullReferenceException if Initialize never ran, since RelatedFiles is
        /// still null.
        /// </summary>
        public void Reset(bool resetTime)
        {
            Percent = 0;
            IsRecordingExport = false;
            IsExportSuccessed = false;
            IsDelRelatedFilesIfCanceledOrFailed = false;
            RelatedFiles.Clear();

            // With resetTime false, StartTime and RemainTime keep their values from before this
            // call.
            if (resetTime)
            {
                StartTime = DateTime.Now;
                RemainTime = TimeSpan.MinValue;
            }

            CurrentExportDestFileName = string.Empty;
            CurrentExportDestFileName = string.Empty;
            ExportInformation = string.Empty;
            Save2OneTxtFileType = 0;
            TxtFileLimitedSize = 0;

            curFileIndex = 0;

            IsVDCDownloadExport = false;
            RelatedResveredInfo = new List<string>();
        }

        /// <summary>
        /// Each name is kept once using a linear Contains check. The comparison is ordinal and
        /// case-sensitive, so paths that differ only in case are both kept.
        /// </summary>
        public void AddRelatedFiles(string file)
        {
            if (!RelatedFiles.Contains(file))
                RelatedFiles.Add(file);
        }

        public void AddSkippedFiles(string file)
        {
            if (!SkippedFiles.Contains(file))
                SkippedFiles.Add(file);
        }

        
    }
}
