/*
 * Opens the recording named by the first argument through the shared RecordingManager. It prints
 * each signal's metadata and up to six values of each array in frame 0. Given a second argument,
 * it exports every signal to that file, then closes the recording. Exit codes: 0 success, 1
 * failure, 2 bad usage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EDM.Recording;
using EDM.RecordingInterface;

// Opens a recording, prints its signals and, given an export file, exports all signals to it.
// Usage: dotnet run -c Release --project example -- <recording> [<export file>]
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: example <recording> [<export file>]");
            // Exit code 2 tells a bad command line apart from the 1 that every runtime failure
            // returns.
            return 2;
        }

        try
        {
            return Run(args);
        }
        catch (Exception ex)
        {
            // What OpenRecording and ExportSignals throw (a missing data file, an unsupported file).
            Console.Error.WriteLine("{0}: {1}", ex.GetType().FullName, ex.Message);
            return 1;
        }
    }

    private static int Run(string[] args)
    {
        RecordingManager manager = RecordingManager.Manager;
        bool opened = manager.OpenRecording(args[0], out IRecording recording);
        if (!opened)
        {
            Console.Error.WriteLine("OpenRecording({0}) answered {1}", args[0], opened);
            return 1;
        }

        foreach (ISignal signal in recording.Signals)
        {
            Console.WriteLine("{0}: {1}, x unit {2}, y unit {3}, {4} frame(s) of {5}",
                signal.Name, signal.Type, signal.GetUnit(0), signal.GetUnit(1), signal.FrameCount, signal.FrameSize);
            double[][] frame = signal.GetFrame(0);
            // The null check skips a signal whose first frame is null, and null arrays are skipped
            // too; Take(6) prints at most six values, fewer when the array is shorter.
            for (int d = 0; frame != null && d < frame.Length; d++)
            {
                if (frame[d] != null)
                    Console.WriteLine("  [{0}] {1}", d, string.Join(" ", frame[d].Take(6)));
            }
        }

        int result = 0;
        if (args.Length > 1)
        {
            ExportSignalResult exported = manager.ExportSignals(new List<ISignal>(recording.Signals), args[1]);
            Console.WriteLine("ExportSignals({0}) answered {1}", args[1], exported);
            result = exported == ExportSignalResult.Successfully ? 0 : 1;
        }

        // Reached only when nothing throws above, so an exception leaves the recording open; it is
        // closed by the same path string that opened it.
        manager.CloseRecording(args[0]);
        return result;
    }
}
