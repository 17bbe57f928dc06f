/*
 * Keeps a lock-guarded first-in, first-out queue of file events, each with a path, a name, a
 * Created or Modified kind and an integer lifetime. Push drops an event whose path is already
 * queued, so each path is held at most once until it is popped. Pop and Peek throw
 * InvalidOperationException on an empty queue. IsEmpty and Pop take the lock separately, so a
 * caller that shares the queue should treat the emptiness check as advisory.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvroNo.Client.General
{
    public class FileEvent
    {
        #region "Nested Types"
        public enum FileEventTypes
        {
            Created,
            Modified
        }
        #endregion

        public string Filename { get; set; }
        public string FullPath { get; set; }
        public int Lifetime { get; set; }
        public FileEventTypes EventType { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} ", FullPath, EventType);
        }
    }
    public class FileEvents
    {
        private readonly object _queueLock;
        private readonly Queue<FileEvent> _queue;

        public FileEvents()
        {
            _queue = new Queue<FileEvent>();
            _queueLock = new object();
        }

        public void Push(FileEvent fileEvent)
        {
            lock (_queueLock)
            {
                // Matching compares FullPath ordinally and case-sensitively against a snapshot of
                // the queue. A Modified event for a path already queued as Created is therefore
                // dropped, along with its lifetime.
                if (_queue.ToArray().Any(entry => entry.FullPath == fileEvent.FullPath))
                    return;

                _queue.Enqueue(fileEvent);
            }
        }

        public FileEvent Pop()
        {
            FileEvent fileEvent;

            lock (_queueLock)
            {
                fileEvent = _queue.Dequeue();
            }

            return fileEvent;
        }

        public FileEvent Peek()
        {
            FileEvent fileEvent;

            lock (_queueLock)
            {
                fileEvent = _queue.Peek();
            }

            return fileEvent;
        }

        public bool IsEmpty
        {
            get
            {
                bool isEmpty;

                lock (_queueLock)
                {
                    isEmpty = _queue.Count == 0;
                }

                return isEmpty;
            }
        }
    }
}
