/*
 * Holds one category of cached data as a DataTable, along with its cache type, a cache time and a
 * permission string. The time and permission setters write their values into both a private field
 * and the table's ExtendedProperties. The constructor names the table after the enum member.
 * InitExtentProperties works in reverse: it rebuilds the fields from TableName and
 * ExtendedProperties, so it must run after those have been restored and before the properties are
 * read.
 */
using System;
using System.Data;

namespace Zalrilia.Apis.Cache
{
    /// <summary>
    /// 缓存数据表
    /// </summary>
    public class CacheTable : DataTable
    {
        private const string CacheTimeName = "CacheTime";//缓存时间名称
        private const string PremissionName = "Premission";//缓存权限名称

        private CacheType m_Type;
        /// <summary>
        /// 缓存类型
        /// </summary>
        public CacheType Type
        {
            get { return m_Type; }
        }

        private DateTime m_CacheTime;
        /// <summary>
        /// 缓存时间
        /// </summary>
        public DateTime CacheTime
        {
            get { return m_CacheTime; }
            set
            {
                m_CacheTime = value;
                // The time is stored as a fixed-format string that keeps milliseconds, not as a
                // DateTime.
                var timstr = value.ToString("yyyy-MM-dd HH:mm:ss.fff");
                // Add throws if the key already exists, so an existing entry is overwritten
                // instead.
                if (ExtendedProperties.Contains(CacheTimeName))
                {
                    ExtendedProperties[CacheTimeName] = timstr;
                }
                else ExtendedProperties.Add(CacheTimeName, timstr);
            }
        }

        private string m_Premission;
        /// <summary>
        /// 缓存权限
        /// </summary>
        public string Premission
        {
            get { return m_Premission; }
            set
            {
                m_Premission = value;
                if (ExtendedProperties.Contains(PremissionName))
                {
                    ExtendedProperties[PremissionName] = value;
                }
                else ExtendedProperties.Add(PremissionName, value);
            }
        }

        /// <summary>
        /// 缓存数据表
        /// </summary>
        /// <param name="type">缓存类型</param>
        public CacheTable(CacheType type)
        {
            m_Type = type;
            // For example, CacheType.Exchange gives the table name "Exchange", which
            // InitExtentProperties parses back.
            this.TableName = type.ToString();
        }

        /// <summary>
        /// 初始化缓存扩展属性
        /// </summary>
        internal void InitExtentProperties()
        {
            // Enum.Parse throws ArgumentException if TableName matches no CacheType member.
            this.m_Type = (CacheType)Enum.Parse(typeof(CacheType), this.TableName);
            if (ExtendedProperties.Contains(CacheTimeName))
            {
                // Concatenating with string.Empty turns a null value into "". If parsing fails,
                // m_CacheTime becomes DateTime.MinValue.
                DateTime.TryParse(string.Empty + ExtendedProperties[CacheTimeName], out m_CacheTime);
            }
            if (ExtendedProperties.Contains(PremissionName))
            {
                // The field is set directly, so ExtendedProperties is not written again.
                m_Premission = string.Empty + ExtendedProperties[PremissionName];
            }
        }

    }
}
