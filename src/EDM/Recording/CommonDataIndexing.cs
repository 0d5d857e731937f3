/*
 * Builds a column-per-property table of the signals found in recording files. The constructor
 * registers the columns and snapshots their keys into an array. For each signal from an opened
 * recording, AddSignalProperties then appends one value to each column in that array's order.
 * Files are accepted only when their recording type matches the one fixed by the first accepted
 * file or passed in, so a table holds a single recording type.
 */
using System;
using System.Collections.Generic;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    public abstract class CommonDataIndexing: IDataIndexing
    {
        protected Dictionary<IndexingColumnInfo, List<object>> propertyGroups;
        protected RecordingType indexingType;
        /// <summary>
        /// Column keys in the order NextPropertyEntry hands them out; filled once by
        /// BuildPropertyEntries.
        /// </summary>
        private IndexingColumnInfo[] clmInfo;
        private int clmIndex;
        protected CommonDataIndexing(RecordingType _indexingType)
        {
            indexingType = _indexingType;
            propertyGroups = new Dictionary<IndexingColumnInfo, List<object>>();
            // FillPropertyGroups must finish before BuildPropertyEntries, so that the key array
            // covers every column added.
            InitializePropertyGroups();
        }
        /// <summary>
        /// Hands out columns round-robin, wrapping from the last back to the first, so each call to
        /// AddSignalProperties must add exactly one value per column for rows to line up across
        /// lists.
        /// </summary>
        protected IndexingColumnInfo NextPropertyEntry()
        {
            if (clmIndex >= clmInfo.Length)
                clmIndex = 0;
            return (IndexingColumnInfo)clmInfo[clmIndex++];
        }
        /// <summary>
        /// Overrides that add columns in FillPropertyGroups must also add the matching values here,
        /// in the same order.
        /// </summary>
        protected virtual void AddSignalProperties(ISignal signal)
        {
            propertyGroups[NextPropertyEntry()].Add(signal);
            propertyGroups[NextPropertyEntry()].Add(true);
            SignalProperties sp = signal.Properties;
            propertyGroups[NextPropertyEntry()].Add(System.IO.Path.GetFileName(sp.RecordingProperties.RecordingPath));
            propertyGroups[NextPropertyEntry()].Add(sp.SignalName);
            propertyGroups[NextPropertyEntry()].Add(sp.SignalType);
        }
        private void InitializePropertyGroups()
        {
            FillPropertyGroups();
            BuildPropertyEntries();
        }
        private void BuildPropertyEntries()
        {
            clmInfo = new IndexingColumnInfo[propertyGroups.Count];
            propertyGroups.Keys.CopyTo(clmInfo, 0);
            clmIndex = 0;
        }
        protected virtual void FillPropertyGroups()
        {
            AddIndexingColumn("Signal", typeof(ISignal), false);
            AddIndexingColumn("Select", typeof(bool), true);
            AddIndexingColumn("Source File", typeof(string), false);
            AddIndexingColumn("Signal Name", typeof(string), false);
            AddIndexingColumn("Signal Type", typeof(SignalType), false);
        }
        /// <summary>
        /// Registers an empty value list under a new column key and returns the key.
        /// </summary>
        protected IndexingColumnInfo AddIndexingColumn(string _clmText, Type _clmType, bool _bAllowModify)
        {
            IndexingColumnInfo column = new IndexingColumnInfo(_clmText, _clmType, _bAllowModify);
            propertyGroups[column] = new List<object>();
            return column;
        }
        /// <summary>
        /// The first file decides the type when none is set. After that, binary and ASCII UFF count
        /// as the same type: an indexing type of UFF_BINARAY and a file of UFF_ASCII both map to
        /// UFF_ASCII, so the file is accepted.
        /// </summary>
        private bool CanAddToIndexing(string file)
        {
            RecordingType type = RecordingManager.Manager.GetRecordingTypeByFileName(file);
            if (indexingType == RecordingType.UNKNOWN)
            {
                indexingType = type;
                return true;
            }
            else
            {
                if (type == RecordingType.UFF_BINARAY) type = RecordingType.UFF_ASCII;
                RecordingType currentType = indexingType == RecordingType.UFF_BINARAY ? RecordingType.UFF_ASCII : indexingType;
                return type == currentType;
            }
        }

        /// <summary>
        /// Returns null when the recording cannot be opened or holds no signals. The recording is
        /// closed again in both of those cases once it was opened.
        /// </summary>
        private List<ISignal> DoIndexing(string path)
        {
            IRecording recording = null;
            List<ISignal> signals = null;
            if (RecordingManager.Manager.OpenRecording(path, out recording))
            {
                if (recording.SignalCount > 0)
                {
                    signals = new List<ISignal>(recording.SignalCount);
                    foreach (ISignal signal in recording.Signals)
                    {
                        AddSignalProperties(signal);
                        signals.Add(signal);
                    }
                }
                RecordingManager.Manager.CloseRecording(path);
            }
            return signals;
        }
        /// <summary>
        /// Returns null when the file's type does not match the table's type.
        /// </summary>
        public List<ISignal> IndexingFile(string path)
        {
            List<ISignal> signals = null;
            if (CanAddToIndexing(path))
            {
                signals = DoIndexing(path);
            }
            return signals;
        }

        /// <summary>
        /// Skips rejected or empty files. An empty path array gives an empty list, not null.
        /// </summary>
        public List<ISignal> IndexingFiles(string[] paths)
        {
            List<ISignal> signals = new List<ISignal>();
            foreach (string path in paths)
            {
                List<ISignal> indexedSignals = IndexingFile(path);
                if (null != indexedSignals)
                    signals.AddRange(indexedSignals);
            }

            return signals;
        }

        public void SerializeIndexing()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void DeserializeIndexing()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #region IDataIndexing Members

        /// <summary>
        /// Returns the field itself, so changes by callers show up in this object's table.
        /// </summary>
        public Dictionary<IndexingColumnInfo, List<object>> DIProperties
        {
            get { return propertyGroups; }
        }

        #endregion

        /// <summary>
        /// Yields null for every type except ODS_ATF_XML.
        /// </summary>
        public static IDataIndexing CreateDataIndexing(RecordingType dataEngineType)
        {
            IDataIndexing dataIndexing = null;
            if (dataEngineType == RecordingType.ODS_ATF_XML)
            {
                dataIndexing = new ODSDataIndexing();
            }
            return dataIndexing;
        }
    }
}
