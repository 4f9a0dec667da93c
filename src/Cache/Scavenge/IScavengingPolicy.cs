namespace Aldavo.Cache.Scavenge
{
    /// <summary>
    /// Determines if the cache should commit to a garbage-colletiong operation based
    /// on the cache state.
    /// </summary>
    public interface IScavengingPolicy
    {
        /// <summary>
        /// Decides from the cache's current state whether a scavenging pass should run.
        /// </summary>
        bool IsScavengingNeeded(Cache cache);
    }
}
