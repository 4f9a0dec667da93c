/*
 * Contract for an expiration rule; a CacheItem expires as soon as any one of its rules returns
 * true.
 */
namespace Aldavo.Cache
{
    public interface ICacheItemExpiration
    {
        bool HasExpired();
    }
}
