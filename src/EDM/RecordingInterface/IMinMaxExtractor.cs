/*
 * Contract for an extractor that runs on a source signal, keeps double[][] results keyed by
 * reduce-factor count, reports its ExtractStep, and raises a progress event that passes the
 * extractor itself.
 */
using System.Collections.Generic;

namespace EDM.RecordingInterface
{
    public delegate void ExtractingProgressChangedHandler(IMinMaxExtractor extractor);

    public interface IMinMaxExtractor
    {
        bool Extracting();
        double[][] GetExtractResult(int reduceFactorCount);
        Dictionary<int, double[][]> ExtractingResult { get; }
        ISignal ExtractingSource { get; }
        int ReduceFactorCount { get; }
        int MinReducePoints { get; }
        ExtractStep Step { get; }

        event ExtractingProgressChangedHandler ExtractingProgressChanged;
    }
}
