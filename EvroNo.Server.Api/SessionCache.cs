/*
 * Keeps one value of type TData per session id in a dictionary. Looking up an unknown id returns
 * default(TData), Add replaces any existing entry, and Remove ignores ids that are absent.
 */
using System;
using System.Collections.Generic;

namespace EvroNo.Server.Api
{
    public class SessionCache<TData>  
    {
        private readonly Dictionary<Guid, TData> _cache = new Dictionary<Guid, TData>();
        public TData this[Guid sessionId]
        {
            get { return !_cache.ContainsKey(sessionId) ? default(TData) : _cache[sessionId]; }
        }

        public TData Add(Guid sessionId, TData data)
        {
            if (_cache.ContainsKey(sessionId))
                _cache[sessionId] = data;
            else
                _cache.Add(sessionId, data);
            return data;
        }

        public void Remove(Guid sessionId)
        {
            if (_cache.ContainsKey(sessionId))
                _cache.Remove(sessionId);
        }

        /// <summary>
        /// Returns a fresh array copy of the current keys, so the cache can change while callers
        /// iterate the result.
        /// </summary>
        public Guid[] Sessions 
        {
            get
            {
                var sessions = new Guid[_cache.Count];
                if (sessions.Length > 0)
                    _cache.Keys.CopyTo(sessions, 0);
                return sessions;
            }
        }
    }
}
