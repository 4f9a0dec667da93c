/*
 * Expiration rule whose deadline is fixed at construction as the local time plus the given
 * minutes; nothing moves that deadline afterwards.
 */
using System;
using System.Globalization;

namespace Aldavo.Cache.Expiration
{
    [Serializable]
    public class SlidingTime : ICacheItemExpiration
    {
        DateTime m_dateWhenExpires = DateTime.MinValue;

        public SlidingTime(int ExpireTimeInMinutes)
        {
            m_dateWhenExpires = DateTime.Now;
            Calendar cal = CultureInfo.InvariantCulture.Calendar;
            m_dateWhenExpires = cal.AddMinutes(m_dateWhenExpires, ExpireTimeInMinutes);
        }

        #region ICacheItemExpiration Members

        public bool HasExpired()
        {
            // Unlike AbsoluteTime, reaching the deadline exactly counts as expired.
            if (DateTime.Now >= this.m_dateWhenExpires)
                return true;
            return false;
        }

        #endregion
    }
}
