/*
 * A FIFO queue that holds at most Limit items and drops the oldest items to make room for a new
 * one.
 */
using System.Collections.Generic;

namespace SMSCenter.SystemClasses
{
    public class LimitedQueue<T> : Queue<T>
    {
        public int Limit { get; set; }

        public LimitedQueue(int limit)
            : base(limit)
        {
            Limit = limit;
        }

        /// <summary>
        /// The new keyword hides Queue.Enqueue, so calls made through a Queue&lt;T&gt; reference
        /// skip the limit.
        /// </summary>
        public new void Enqueue(T item)
        {
            while (Count >= Limit)
            {
                Dequeue();
            }

            base.Enqueue(item);
        }
    }
}
