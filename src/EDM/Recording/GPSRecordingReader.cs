/*
 * Serves GPS data to signals from a GPSFileHeader. Read(string) has the header parse the file, and
 * every GetFrame overload returns the header's whole series for the given signal as double arrays.
 * Read(IRecording) and Read(Stream) return true without reading anything.
 */
using System.IO;
using EDM.RecordingInterface;
using Common;

namespace EDM.Recording
{
    public class GPSRecordingReader : CommonRecordingReader
    {
        /// <summary>
        /// Created with the recording so that the header adds its signals to that recording while
        /// parsing.
        /// </summary>
        GPSFileHeader header = null;
        public GPSRecordingReader(GPSRecording recording)
        {
            header = new GPSFileHeader(recording);
        }

        public override bool Read(IRecording recording)
        {
            return true;
        }

        public override bool Read(string recordingPath)
        {
            // Only a missing file returns false; exceptions thrown while the header parses are not
            // caught here.
            if (!File.Exists(recordingPath))
            {
                return false;
            }
            header.Read(recordingPath);
            return true;
        }

        public override bool Read(Stream recordingStream)
        {
            return true;
        }

        public override T[][] GetFrame<T>(int signalIndex, int frameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            // The frame indices, format and z quantity are ignored, and the whole series is
            // returned. The cast gives null unless T is double.
            return GetDataFromHeader(signalIndex) as T[][];
        }

        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt)
        {
            return GetDataFromHeader(signalIndex) as T[][];
        }

        public override T[][] GetFrame<T>(int signalIndex, int frameIndex)
        {
            return GetDataFromHeader(signalIndex) as T[][];
        }

        public override T[][] GetFrame<T>(int signalIndex, int startFrameIndex, int endFrameIndex)
        {
            return GetDataFromHeader(signalIndex) as T[][];
        }

        /// <summary>
        /// result[0] holds the times and result[1] the values; for signal 0, result[1] is latitude
        /// and result[2] longitude. For example, samples with Time 1.0 and 2.0 and Velocity 10 and
        /// 12 give {{1.0, 2.0}, {10, 12}} for signal 3. An index above 6 leaves d at 0 for every
        /// row, and an empty list gives arrays of length 0.
        /// </summary>
        private double[][] GetDataFromHeader(int signalIndex)
        {
            double[][] result = null;
            if (signalIndex == 0)
                result = new double[3][];
            else
                result = new double[2][];
            int size = header.GPSInfoLst.Count;
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new double[size];
            }

            double t;
            double d;
            double l;

            t = 0;
            d = 0;
            l = 0;
            for (int i = 0; i < size; i++)
            {
                GPSFileHeader.GPSInfo gi = header.GPSInfoLst[i];
                t = gi.Time;
                if (signalIndex == 0)
                {
                    d = gi.Lat;
                    l = gi.Lng;
                }
                else if (signalIndex == 1)
                {
                    d = gi.Lng;
                }
                else if (signalIndex == 2)
                {
                    d = gi.Lat;
                }
                else if (signalIndex == 3)
                {
                    d = gi.Velocity;
                }
                else if (signalIndex == 4)
                {
                    // The satellite count is stored as a double like the other values.
                    d = gi.UsedSattelites;
                }
                else if (signalIndex == 5)
                {
                    d = gi.Altitude;
                }
                else if (signalIndex == 6)
                {
                    d = gi.DriveDistance;
                }
                result[0][i] = t;
                result[1][i] = d;
                if (signalIndex == 0)
                    result[2][i] = l;
            }

            return result;
        }
    }
}
