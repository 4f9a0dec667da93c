/*
 * Expiration rule that reports an item as expired once local time is past a fixed moment given at
 * construction.
 */
using System;


namespace Aldavo.Cache.Expiration
{
    [Serializable]
    public class AbsoluteTime : ICacheItemExpiration
    {
        DateTime m_expirationTime = DateTime.MinValue;

        public AbsoluteTime(DateTime expirationTime)
        {
            m_expirationTime = expirationTime;
        }

        #region ICacheItemExpiration Members

        public bool HasExpired()
        {
            // Strictly later: at exactly the expiration time the item is still live.
            if (DateTime.Now > this.m_expirationTime == true)
                return true;
            return false;
        }
        #endregion
    }
}
