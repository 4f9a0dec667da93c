using System;

namespace Zalrilia.Apis.Cache
{
    /// <summary>
    /// 缓存加载模式
    /// </summary>
    [Flags]
    [Serializable]
    public enum CacheLoadMode
    {
        /// <summary>
        /// 加载本地
        /// </summary>
        LoadLocal = 1,
        /// <summary>
        /// 加载补充
        /// </summary>
        Supple = 2,
        /// <summary>
        /// 加载本地和补充
        /// </summary>
        LoadLocalAndSupple = LoadLocal|Supple
    }
}
