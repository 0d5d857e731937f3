/*
 * Reduces a frame's float samples to one minimum point and one maximum point per block, for
 * drawing long signals with few points. GenerateMinMaxPair cuts the input into blocks of 1024
 * samples, plus a trailing remainder of 16 samples or more. Each block goes through
 * InternalGenerateMinMaxPair, which scans it with GetMinMaxPointPair and appends one MinMaxData to
 * minDataList and one to maxDataList. The two lists therefore grow in step, and MinMaxBuffer
 * relies on the i-th entries of both describing the same block when it interleaves them into X and
 * Y arrays. MinMaxFilePair pairs a signal index with a file name and sorts by that index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace EDM.Recording
{
    /// <summary>
    /// One extreme point: FrameIndex is set from the frame number passed to GenerateMinMaxPair,
    /// Index is the absolute sample position across frames, X is Index times the step, and Y is the
    /// sample value.
    /// </summary>
    public class MinMaxData
    {
        /// <summary>
        /// signal index
        /// </summary>
        public long FrameIndex;
        /// <summary>
        /// absolute index in one signal
        /// </summary>
        public long Index;
        public double X;
        public double Y;
        /// <summary>
        /// if it is a minimum point, is true, else not
        /// </summary>
        public bool IsMinData;
    }

    /// <summary>
    /// The two lists must be equal in length, with minDataList[i] and maxDataList[i] taken from the
    /// same block.
    /// </summary>
    public class MinMaxDataPair
    {
        public List<MinMaxData> minDataList;
        public List<MinMaxData> maxDataList;

        public MinMaxDataPair()
        {
            this.minDataList = new List<MinMaxData>();
            this.maxDataList = new List<MinMaxData>();
        }

        /// <summary>
        /// get the minArray and maxArray from MinMaxDataPair
        /// </summary>
        internal double[][] MinMaxBuffer
        {
            get
            {
                // The lists are public fields, so either may be null; in that case there is no
                // buffer at all.
                if (minDataList == null || maxDataList == null) return null;
                // The counts must match; this check runs only in debug builds.
                Debug.Assert(minDataList.Count == maxDataList.Count);
                // Row 0 holds X values and row 1 holds Y values, each two per pair; 3 pairs give
                // two arrays of 6.
                var minMaxBuffer = new double[2][];
                minMaxBuffer[0] = new double[minDataList.Count << 1];
                minMaxBuffer[1] = new double[minDataList.Count << 1];
                for (int i = 0; i < minDataList.Count; i++)
                {
                    int minIndex = i << 1;
                    int maxIndex = (i << 1) + 1;
                    var minData = minDataList[i];
                    var maxData = maxDataList[i];
                    // The point that comes earlier in the signal goes into the even slot, so the
                    // drawn line follows time. If the min is at Index 10 and the max at 3, slot 2i
                    // gets the max and slot 2i+1 the min. Equal indices fall into the else branch.
                    if (minData.Index < maxData.Index)
                    {
                        minMaxBuffer[0][minIndex] = minData.X;
                        minMaxBuffer[0][maxIndex] = maxData.X;
                        minMaxBuffer[1][minIndex] = minData.Y;
                        minMaxBuffer[1][maxIndex] = maxData.Y;
                    }
                    else
                    {
                        minMaxBuffer[0][maxIndex] = minData.X;
                        minMaxBuffer[0][minIndex] = maxData.X;
                        minMaxBuffer[1][maxIndex] = minData.Y;
                        minMaxBuffer[1][minIndex] = maxData.Y;
                    }
                }
                return minMaxBuffer;
            }
        }

        #region min max pair optimize
        public void GenerateMinMaxPair(int frameIndex, int frameSize, float step, float[] val)
        {
            const int BLOCKSIZE = 1024;
            // Short input, including an empty array, is handled as one block. An empty array still
            // adds a pair, with index -1 from GetMinMaxPointPair and Y of 0.
            if (val.Length <= BLOCKSIZE)
            {
                InternalGenerateMinMaxPair(frameIndex, frameSize, step, val);
                return;
            }

            float[] part2;
            // With 2600 samples, numblocks is 2 and remain is 552, so a third block is built. With
            // 2060 samples, remain is 12 and those samples add no pair.
            int numblocks = val.Length / BLOCKSIZE;

            for (int i = 0; i < numblocks; i++)
            {
                part2 = new float[BLOCKSIZE];
                System.Array.Copy(val, BLOCKSIZE*i, part2, 0, BLOCKSIZE);
                // Each block is passed on its own with its start in the frame, since the indices
                // from GetMinMaxPointPair are relative to that block.
                InternalGenerateMinMaxPair(frameIndex, frameSize, step, part2, BLOCKSIZE*i);
            }

            int remain = val.Length%BLOCKSIZE;
            // A remainder under 16 samples is dropped.
            if (remain >= 16)
            {
                part2 = new float[remain];
                System.Array.Copy(val, BLOCKSIZE*numblocks, part2, 0, remain);
                InternalGenerateMinMaxPair(frameIndex, frameSize, step, part2, BLOCKSIZE*numblocks);
            }
        }

        /// <summary>
        /// The absolute index is frameSize*frameIndex plus the block start in the frame plus the
        /// index inside the block, and X is that index times step. For frameSize 4096, frame 2,
        /// block start 0, index 5 and step 0.001, Index is 8197 and X is 8.197.
        /// </summary>
        private void InternalGenerateMinMaxPair(int frameIndex, int frameSize, float step, float[] val, int blockStart = 0)
        {
            int minIndex, maxIndex;
            float minValue, maxValue;
            GetMinMaxPointPair(val, out minIndex, out minValue, out maxIndex, out maxValue);
            var _min = new MinMaxData();
            _min.FrameIndex = frameIndex;
            _min.Index = frameSize*frameIndex + blockStart + minIndex;
            _min.X = _min.Index*step;
            _min.Y = minValue;
            // Only the minimum point sets IsMinData; the maximum keeps the default false.
            _min.IsMinData = true;
            this.minDataList.Add(_min);

            var _max = new MinMaxData();
            _max.FrameIndex = frameIndex;
            _max.Index = frameSize*frameIndex + blockStart + maxIndex;
            _max.X = _max.Index*step;
            _max.Y = maxValue;
            this.maxDataList.Add(_max);
        }

        internal void GetMinMaxPointPair(float[] vals, out int minIndex, out float minValue, out int maxIndex, out float maxValue)
        {
            // Indices of -1 and infinite sentinels survive only if no sample beats them. Because
            // the comparisons are strict, the first of several equal extremes is kept, and NaN
            // samples never win.
            minIndex = -1;
            maxIndex = -1;
            minValue = float.PositiveInfinity;
            maxValue = float.NegativeInfinity;

            for (int i = 0; i < vals.Length; i++)
            {
                float currentValue = vals[i];
                if (currentValue > maxValue)
                {
                    maxValue = currentValue;
                    maxIndex = i;
                }
                if (currentValue < minValue)
                {
                    minValue = currentValue;
                    minIndex = i;
                }
            }

            // When no sample was picked (for example an empty array), the value is reported as 0
            // but the index stays -1.
            if (float.IsNegativeInfinity(maxValue))
            {
                maxValue = 0;
            }
            if (float.IsPositiveInfinity(minValue))
            {
                minValue = 0;
            }
        }

        #endregion
    }

    /// <summary>
    /// Sorts by signalIndex. A null or other object gives -1, so this instance sorts before it.
    /// Indices 3 and 5 compare as -2.
    /// </summary>
    public class MinMaxFilePair : IComparable
    {
        public int signalIndex;
        public string fileName;

        public MinMaxFilePair(int index, string name)
        {
            this.signalIndex = index;
            this.fileName = name;
        }


        public int CompareTo(object obj)
        {
            MinMaxFilePair pair = obj as MinMaxFilePair;
            if (pair == null)
            {
                return -1;
            }
            else
                return this.signalIndex - pair.signalIndex;
        }
    }
}
