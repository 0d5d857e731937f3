/*
 * Contract for indexing one or several file paths into ISignal lists, persisting the index, and
 * exposing indexed values per column.
 */
using System.Collections.Generic;

namespace EDM.RecordingInterface
{
    public interface IDataIndexing
    {
        List<ISignal> IndexingFile(string path);
        List<ISignal> IndexingFiles(string[] paths);

        void SerializeIndexing();
        void DeserializeIndexing();

        Dictionary<IndexingColumnInfo,List<object>> DIProperties { get; }
    }
}
