using System;
using EDM.RecordingInterface;

namespace Common
{
    /// <summary>
    /// Sorts an array in place with a comparer that is given two positions in the array.
    /// </summary>
    public class SortUtils<T>
    {
        /// <summary>
        /// Sorts list into ascending order of compare (heap sort, O(n log n)).
        /// </summary>
        public void Sort(T[] list, CompareIt<T> compare)
        {
            for (int start = list.Length / 2 - 1; start >= 0; start--)
            {
                SiftDown(list, compare, start, list.Length);
            }
            for (int end = list.Length - 1; end > 0; end--)
            {
                Swap(list, 0, end);
                SiftDown(list, compare, 0, end);
            }
        }

        /// <summary>
        /// Moves the item at root down until it is not less than its children within count items.
        /// </summary>
        private static void SiftDown(T[] list, CompareIt<T> compare, int root, int count)
        {
            while (true)
            {
                int child = 2 * root + 1;
                if (child >= count)
                {
                    return;
                }
                if (child + 1 < count && compare(child, child + 1, list) < 0)
                {
                    child++;
                }
                if (compare(root, child, list) >= 0)
                {
                    return;
                }
                Swap(list, root, child);
                root = child;
            }
        }

        private static void Swap(T[] list, int i, int j)
        {
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }
}
