/*
 * Runs queued QueueAction delegates on a fixed set of worker tasks. Producers call EnqueueAction,
 * and when a non-zero limit is set, they block while QueCount equals the limit; each worker
 * decrements QueCount after it finishes an item. Start must be called before EnqueueAction or
 * Shutdown. Shutdown sends one null item per worker as a stop signal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SMSCenter.SystemClasses
{
    public class TorvonixProducerConsumerQueue
    {
        private Task[] _workers;
        private readonly Object _consumerLocker = new object();
        private readonly Object _producerLocker = new object();
        private readonly Queue<QueueAction> _itemQ = new Queue<QueueAction>();

        /// <summary>
        /// QueCount counts items that have been enqueued but not yet finished, including items
        /// being run; it changes only under _producerLocker and stays 0 when the limit is 0.
        /// </summary>
        int QueLimit = 0, QueCount = 0;

        public int QCount
        {
            get { return QueCount; }
        }

        public void Start(int workerCount, int limit = 0)
        {
            QueLimit = limit;
            _workers = new Task[workerCount];

            for (int i = 0; i < workerCount; i++)
            {
                // One task is created per worker, and each task runs the Consume loop until it
                // receives a null item.
                Task task = new Task(Consume);
                _workers[i] = task; task.Start();
            }
        }

        public void Shutdown(bool waitForWorkers)
        {
            // The null stop items count toward the limit too, so Shutdown itself can block while
            // the queue is full.
            foreach (Task worker in _workers) EnqueueAction(null);
            if (waitForWorkers) Task.WaitAll(_workers);
        }

        public void EnqueueAction(QueueAction item)
        {
            if (QueLimit != 0)
            {
                lock (_producerLocker)
                {
                    // e.g. with a limit of 2, two producers pass and a third waits here until a
                    // worker finishes an item and pulses.
                    while (QueCount == QueLimit)
                    {
                        Monitor.Wait(_producerLocker);
                    }
                    QueCount++;
                }
            }

            lock (_consumerLocker)
            {
                _itemQ.Enqueue(item);
                // Each item pulses once, which wakes a single waiting worker to take it.
                Monitor.Pulse(_consumerLocker);
            }
        }

        void Consume()
        {
            while (true)
            {
                QueueAction item;
                lock (_consumerLocker)
                {
                    while (_itemQ.Count == 0) Monitor.Wait(_consumerLocker);
                    item = _itemQ.Dequeue();
                }

                // An exception thrown here is caught so this worker keeps running and releases
                // its QueCount slot.
                if (item != null)
                {
                    try
                    {
                        item();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (QueLimit != 0)
                {
                    lock (_producerLocker)
                    {
                        QueCount--;
                        // Wakes one producer that is blocked at the limit.
                        Monitor.Pulse(_producerLocker);
                    }
                }

                // A worker that receives null exits once its QueCount slot is released.
                if (item == null) return;
            }
        }
    }
}
