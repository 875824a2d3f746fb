/*
 * Maps each Uri to one shared object for callers to lock on, creating that object on the first
 * Acquire; SyncRoot guards every access to the static dictionary.
 */
using System;
using System.Collections.Generic;

namespace BestHTTP.Caching
{
    internal sealed class HTTPCacheFileLock
    {
        static Dictionary<Uri, object> FileLocks = new Dictionary<Uri, object>();
        static object SyncRoot = new object();
        
        internal static object Acquire(Uri uri)
        {
            lock(SyncRoot)
            {
                object value;
                if (!FileLocks.TryGetValue(uri, out value))
                    FileLocks.Add(uri, value = new object());
    
                return value;
            }
        }
        
        /// <summary>
        /// A later Acquire for a removed Uri gets a new object, not the one earlier callers still
        /// hold.
        /// </summary>
        internal static void Remove(Uri uri)
        {
            lock(SyncRoot)
                if (FileLocks.ContainsKey(uri))
                    FileLocks.Remove(uri);
        }
        
        internal static void Clear()
        {
            lock(SyncRoot)
                FileLocks.Clear();
        }
    }
}
