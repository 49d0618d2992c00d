/*
 * Wraps a ConcurrentDictionary so that writes from worker threads raise CollectionChanged on the
 * thread that created the wrapper. It does this by capturing that thread's SynchronizationContext
 * and posting the events to it. Reads and enumeration go straight to the inner dictionary.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace Utils
{
    /// <summary>
    /// A dictionary that can be filled from any thread; each change is announced as a reset on the
    /// thread that created it, so bindings can follow.
    /// </summary>
    public class ObservableConcurrentDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, INotifyCollectionChanged
    {
        private readonly ConcurrentDictionary<TKey, TValue> _dictionary = new ConcurrentDictionary<TKey, TValue>();
        /// <summary>
        /// This is captured on the constructing thread. When that thread has no context, it is null
        /// and events are raised on whichever thread writes.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException, as the ConcurrentDictionary indexer does.
            get => _dictionary[key];
            set
            {
                _dictionary[key] = value;
                OnCollectionChanged();
            }
        }

        /// <summary>
        /// Unlike Dictionary.Add, an existing key is overwritten instead of causing a throw.
        /// </summary>
        public void Add(TKey key, TValue value) => this[key] = value;

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _dictionary.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void OnCollectionChanged()
        {
            // A Reset is raised because the setter does not know whether the key was new or
            // replaced, so listeners re-read everything.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            if (_context == null || _context == SynchronizationContext.Current)
            {
                CollectionChanged?.Invoke(this, args);
            }
            else
            {
                // Post is asynchronous. When the handler runs, the dictionary may already hold
                // later writes, and each write queues its own Reset.
                _context.Post(_ => CollectionChanged?.Invoke(this, args), null);
            }
        }
    }
}
