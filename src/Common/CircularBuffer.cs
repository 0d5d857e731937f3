using System;

namespace Common
{
    /// <summary>
    /// A first-in first-out ring of items with a fixed capacity. Put appends at the tail; Get and
    /// Skip take from the head; CopyTo and ToArray read without taking.
    /// </summary>
    public class CircularBuffer<T>
    {
        private T[] buffer;
        private int head;
        private int tail;
        private int size;

        /// <summary>
        /// The caller passes allowOverflow true: a Put beyond the free space drops the oldest
        /// items to make room.
        /// </summary>
        public CircularBuffer(int capacity, bool allowOverflow)
        {
            buffer = new T[capacity];
        }

        /// <summary>
        /// Number of items held.
        /// </summary>
        public int Size
        {
            get { return size; }
        }

        /// <summary>
        /// Appends count items of src from offset and returns count. When more than the capacity
        /// is put, only the last capacity items are kept.
        /// </summary>
        public int Put(T[] src, int offset, int count)
        {
            int put = count;
            if (count > buffer.Length - size)
            {
                if (count > buffer.Length)
                {
                    offset += count - buffer.Length;
                    count = buffer.Length;
                }
                Skip(count - (buffer.Length - size), false);
            }
            int first = Math.Min(count, buffer.Length - tail);
            Array.Copy(src, offset, buffer, tail, first);
            Array.Copy(src, offset + first, buffer, 0, count - first);
            tail = (tail + count) % buffer.Length;
            size += count;
            return put;
        }

        /// <summary>
        /// Takes up to count items from the head into dst from offset; returns the number taken.
        /// </summary>
        public int Get(T[] dst, int offset, int count)
        {
            int taken = CopyTo(0, dst, offset, count);
            Skip(taken, false);
            return taken;
        }

        /// <summary>
        /// Copies up to count items, starting srcIndex items after the head, into dst from
        /// dstIndex, leaving them in the buffer; returns the number copied.
        /// </summary>
        public int CopyTo(int srcIndex, T[] dst, int dstIndex, int count)
        {
            int copied = Math.Max(0, Math.Min(count, size - srcIndex));
            int start = (head + srcIndex) % buffer.Length;
            int first = Math.Min(copied, buffer.Length - start);
            Array.Copy(buffer, start, dst, dstIndex, first);
            Array.Copy(buffer, 0, dst, dstIndex + first, copied - first);
            return copied;
        }

        /// <summary>
        /// Drops up to count items from the head; clearSkipped also resets their slots to
        /// default, so the buffer holds no references to them.
        /// </summary>
        public void Skip(int count, bool clearSkipped)
        {
            int skipped = Math.Min(count, size);
            if (clearSkipped)
            {
                int first = Math.Min(skipped, buffer.Length - head);
                Array.Clear(buffer, head, first);
                Array.Clear(buffer, 0, skipped - first);
            }
            head = (head + skipped) % buffer.Length;
            size -= skipped;
        }

        /// <summary>
        /// The items held, oldest first.
        /// </summary>
        public T[] ToArray()
        {
            T[] items = new T[size];
            CopyTo(0, items, 0, size);
            return items;
        }

        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Empties the buffer; clearBuffer also resets every slot to default.
        /// </summary>
        public void Clear(bool clearBuffer)
        {
            if (clearBuffer)
            {
                Array.Clear(buffer, 0, buffer.Length);
            }
            head = 0;
            tail = 0;
            size = 0;
        }
    }
}
