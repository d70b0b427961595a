/*
 * Keeps a fixed ring of max preallocated T instances. Add overwrites the slot at actualIndex and
 * advances, wrapping to 0. Once max items have been added, each new Add replaces the oldest.
 * GetPrevIndex walks a caller-held index backwards with the same wraparound.
 */
using System;

[Serializable]
public class CircularBuffer<T> where T : new()
{
        public T[] buffer;
        public int max;
        public int actualIndex;
        /// <summary>
        /// Advances and wraps together with actualIndex, so it always equals it.
        /// </summary>
        public int debugIndex;

        public CircularBuffer(int length)
        {
                this.max = length;
                this.buffer = new T[this.max];
                for (int i = 0; i < this.max; i++)
                {
                        this.buffer[i] = new T();
                }
                this.Reset();
                this.actualIndex = 0;
                this.debugIndex = 0;
        }

        public void Add(T item)
        {
                this.buffer[this.actualIndex] = item;
                this.Next();
        }

        public T GetActualItem()
        {
                return this.buffer[this.actualIndex];
        }

        /// <summary>
        /// Example: with max 300, index 0 becomes 299.
        /// </summary>
        public void GetPrevIndex(ref int index)
        {
                index--;
                if (index < 0)
                {
                        index = max - 1;
                }
        }

        public void Next()
        {
                this.actualIndex++;
                this.debugIndex++;
                if (this.actualIndex >= this.max)
                {
                        this.actualIndex = 0;
                        this.debugIndex = 0;
                }
        }

        public void Reset()
        {
        }
}
