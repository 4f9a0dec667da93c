/*
 * Carries a read-only progress snapshot for a cache load: the total amount, the amount completed,
 * the cache type being processed and the load mode. The constructor sets all four values once, and
 * the getters only read them back.
 */
using System;

namespace Zalrilia.Apis.Cache
{

    /// <summary>
    /// 缓存进度发生器参数
    /// </summary>
    public class CacheProgressEventArgs : EventArgs
    {
        private int m_MaxCount;
        /// <summary>
        /// 全部缓存量
        /// </summary>
        public int MaxCount
        {
            get { return m_MaxCount; }
        }

        private CacheType m_CurrentCache;
        /// <summary>
        /// 当前正在缓存的缓存类型
        /// </summary>
        public CacheType CurrentCache
        {
            get
            {
                return m_CurrentCache;
            }
        }

        /// <summary>
        /// The constructor stores this as given, with no range check against MaxCount.
        /// </summary>
        private int m_Current;
        /// <summary>
        /// 当前缓存操作完成的缓存量
        /// </summary>
        public int Current
        {
            get { return m_Current; }
        }

        /// <summary>
        /// CacheLoadMode is a flags enum, so this can be LoadLocalAndSupple (value 3), which
        /// combines both bits.
        /// </summary>
        private CacheLoadMode m_Mode;
        /// <summary>
        /// 当前缓存模式
        /// </summary>
        public CacheLoadMode Mode
        {
            get { return m_Mode; }
        }

        /// <summary>
        /// 缓存进度发生器参数
        /// </summary>
        /// <param name="maxCount">全部缓存量</param>
        /// <param name="current">当前缓存操作完成的缓存量</param>
        /// <param name="currentCache">当前正在缓存的缓存类型</param>
        /// <param name="mode">当前缓存模式</param>
        public CacheProgressEventArgs(int maxCount, int current, CacheType currentCache, CacheLoadMode mode)
        {
            m_MaxCount = maxCount;
            m_Current = current;
            m_CurrentCache = currentCache;
            m_Mode = mode;
        }
    }
}
