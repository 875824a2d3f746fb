/*
 * Holds a TimeSpan DeleteOlder and a ulong MaxCacheSize, both set only by the constructor and
 * read-only afterwards.
 */
using System;

namespace BestHTTP.Caching
{
    public sealed class HTTPCacheMaintananceParams
    {
        public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
        {
            this.DeleteOlder = deleteOlder;
            this.MaxCacheSize = maxCacheSize;
        }
        
        public TimeSpan DeleteOlder { get; private set; }
        public ulong MaxCacheSize { get; private set; }
    }
}
