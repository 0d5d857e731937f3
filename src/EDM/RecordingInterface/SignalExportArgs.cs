/*
 * Event arguments for a signal export: the ExportSignalResult, the files produced, a
 * caller-supplied tag and any exception raised. All four are plain settable properties.
 */
using System;

namespace EDM.RecordingInterface
{
    public class SignalExportArgs : EventArgs
    {
        /// <summary>
        /// Leaves Files, Tag and ExportException null and Result at its default value.
        /// </summary>
        public SignalExportArgs()
            : base()
        { }

        public SignalExportArgs(ExportSignalResult result, string[] files, object tag)
        {
            Result = result;
            Files = files;
            Tag = tag;
        }

        /// <summary>
        /// Wraps the single name in a one-element array so handlers read Files the same way for one
        /// file or many; a null name gives an array holding one null.
        /// </summary>
        public SignalExportArgs(ExportSignalResult result, string file, object tag)
        {
            Result = result;
            Files = new string[] { file };
            Tag = tag;
        }

        private string[] files;

        private Exception exportException;

        private ExportSignalResult result;

        private object tag = null;

        public ExportSignalResult Result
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
}
