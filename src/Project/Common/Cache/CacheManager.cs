/*
 * Keeps a set of reference tables, one per CacheType, in memory and on disk as compressed XML
 * files, and later hands them to the application's in-memory managers. Load(pathName) reads every
 * permitted table from disk and starts a timer; the timer later reloads the tables and asks the
 * server for changes through LinkerManager.RequestCache. Replies come back through
 * LinkerManager_Response, which merges rows, saves the file, counts down suppleCount and raises
 * ProgressChanged. Each table's schema comes from an Init<Type>Column method found by reflection.
 * Hang copies the tables into BrokerManager, ExchangeManager, GroupConfigManager,
 * QuoteCategoryManager, SectorManager and CommonControl.Caches in a fixed order, then disposes
 * them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Data;
using System.Threading;
using Zalrilia.Apis.Data;
using Zalrilia.Apis.Data.CommResponse;
using Zalrilia.Diagnostics;
using Zalrilia.IO;
using Zalrilia.Apis.CommBiz;
using Zalrilia.Apis.CommonControl;
using System.Collections.ObjectModel;

namespace Zalrilia.Apis.Cache
{
    /// <summary>
    /// 缓存管理类
    /// </summary>
    public static class CacheManager
    {
        /// <summary>
        /// Each table is stored as "&lt;CacheType name&gt;.dat" under path, for example
        /// Exchange.dat. SaveTable writes that name and LoadTable reads it, so renaming an enum
        /// member means its existing file is no longer found.
        /// </summary>
        private const string FileExtensionName = ".dat";

        /// <summary>
        /// 缓存进度报告事件。
        /// </summary>
        public static event EventHandler<CacheProgressEventArgs> ProgressChanged
        {
            // Handlers are kept in myEvent and run synchronously with a null sender. They are
            // called from OnLoad during local loading and from LinkerManager_Response as server
            // replies arrive.
            add { myEvent += value; }
            remove { myEvent -= value; }
        }
        /// <summary>
        /// Every raise site tests this delegate for null first, so raising with no subscribers does
        /// nothing.
        /// </summary>
        private static EventHandler<CacheProgressEventArgs> myEvent;

        #region 字段

        /// <summary>
        /// Holds one CacheTable per type. LoadTable adds entries, UpdateTable merges into them, and
        /// DisposeAndClear disposes and removes all of them. That happens at the start of every
        /// Load round and at the end of Hang. UpdateTable and SuppleTable do nothing for a type
        /// that has no entry here.
        /// </summary>
        private static Dictionary<CacheType, CacheTable> caches = new Dictionary<CacheType, CacheTable>();
        /// <summary>
        /// Counts the types skipped in the current round because a permission check in
        /// RequestCacheBase failed. LinkerManager_Response subtracts it from its progress figure,
        /// and it goes back to zero when suppleCount reaches zero.
        /// </summary>
        private static int addinPromission = 0;
        #endregion 字段

        #region 公开属性
        /// <summary>
        /// Only Load(pathName) sets this, and only when the directory exists. Load() does nothing
        /// while it is null or empty.
        /// </summary>
        private static string path;//本地缓存路径
        /// <summary>
        /// Counts the tables still outstanding in the current round. Load(mode) sets it to the list
        /// length and RequestCacheBase subtracts each skipped type. After that it falls once per
        /// type: in OnLoad during the first round, or once per server reply in
        /// LinkerManager_Response.
        /// </summary>
        private static int suppleCount = 0;//补充请求剩余数量
        /// <summary>
        /// The first successful Load(pathName) creates this timer. Its Elapsed handler later moves
        /// it from a one-minute to a ten-minute interval.
        /// </summary>
        private static System.Timers.Timer m_Timer;//定时器获取缓存时间
        /// <summary>
        /// Reference time for the timer checks. It is reset on each Load(pathName) and after each
        /// supplement round started by m_Timer_Elapsed.
        /// </summary>
        private static DateTime startTime;//启动软件时间

        /// <summary>
        /// 获取本地缓存是否已经使用最新缓存更新过。
        /// </summary>
        public static bool Cached { get { return suppleCount == 0 && baseRequest; } }

        /// <summary>
        /// 获取缓存所使用的物理路径。
        /// </summary>
        public static string Path { get { return path; } }

        /// <summary>
        /// 获取本地缓存的所有缓存表。
        /// </summary>
        public static Dictionary<CacheType, CacheTable> Caches
        {
            // Returns the live dictionary, not a copy. Callers therefore see tables being replaced
            // by a Load round, and see an empty dictionary after Hang.
            get
            {
                return caches;
            }
        }
        #endregion 公开属性

        #region 公开方法

        /// <summary>
        /// 载入本地缓存数据。
        /// </summary>
        /// <param name="pathName">本地缓存的路径。</param>
        public static void Load(string pathName)
        {
            // A path that does not exist is ignored completely: path keeps its old value, nothing
            // loads and no timer starts.
            if (Directory.Exists(pathName))
            {
                path = pathName;
                // This is a local-only round: every permitted table is read from disk and no
                // server request is sent.
                Load(CacheLoadMode.LoadLocal);
                startTime = ApplicationParamater.ServerTimeNow;
                // The timer is built only once. Later calls reload the tables and reset startTime
                // but keep the timer's current interval.
                if (m_Timer == null)
                {
                    m_Timer = new System.Timers.Timer();
                    // The first ticks come every minute so that the first supplement round starts
                    // soon after startup.
                    m_Timer.Interval = 1 * 60 * 1000;
                    m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(m_Timer_Elapsed);
                    m_Timer.Start();
                }
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread, because the timer's SynchronizingObject is never set. In
        /// the one-minute phase it waits until more than two minutes have passed since startTime.
        /// It then switches to ten-minute ticks and runs a local load plus a server supplement.
        /// After that it repeats the supplement only when more than twelve hours have passed.
        /// Example: Load at 0:00, a tick at 0:01 does nothing, a tick near 0:02 or 0:03
        /// supplements, and the next supplement falls on the first ten-minute tick after twelve
        /// hours.
        /// </summary>
        private static void m_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // An interval under ten minutes means the startup phase has not finished yet.
            if (m_Timer.Interval < 10 * 60 * 1000)
            {
                TimeSpan span = ApplicationParamater.ServerTimeNow - startTime;
                if (span.TotalMinutes > 2)
                {
                    // The interval is changed first, so this branch runs only once and every later
                    // tick takes the twelve-hour path.
                    m_Timer.Interval = 10 * 60 * 1000;
                    // Reloads the tables from disk and then asks the server for the changes to
                    // each permitted table. The replies arrive later through
                    // LinkerManager_Response.
                    Load(CacheLoadMode.LoadLocalAndSupple);
                    // Restarting the clock here makes the twelve-hour check count from this
                    // supplement rather than from Load.
                    startTime = ApplicationParamater.ServerTimeNow;
                    Zalrilia.Apis.CommBiz.LinkerManager.RequestExchangeDate();
                }
            }
            else
            {
                // With ten-minute ticks, a supplement starts between twelve hours and twelve hours
                // ten minutes after the previous one.
                if ((ApplicationParamater.ServerTimeNow - startTime).TotalHours > 12)
                {
                    Load(CacheLoadMode.LoadLocalAndSupple);
                    startTime = ApplicationParamater.ServerTimeNow;
                    Zalrilia.Apis.CommBiz.LinkerManager.RequestExchangeDate();
                }
            }
        }

        /// <summary>
        /// The type handled most recently. OnLoad sets it before loading a table, and
        /// LinkerManager_Response sets it when a reply for that type arrives.
        /// </summary>
        private static CacheType lastCache;

        /// <summary>
        /// 获取最后一个有效载入的.
        /// </summary>
        public static CacheType LastCache
        {
            get { return lastCache; }
        }

        /// <summary>
        /// Receives every LinkerManager response but acts only on Quotation-server replies whose
        /// FunCode is a defined CacheType value. The value is cast back from FunCode, mirroring the
        /// (int)cacheType that SuppleTable passes to RequestCache. The method merges the reply,
        /// lowers suppleCount and reports progress. When the count reaches zero it raises one more
        /// event carrying CacheType.Finished.
        /// </summary>
        static void LinkerManager_Response(object sender, ResponseEventArgs e)
        {
            if (e.ServerType == ServerType.Quotation)
            {
                CacheType cache = (CacheType)e.FunCode;
                // Enum.IsDefined screens out function codes with no CacheType member, so other
                // Quotation responses pass through untouched.
                if (Enum.IsDefined(typeof(CacheType), cache))
                {
                    lastCache = cache;
                    // The direct cast expects a CacheResponseData payload on every matching reply.
                    // Any other payload throws InvalidCastException here.
                    UpdateTable(cache, (CacheResponseData)e.Data);
                    Console.WriteLine(cache);
                    int maxCount = 0;
                    // The progress figure is the number of enum members minus 2, minus the types
                    // skipped for permission. With N members and 3 skipped types it is N − 5, and
                    // it stays the same for every reply in a round.
                    int existCount = Enum.GetValues(typeof(CacheType)).Length - 2-addinPromission;
                    // This is lowered even when no handler is attached. Cached therefore becomes
                    // true once every expected reply has arrived after the first round.
                    suppleCount--;
                    if (myEvent != null)
                    {
                        CacheProgressEventArgs p = new CacheProgressEventArgs(existCount, maxCount, cache, CacheLoadMode.Supple);
                        myEvent(null, p);
                        // Zero means this was the last outstanding reply of the round. A second
                        // event carrying CacheType.Finished tells listeners the round is complete.
                        if (suppleCount == 0)
                        {
                            addinPromission = 0;
                            p = new CacheProgressEventArgs(existCount, maxCount, CacheType.Finished, CacheLoadMode.Supple);
                            myEvent(null, p);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Merges one server reply into the cached table. Rows are matched by primary key, updated
        /// column by column, added when new, and deleted when the reply marks them with IsValid 0.
        /// It then stamps the reply's CacheTime and, for the permission-filtered types, the
        /// permission in force. Finally it commits the changes and rewrites the table's file, so
        /// the next SuppleTable call asks only for changes after that time.
        /// </summary>
        private static void UpdateTable(CacheType cacheType, CacheResponseData cache)
        {
            // Hang empties the dictionary, so after Hang every reply is dropped here until the
            // next Load round recreates the tables.
            if (!caches.ContainsKey(cacheType))
            {
                return;
            }
            // An empty reply changes no rows, but CacheTime is still advanced and the file is
            // still saved below.
            if (cache.DataCollection.Count != 0)
            {
                // RmbRate has no primary key, so every incoming row would be appended. Clearing
                // first makes a non-empty reply replace the whole table.
                if (cacheType == CacheType.RmbRate)
                {
                    if (caches.ContainsKey(cacheType))
                    {
                        caches[cacheType].Clear();
                    }
                }
                foreach (Dictionary<string, string> row in cache.DataCollection)
                {
                    DataRow dr = null;
                    // A row with no IsValid entry counts as valid. Int32.TryParse writes 0 when
                    // parsing fails, so a non-numeric IsValid counts as invalid.
                    int isvalid = 1;
                    if (row.ContainsKey("IsValid"))
                    {
                        Int32.TryParse(row["IsValid"], out isvalid);
                    }
                    // Tables with a primary key are upserted. Each reply row must hold a value
                    // under every key column's name, otherwise the dictionary indexer throws
                    // KeyNotFoundException.
                    if (caches[cacheType].PrimaryKey.Length > 0)
                    {
                        object[] primaryKeyValue = new object[caches[cacheType].PrimaryKey.Length];
                        for (int i = 0; i < caches[cacheType].PrimaryKey.Length; i++)
                        {
                            DataColumn c = caches[cacheType].PrimaryKey[i];
                            primaryKeyValue[i] = row[c.ColumnName];
                        }
                        // The key values are collected in PrimaryKey order, for example Exchange
                        // then WrtCode for the warrant tables, which is the order Find expects.
                        dr = caches[cacheType].Rows.Find(primaryKeyValue);
                    }
                    if (dr == null)
                    {
                        dr = caches[cacheType].NewRow();
                    }
                    else if (isvalid == 0 && dr != null)
                    {
                        // A known row flagged invalid is marked Deleted and skipped. AcceptChanges
                        // below removes it before the save.
                        dr.Delete();
                        continue;
                    }
                    // Only keys that name an existing column are copied, so extra fields in the
                    // reply are ignored. Each string is converted to the column's type on
                    // assignment, and a value that cannot be converted throws.
                    foreach (KeyValuePair<string, string> pair in row)
                    {
                        if (caches[cacheType].Columns.Contains(pair.Key))
                        {
                            dr[pair.Key] = pair.Value;
                        }
                    }
                    // A Detached row came from NewRow above, so only new rows are added here;
                    // existing rows were already edited in place.
                    if (dr.RowState == DataRowState.Detached)
                    {
                        caches[cacheType].Rows.Add(dr);
                    }
                }
            }
            // CacheTime is taken from the reply even when the reply held no rows. SuppleTable
            // sends it as the starting time of the next request.
            caches[cacheType].CacheTime = cache.CacheTime;
            // Storing the permission the data was fetched under lets SuppleTable notice a later
            // permission change and request only the difference.
            if (cacheType == CacheType.GoodsBaseInfo)
            {
                caches[cacheType].Premission = PremissionHelper.ServerPremission;
            }
            else if (cacheType == CacheType.DomesticFinancialData)
            {
                caches[cacheType].Premission = PremissionHelper.DomesticFinancialPremission;
            }
            else if (cacheType == CacheType.DomesticWarrant)
            {
                caches[cacheType].Premission = PremissionHelper.DomesticWarrant;
            }
            else if (cacheType == CacheType.HKFinancialData)
            {
                caches[cacheType].Premission = PremissionHelper.HKFinancialData;
            }
            else if (cacheType == CacheType.HKWarrant)
            {
                caches[cacheType].Premission = PremissionHelper.HKWarrant;
            }

            // Commits the edits and removes the Deleted rows before SaveTable, so the saved file
            // and the in-memory table agree.
            caches[cacheType].AcceptChanges();
            SaveTable(cacheType);
            AddinConsole.FileLog.Write("更新本地缓存" + cacheType + ",已有时间 " + cache.CacheTime + ",变动记录为:" + cache.DataCollection.Count);

        }
        /// <summary>
        /// Sends the server a request for one table's changes since its stored CacheTime. If the
        /// table was never filled, it uses ApplicationParamater.BasicDateTime instead. For the five
        /// permission-filtered types it also compares the stored permission with the current one.
        /// When they differ, it deletes local rows for the permission items the user has lost, and
        /// sends the request with the items split into the two lists built below.
        /// </summary>
        private static void SuppleTable(CacheType cacheType)
        {
            if (!caches.ContainsKey(cacheType))
            {
                return;
            }
            string existTime = string.Empty;
            string existPermission = string.Empty;
            DateTime time = caches[cacheType].CacheTime;
            if (time != DateTime.MinValue)
            {
                // The format keeps milliseconds, so the starting time sent matches the stored
                // CacheTime to the millisecond.
                existTime = time.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
            else
            {
                existTime = ApplicationParamater.BasicDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
            // These two tables are always requested from BasicDateTime, the same starting time
            // used for a table that was never filled, whatever CacheTime they hold.
            if (cacheType == CacheType.MarketCollect
                || cacheType == CacheType.StaticIndexCollect)
            {
                existTime = ApplicationParamater.BasicDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
            // A null or empty stored permission leaves existPermission as the empty string.
            if (!string.IsNullOrEmpty(caches[cacheType].Premission))
            {
                existPermission = caches[cacheType].Premission;
            }
            switch (cacheType)
            {
                case CacheType.ExchangeChange:
                case CacheType.Exchange:

                case CacheType.Sector:
                case CacheType.OfficialSector:

                case CacheType.QuoteHead:
                case CacheType.QuoteHeadDetail:
                case CacheType.IndexComponent:
                case CacheType.BrokerCode:

                case CacheType.StaticIndexCollect:
                case CacheType.MarketCollect:
                case CacheType.MarketDetail:
                case CacheType.HotPlate:

                case CacheType.EconomyIndex:
                case CacheType.ABGoods:
                case CacheType.AHGoods:

                case CacheType.RmbRate:

                case CacheType.GoodsGroupInfo:
                    // Types without a permission filter send only the starting time; the two extra
                    // arguments stay null.
                    Zalrilia.Apis.CommBiz.LinkerManager.RequestCache((int)cacheType, existTime, null, null);
                    break;
                case CacheType.DomesticFinancialData:
                case CacheType.DomesticWarrant:
                case CacheType.GoodsBaseInfo:
                case CacheType.HKFinancialData:
                case CacheType.HKWarrant:
                    // Each filtered type reads the same PremissionHelper value that UpdateTable
                    // stamps onto its table. GoodsBaseInfo falls into the final else and uses
                    // ServerPremission.
                    string permission = null;
                    if (cacheType == CacheType.DomesticFinancialData)
                    {
                        permission = PremissionHelper.DomesticFinancialPremission;
                    }
                    else if (cacheType == CacheType.HKFinancialData)
                    {
                        permission = PremissionHelper.HKFinancialData;
                    }
                    else if (cacheType == CacheType.HKWarrant)
                    {
                        permission = PremissionHelper.HKWarrant;
                    }
                    else if (cacheType == CacheType.DomesticWarrant)
                    {
                        permission = PremissionHelper.DomesticWarrant;
                    }
                    else
                    {
                        permission = PremissionHelper.ServerPremission;
                    }
                    // A table that was never filled has no meaningful stored permission. It is
                    // therefore treated as matching, and the plain request below is sent.
                    if (time == DateTime.MinValue)
                    {
                        existPermission = permission;
                    }
                    // When the permission is unchanged, the third argument is
                    // "<time>;<permission>", for example "<time>;AB_1,CD_2".
                    if (string.Equals(existPermission, permission))
                    {
                        Zalrilia.Apis.CommBiz.LinkerManager.RequestCache((int)cacheType, existTime, existTime + ";" + existPermission, null);
                    }
                    else
                    {
                        // The current permission is split into comma-separated items. The filter
                        // built below reads each item as exchange_sort.
                        string[] permissionItems = permission.Split(',');
                        string increase = "";
                        string deleteSecCode = "";
                        // Wrapping the string in commas lets each item be matched as ",item,", so
                        // "AB_1" never matches inside "AB_11".
                        existPermission = "," + existPermission + ",";
                        // Rows are matched on Sort for most tables and on WrtSort for the two
                        // warrant tables, following the columns each Init method defines.
                        string deId = "Sort";
                        if (cacheType == CacheType.DomesticWarrant
                            || cacheType == CacheType.HKWarrant)
                        {
                            deId = "WrtSort";
                        }
                        foreach (string ex in permissionItems)
                        {
                            if (!string.IsNullOrEmpty(ex))
                            {
                                string EE = "," + ex + ",";
                                // An item held both before and now goes into increase and is cut
                                // out of existPermission. An item that is new goes into
                                // deleteSecCode. After the loop, existPermission holds only the
                                // items that were dropped.
                                if (existPermission.Contains(EE))
                                {
                                    increase = increase + ex + ",";
                                    // The removal cuts EE.Length - 1 characters, which keeps the
                                    // trailing comma so the next item still has a leading comma.
                                    // Example: stored "AB_1,CD_2" and current "AB_1,EF_3".
                                    // ",AB_1,CD_2," loses ",AB_1" and becomes ",CD_2,"; increase
                                    // becomes "AB_1," and deleteSecCode becomes "EF_3,".
                                    int i = existPermission.IndexOf(EE);
                                    if (i >= 0)
                                        existPermission = existPermission.Remove(i, EE.Length - 1);
                                }
                                else
                                {
                                    deleteSecCode = deleteSecCode + ex + ",";
                                }
                            }
                        }
                        string filter = "";
                        string[] sorts = existPermission.Split(',');

                        foreach (string item in sorts)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                string[] subItem = item.Split('_');
                                // Each dropped item must contain an underscore and becomes one OR
                                // term. For example "CD_2" adds " (Exchange='CD' And Sort='2')
                                // Or".
                                filter = filter + " (Exchange='" + subItem[0] + "' And " + deId + "='" + subItem[1] + "') Or";
                            }
                        }
                        // Removing the last two characters drops the trailing "Or". When no item
                        // was dropped the filter stays empty and nothing is deleted.
                        if (filter.Length > 2)
                        {
                            filter = filter.Remove(filter.Length - 2, 2);
                            // Any Select error, such as an item value that breaks the filter
                            // syntax, is swallowed and the request is still sent.
                            try
                            {
                                DataRow[] rows = caches[cacheType].Select(filter);
                                foreach (DataRow dr in rows)
                                {
                                    dr.Delete();
                                }
                            }
                            catch
                            { }
                        }
                        // Committing removes the deleted rows from the table before the request
                        // goes out.
                        caches[cacheType].AcceptChanges();
                        // The third argument is "<time>;" followed by the items kept. The fourth
                        // is ";" followed by the newly granted items. From the example above they
                        // are "<time>;AB_1," and ";EF_3,".
                        Zalrilia.Apis.CommBiz.LinkerManager.RequestCache((int)cacheType, existTime, existTime + ";" + increase, ";" + deleteSecCode);
                    }
                    break;
            }

            AddinConsole.FileLog.Write("追加本地缓存" + cacheType + ",已有时间 " + existTime);
        }

        #endregion 公开方法

        #region 异步载入
        /// <summary>
        /// 载入本地所有缓存数据，并从服务器补充更新缓存数据。
        /// </summary>
        public static void Load()
        {
            // Does nothing until Load(pathName) has set a path. Otherwise it reloads every
            // permitted table from disk without contacting the server.
            if (!string.IsNullOrEmpty(path))
            {
                Load(CacheLoadMode.LoadLocal);
            }
        }

        /// <summary>
        /// Starts a round. It keeps exactly one Response subscription, discards every current
        /// table, sets suppleCount to the number of listed types and passes the list to
        /// RequestCacheBase. Tables are loaded, reported and requested in the list's order. Any
        /// type added to the list needs a matching Init&lt;Name&gt;Column method, or
        /// InitTableColumn fails.
        /// </summary>
        private static void Load( CacheLoadMode mode)
        {
            // Removing before adding keeps a single subscription however many rounds run. Removing
            // a handler that is not attached has no effect.
            Zalrilia.Apis.CommBiz.LinkerManager.Response -= new EventHandler<ResponseEventArgs>(LinkerManager_Response);
            Zalrilia.Apis.CommBiz.LinkerManager.Response += new EventHandler<ResponseEventArgs>(LinkerManager_Response);
            // Clearing first forces LoadTable to read every table again, because LoadTable skips
            // any type that already has an entry.
            DisposeAndClear();
            CacheType[] aryCache = new CacheType[]{
                    CacheType.GoodsGroupInfo,
                    CacheType.QuoteHeadDetail,
                    CacheType.QuoteHead,
    
                    CacheType.Sector,
                    CacheType.Exchange,
                    CacheType.ExchangeChange,
    
                    CacheType.GoodsBaseInfo,
                    CacheType.IndexComponent,
                    CacheType.DomesticFinancialData,
                    CacheType.DomesticWarrant,
                    CacheType.HKFinancialData,
                    CacheType.HKWarrant,

                    CacheType.RmbRate,
                    CacheType.OfficialSector,
                    CacheType.AHGoods,
                    CacheType.ABGoods,
                    CacheType.BrokerCode,
                    CacheType.HotPlate,
                    CacheType.EconomyIndex,
                    CacheType.MarketDetail,
                    CacheType.MarketCollect,
                    CacheType.StaticIndexCollect,
                };
            // 22 types are listed. Each skipped or completed type subtracts one, and the round
            // ends when all 22 are accounted for.
            suppleCount = aryCache.Length;
            RequestCacheBase(aryCache, mode);


        }
        /// <summary>
        /// Stays false until the first round has counted every type. While it is false, OnLoad
        /// treats a local load as that table's supplement. Once it is true, only server replies
        /// lower suppleCount.
        /// </summary>
        private static bool baseRequest = false;
        /// <summary>
        /// Walks the list in order. Each type the user may see is passed to OnLoad. Each type the
        /// user may not see is subtracted from suppleCount and added to addinPromission instead.
        /// existCount counts only the loaded types and is passed to OnLoad as the progress position
        /// out of maxCount, which is the list length.
        /// </summary>
        private static void RequestCacheBase(CacheType[] aryCache,  CacheLoadMode mode)
        {
            int existCount = 0;
            int maxCount = aryCache.Length;
            foreach (CacheType type in aryCache)
            {
                switch (type)
                {
                    case CacheType.Other:
                        break;
                    case CacheType.Finished:
                        break;
                    case CacheType.DomesticFinancialData:
                        // The financial and warrant tables load only when their matching
                        // permission string is not empty.
                        if (!string.IsNullOrEmpty(PremissionHelper.DomesticFinancialPremission))
                        {
                            OnLoad(mode, existCount, maxCount, type);
                            existCount++;
                        }
                        else
                        {
                            suppleCount--;
                            addinPromission++;
                        }

                        break;
                    case CacheType.DomesticWarrant:
                        if (!string.IsNullOrEmpty(PremissionHelper.DomesticWarrant))
                        {
                            OnLoad(mode, existCount, maxCount, type);
                            existCount++;
                        }
                        else
                        {
                            suppleCount--;
                            addinPromission++;
                        }

                        break;
                    case CacheType.HKWarrant:
                        if (!string.IsNullOrEmpty(PremissionHelper.HKWarrant))
                        {
                            OnLoad(mode, existCount, maxCount, type);
                            existCount++;
                        }
                        else
                        {
                            suppleCount--;
                            addinPromission++;
                        }

                        break;
                    case CacheType.BrokerCode:
                    // BrokerCode shares the HKFinancialData check: both load only when that
                    // permission string is longer than 12 characters.
                    case CacheType.HKFinancialData:
                        if (PremissionHelper.HKFinancialData != null && PremissionHelper.HKFinancialData.Length > 12)
                        {
                            OnLoad(mode, existCount, maxCount, type);
                            existCount++;
                        }
                        else
                        {
                            suppleCount--;
                            addinPromission++;
                        }
                        break;

                    case CacheType.ABGoods:
                        // These three types load only when ModulePremission contains the module
                        // code given here.
                        if (PremissionHelper.ModulePremission.Contains("022003"))
                        {
                            OnLoad(mode, existCount, maxCount, type);
                            existCount++;
                        }
                        else
                        {
                            addinPromission++;
                            suppleCount--;
                        }
                        break;
                    case CacheType.AHGoods:
                        if (PremissionHelper.ModulePremission.Contains("021003"))
                        {
                            OnLoad(mode, existCount, maxCount, type);
                            existCount++;
                        }
                        else
                        {
                            addinPromission++;
                            suppleCount--;
                        }
                        break;
                    case CacheType.HotPlate:
                        if (PremissionHelper.ModulePremission.Contains("029010"))
                        {
                            OnLoad(mode, existCount, maxCount, type);
                            existCount++;
                        }
                        else
                        {
                            addinPromission++;
                            suppleCount--;
                        }
                        break;
                    // Every other type loads unconditionally, including Exchange, ExchangeChange,
                    // GoodsGroupInfo, RmbRate and StaticIndexCollect. Hang's copy steps rely on
                    // this for the tables they index without a ContainsKey check.
                    default:
                        OnLoad(mode, existCount, maxCount, type);
                        existCount++;
                        break;
                }
            }
        }

        /// <summary>
        /// Handles one type in a round. With the LoadLocal flag it reads the table from disk and
        /// raises a LoadLocal progress event. In the first round it also counts the table as
        /// supplied, and the last type raises the Finished event and sets baseRequest. With the
        /// Supple flag it then asks the server for changes.
        /// </summary>
        private static void OnLoad(CacheLoadMode mode, int existCount, int maxCount, CacheType type)
        {
            lastCache = type;
            if ((mode & CacheLoadMode.LoadLocal) == CacheLoadMode.LoadLocal)
            {
                LoadTable(type);
                if (myEvent != null)
                {
                    // Local-read progress. For example, the third type loaded out of 22 passes 22
                    // and 2, because existCount starts at 0.
                    CacheProgressEventArgs p = new CacheProgressEventArgs(maxCount, existCount, type, CacheLoadMode.LoadLocal);
                    myEvent(null, p);
                }
                if (!baseRequest)
                {
                    // First round only. Nothing is requested yet, so the local copy counts as
                    // supplied and the count drops here. StaticIndexCollect is last in the list
                    // and always loads, so the count reaches zero on it.
                    suppleCount--;
                    CacheProgressEventArgs p = new CacheProgressEventArgs(maxCount, existCount, type, CacheLoadMode.Supple);
                    if (myEvent != null)
                    {
                        myEvent(null, p);
                    }
                    if (suppleCount == 0)
                    {
                        addinPromission = 0;
                        p = new CacheProgressEventArgs(maxCount, existCount, CacheType.Finished, CacheLoadMode.Supple);
                        if (myEvent != null)
                        {
                            myEvent(null, p);
                        }
                        // From here on Cached can be true, and later rounds wait for server
                        // replies instead.
                        baseRequest = true;
                    }
                }
            }
            // This runs after the local read, so SuppleTable sees the CacheTime that was loaded
            // from disk.
            if ((mode & CacheLoadMode.Supple) == CacheLoadMode.Supple)
            {
                SuppleTable(type);
            }
        }

        /// <summary>
        /// Writes the table and its schema as XML into memory, rewinds, and compresses the result
        /// into the file. FileMode.Create replaces any earlier file. Writing the schema lets
        /// ReadXml in LoadTable restore column types and keys. path must already be set, because
        /// Path.Combine throws on null.
        /// </summary>
        private static void SaveTable(CacheType cacheType)
        {
            string file = System.IO.Path.Combine(path, cacheType.ToString() + FileExtensionName);
            CacheTable table = caches[cacheType];
            using (FileStream dest = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            {
                //Zip流和内存流。
                using (MemoryStream tempStream = new MemoryStream())
                {
                    table.WriteXml(tempStream, XmlWriteMode.WriteSchema);

                    // WriteXml leaves the stream position at the end, so rewinding lets
                    // Zipper.Compress read the whole document.
                    tempStream.Seek(0, SeekOrigin.Begin);
                    Zipper.Compress(tempStream, dest);//压缩到磁盘
                }
            }
            AddinConsole.FileLog.Write("保存本地缓存" + table.Type + ",已有时间 " + table.CacheTime);
        }

        /// <summary>
        /// Uses reflection to find the private static method named Init&lt;CacheType&gt;Column and
        /// calls it with the table; for example CacheType.Exchange calls InitExchangeColumn. If no
        /// such method exists, GetMethod returns null and Invoke throws NullReferenceException. An
        /// undefined enum value leaves the table without columns.
        /// </summary>
        private static void InitTableColumn(CacheTable table)
        {
            if (Enum.IsDefined(typeof(CacheType), table.Type))
            {
                Type type = Type.GetType("Zalrilia.Apis.Cache.CacheManager");
                string methodName = string.Format("Init{0}Column", table.Type);
                MethodInfo method = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Static);
                object[] objAry = { table };
                method.Invoke(null, objAry);
            }
        }
        /// <summary>
        /// Schema for DomesticWarrant. UpdateTable matches replies on the composite key Exchange
        /// plus WrtCode, and SuppleTable filters on WrtSort.
        /// </summary>
        private static void InitDomesticWarrantColumn(CacheTable table)
        {
            table.Columns.Add("Exchange", typeof(string));
            table.Columns.Add("WrtCode", typeof(string));
            table.Columns.Add("WrtSort", typeof(string));//权证方向
            table.Columns.Add("Class", typeof(string));
            table.Columns.Add("WrtCharacter", typeof(string));//权证性质
            table.Columns.Add("Wrtlistingdate", typeof(string));//最后交易日
            table.Columns.Add("expirydate", typeof(string));//到期日
            table.Columns.Add("Issuer", typeof(string));
            table.Columns.Add("IssuerSName", typeof(string));

            table.Columns.Add("IsValid", typeof(int));
            table.PrimaryKey = new DataColumn[] { table.Columns["Exchange"], table.Columns["WrtCode"] };
        }
        /// <summary>
        /// HK warrant schema, with the same key and filter column as the domestic one. WrtCharacter
        /// is an int here, and MemoryCacheWarrent copies it into Nature unchanged.
        /// </summary>
        private static void InitHKWarrantColumn(CacheTable table)
        {
            table.Columns.Add("Exchange", typeof(string));
            table.Columns.Add("WrtCode", typeof(string));
            table.Columns.Add("WrtSort", typeof(string));//方向
            table.Columns.Add("Class", typeof(string));
            table.Columns.Add("Wrtlistingdate", typeof(string));//上市日期
            table.Columns.Add("expirydate", typeof(string));//到期日
            table.Columns.Add("Issuer", typeof(string));
            table.Columns.Add("WrtCharacter", typeof(int));
            table.Columns.Add("IssuerSName", typeof(string));

            table.Columns.Add("IsValid", typeof(int));
            table.PrimaryKey = new DataColumn[] { table.Columns["Exchange"], table.Columns["WrtCode"] };
        }
        /// <summary>
        /// HK financial schema keyed by Exchange plus SecCode. MemoryCacheFinancial copies most of
        /// these columns into FinancialDataCollect.
        /// </summary>
        private static void InitHKFinancialDataColumn(CacheTable table)
        {
            table.Columns.Add("Exchange", typeof(string));
            table.Columns.Add("SecCode", typeof(string));
            table.Columns.Add("EPSBasic", typeof(double));//每股收益
            table.Columns.Add("LShares", typeof(double));//流通股
            table.Columns.Add("TShares", typeof(double));//总股本
            table.Columns.Add("cashpshare", typeof(double));//每股派息（元）
            table.Columns.Add("nta", typeof(double));//每股净资产（最新股数）
            table.Columns.Add("shequity", typeof(double));//股东权益
            table.Columns.Add("shprofit", typeof(double));//股东利润
            table.Columns.Add("type", typeof(int));//财报类型 1:一季度报告 2:中报；3:三季度报告 4:年报
            //香港
            table.Columns.Add("OIncome", typeof(double));//营业收入(百万)
            table.Columns.Add("ROE", typeof(double));//净资产收益率
            table.Columns.Add("NPR", typeof(double));//股东应占利润 (百万)(净利润率)
            table.Columns.Add("NPGR", typeof(double));//股东应占利润同比增长率 (%)
            table.Columns.Add("P_FCF", typeof(double));//每股自由现金流 (元)
            table.Columns.Add("LastCashPShare", typeof(double));//最近一年每股派息 (元)
            table.Columns.Add("DivE", typeof(double));//派息比率

            table.Columns.Add("EPS1", typeof(double));//上年每股收益
            table.Columns.Add("cashpshare1", typeof(double));//上年每股派息（元）
            table.Columns.Add("nta1", typeof(double));//上年每股净资产（元）
            table.Columns.Add("currency", typeof(string));//币种 1:人民币 2:港币 3:美元
            table.Columns.Add("CashCurr", typeof(string));//现金流量币种 1:人民币 2:港币 3:美元
            table.Columns.Add("EndDate", typeof(string));//报告截至日期'
            //以下为新增列
            table.Columns.Add("ProfitFO", typeof(double));//营业损益 (百万)
            table.Columns.Add("OPR", typeof(double));//营运利润率 (%)
            table.Columns.Add("LAR", typeof(double));//资产负债比率 
            table.Columns.Add("CAR", typeof(double));// 流动比率

            table.Columns.Add("listingdate", typeof(string));//沪深港二次上市或ADR股上市日
            table.Columns.Add("IsValid", typeof(int));

            table.PrimaryKey = new DataColumn[] { table.Columns["Exchange"], table.Columns["SecCode"] };
        }
        /// <summary>
        /// Domestic financial schema. LShares and TShares are long here but double in the HK table.
        /// Adding a column to any Init method makes LoadTable replace older files that lack it with
        /// an empty table.
        /// </summary>
        private static void InitDomesticFinancialDataColumn(CacheTable table)
        {
            table.Columns.Add("Exchange", typeof(string));
            table.Columns.Add("SecCode", typeof(string));
            table.Columns.Add("EPSBasic", typeof(double));//每股收益
            table.Columns.Add("LShares", typeof(long));//流通股
            table.Columns.Add("TShares", typeof(long));//总股本
            table.Columns.Add("cashpshare", typeof(double));//每股派息（元）
            table.Columns.Add("nta", typeof(double));//每股净资产（最新股数）
            table.Columns.Add("shequity", typeof(double));//股东权益
            table.Columns.Add("shprofit", typeof(double));//股东利润
            table.Columns.Add("type", typeof(int));//财报类型 1:一季度报告 2:中报；3:三季度报告 4:年报
            table.Columns.Add("OIncome", typeof(double));//营业收入(百万)
            table.Columns.Add("ROE", typeof(double));//净资产收益率
            table.Columns.Add("NPR", typeof(double));//股东应占利润 (百万)(净利润率)
            table.Columns.Add("NPGR", typeof(double));//股东应占利润同比增长率 (%)
            table.Columns.Add("CFPS", typeof(double));//每股自由现金流 (元)

            table.Columns.Add("EPS1", typeof(double));//上年每股收益
            table.Columns.Add("cashpshare1", typeof(double));//上年每股派息（元）
            table.Columns.Add("nta1", typeof(double));//上年每股净资产（元）
            table.Columns.Add("currency", typeof(string));//币种 1:人民币 2:港币 3:美元
            table.Columns.Add("CashCurr", typeof(string));//现金流量币种 1:人民币 2:港币 3:美元
            table.Columns.Add("EndDate", typeof(string));//报告截至日期'
            table.Columns.Add("IsValid", typeof(int));
            //以下为新增列
            table.Columns.Add("CPS", typeof(double));//每股现金流量
            table.Columns.Add("UPS", typeof(double));//每股未分配利润
            table.Columns.Add("CENetPS", typeof(double));//每股公积金

            table.PrimaryKey = new DataColumn[] { table.Columns["Exchange"], table.Columns["SecCode"] };
        }

        /// <summary>
        /// HotPlate is keyed by id. A column given no type argument defaults to string.
        /// </summary>
        private static void InitHotPlateColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[] {
                    new DataColumn("id",typeof(int)),
                    new DataColumn("exchange"),
                    new DataColumn("stockcode"),
                    new DataColumn("conceptname"),
                    new DataColumn("isvalid",typeof(int))
                }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["id"]
            };
        }
        /// <summary>
        /// ABGoods is keyed by ID. IsValid is a string column here while most tables use int;
        /// UpdateTable parses IsValid from the reply text either way.
        /// </summary>
        private static void InitABGoodsColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[] {
                    new DataColumn("ACode",typeof(string)),
                    new DataColumn("BCode",typeof(string)),
                    new DataColumn("IsValid",typeof(string)),
                    new DataColumn("ID",typeof(int))
                }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
        }
        /// <summary>
        /// EconomyIndex uses CountryCode, IndexCode and eshortcode together as its key. Isvalid
        /// defaults to 1, so rows from replies without that field stay valid.
        /// </summary>
        private static void InitEconomyIndexColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[] {
                    new DataColumn("CountryCode",typeof(string)),
                    new DataColumn("CountryName",typeof(string)),
                    new DataColumn("FirstCode",typeof(string)),
                    new DataColumn("FirstName",typeof(string)),
                    new DataColumn("SecCode",typeof(string)),
                    new DataColumn("SecName",typeof(string)),
                    new DataColumn("IndexCode",typeof(string)),
                    new DataColumn("IndexName",typeof(string)),
                    new DataColumn("eshort",typeof(string)),
                    new DataColumn("eshortcode",typeof(string)),
                    new DataColumn("Id",typeof(int)),
                    new DataColumn("Isvalid",typeof(int))
                }
            );
            table.Columns["Isvalid"].DefaultValue = 1;
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["CountryCode"]
                ,table.Columns["IndexCode"]
                ,table.Columns["eshortcode"]

            };
        }
        /// <summary>
        /// StaticIndexCollect is keyed by id. MemoryCacheStaticIndex matches vercode against the
        /// user group code.
        /// </summary>
        private static void InitStaticIndexCollectColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[] {
                    new DataColumn("IndexCode"),
                    new DataColumn("vercode"),
                    new DataColumn("exchange",typeof(int)),
                    new DataColumn("showname"),
                    new DataColumn("isvalid",typeof(int)),
                    new DataColumn("id",typeof(int))
                }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["id"]
            };
        }

        /// <summary>
        /// IndexComponent is keyed by id. The key lookup uses "ID", which DataColumnCollection
        /// resolves case-insensitively when there is no exact match.
        /// </summary>
        private static void InitIndexComponentColumn(CacheTable table)
        {
            table.Columns.AddRange(
               new DataColumn[] {
                   new DataColumn("id",typeof(int)),
                    new DataColumn("IndexCode"),
                    new DataColumn("SecCode"),
                    new DataColumn("Exchange"),
                    new DataColumn("isvalid",typeof(int))
               }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
        }
        /// <summary>
        /// MarketDetail is keyed by id. Hang copies none of its rows into a memory manager.
        /// </summary>
        private static void InitMarketDetailColumn(CacheTable table)
        {
            table.Columns.AddRange(
               new DataColumn[] {
                   new DataColumn("id",typeof(int)),
                   new DataColumn("modecode"),
                   new DataColumn("modename"),
                   new DataColumn("sort"),
                   new DataColumn("sort2"),
                   new DataColumn("cabbr3"),
                   new DataColumn("conceptcode"),
                   new DataColumn("exchange"),
                   new DataColumn("indexcode"),
                   new DataColumn("isvalid",typeof(int))
               }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["id"]
            };
        }
        /// <summary>
        /// MarketCollect is keyed by id. SuppleTable always requests it from BasicDateTime.
        /// </summary>
        private static void InitMarketCollectColumn(CacheTable table)
        {
            table.Columns.AddRange(
               new DataColumn[] {
                   new DataColumn("id",typeof(int)),
                    new DataColumn("modecode"),
                    new DataColumn("vercode"),
                    new DataColumn("isvalid",typeof(int))
               }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["id"]
            };
        }
        /// <summary>
        /// OfficialSector and Sector share this Code, Name and IsValid layout, and
        /// MemoryCacheSector reads both the same way.
        /// </summary>
        private static void InitOfficialSectorColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[] {
                    new DataColumn("Code"), 
                    new DataColumn("Name"),
                    new DataColumn("IsValid",typeof(int))
                }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["Code"]
            };
        }
        /// <summary>
        /// AHGoods is keyed by ID. Its decimal columns get their values from reply strings that are
        /// converted on assignment.
        /// </summary>
        private static void InitAHGoodsColumn(CacheTable table)
        {
            table.Columns.AddRange(
               new DataColumn[]{
                        new DataColumn ("AName",typeof(string)),
                        new DataColumn ("APreClose",typeof(decimal)),
                        new DataColumn ("HPreClose",typeof(decimal)),
                        new DataColumn ("AExchange",typeof(string)),
                        new DataColumn ("HExchange",typeof(string)),
                        new DataColumn ("ACode",typeof(string)),
                        new DataColumn ("HCode",typeof(string)),
                        new DataColumn ("AXJ",typeof(decimal)),
                        new DataColumn ("AZF",typeof(decimal)),
                        new DataColumn ("AHS",typeof(decimal)),
                        new DataColumn ("ACJL",typeof(decimal)),
                        new DataColumn ("HXJ",typeof(decimal)),
                        new DataColumn ("HZF",typeof(decimal)),
                        new DataColumn ("HHS",typeof(decimal)),
                        new DataColumn ("HCJL",typeof(decimal)),
                        new DataColumn ("YJ",typeof(decimal)),
                        new DataColumn ("BJ",typeof(decimal)),
                        new DataColumn ("IsValid",typeof(int)),
                        new DataColumn ("ID",typeof(int))
               }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
        }
        /// <summary>
        /// BrokerCode is keyed by ID, and the BrokerCode column is also unique. A new row that
        /// repeats an existing broker code under a different ID fails with a ConstraintException
        /// when added.
        /// </summary>
        private static void InitBrokerCodeColumn(CacheTable table)
        {
            table.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID",typeof(int)),
                new DataColumn("BrokerCode"),
                new DataColumn("Abbr"),
                new DataColumn("Name"),
                new DataColumn("IsValid",typeof(int))
            });
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
            table.Columns["BrokerCode"].Unique = true;
        }
        /// <summary>
        /// GoodsGroupInfo is keyed by ID. MemoryCacheGoodsGroupConfig reads Exchange, Sort,
        /// Isvolume, Graph and MeanType.
        /// </summary>
        private static void InitGoodsGroupInfoColumn(CacheTable table)
        {
            table.Columns.AddRange(new DataColumn[]
	        {
                new DataColumn("Exchange"),
                new DataColumn("Sort",typeof (int)),
                new DataColumn("Isvolume"),
                new DataColumn("Graph",typeof (int)),
                new DataColumn("isvalid",typeof (int)),
                new DataColumn("ID",typeof (int)),
                new DataColumn("MeanType",typeof (int))
            });
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
        }
        /// <summary>
        /// GoodsBaseInfo is keyed by ID, and MemoryCacheGoods re-keys it by Exchange plus SecCode.
        /// MinQPrice defaults to 0.1 for rows whose reply does not set it.
        /// </summary>
        private static void InitGoodsBaseInfoColumn(CacheTable table)
        {
            table.Columns.Add("Exchange", typeof(string));
            table.Columns.Add("SecCode", typeof(string));
            table.Columns.Add("SName", typeof(string));
            table.Columns.Add("ComCode", typeof(string));
            table.Columns.Add("Spell", typeof(string));
            table.Columns.Add("Sort", typeof(int));
            table.Columns.Add("Sort2", typeof(int));
            table.Columns.Add("Sector1", typeof(string));
            table.Columns.Add("IsValid", typeof(int));
            table.Columns.Add("DPlace", typeof(int));
            table.Columns.Add("MarketCode", typeof(string));
            table.Columns.Add("BoardLot", typeof(int));
            DataColumn qFluct = table.Columns.Add("MinQPrice", typeof(double));
            qFluct.DefaultValue = 0.1;
            table.Columns.Add("Currency", typeof(string));
            table.Columns.Add("WtUnit", typeof(string));
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("RelateCode", typeof(string));
            table.Columns.Add("ListingDate", typeof(string));
            table.Columns.Add("ListStatus", typeof(int));
            table.Columns.Add("Sector1Code", typeof(string));
            table.Columns.Add("Area", typeof(string));
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
        }
        /// <summary>
        /// QuoteHeadDetail rows belong to a QuoteHead through HeadCode, and
        /// MemoryCacheQuoteCategory groups them that way.
        /// </summary>
        private static void InitQuoteHeadDetailColumn(CacheTable table)
        {
            table.Columns.AddRange(
                    new DataColumn[]{
                        new DataColumn("ID",typeof(int)),
                        new DataColumn("HeadCode",typeof(int)),
                        new DataColumn("cname"),
                        new DataColumn("name"),
                        new DataColumn("width",typeof(int)),
                        new DataColumn("isvalid",typeof(int)),
                        new DataColumn("isdefault",typeof(int))
                    }
            );
            table.PrimaryKey = new DataColumn[]{
                        table.Columns["ID"]
            };
        }
        /// <summary>
        /// QuoteHead is keyed by ID. headcode is cast to QuoteCategory, and sort is a comma list
        /// that MemoryCacheQuoteCategory cleans up.
        /// </summary>
        private static void InitQuoteHeadColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[]{
                         new DataColumn("ID",typeof(int)),
                        new DataColumn("headcode",typeof(int)),
                        new DataColumn("name"),
                        new DataColumn("sort"),
                        new DataColumn("type"),
                        new DataColumn("IsValid",typeof(int))
                }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
        }
        /// <summary>
        /// Same layout as OfficialSector; MemoryCacheSector fills SectorManager.Sectors from it.
        /// </summary>
        private static void InitSectorColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[] {
                    new DataColumn("Code"), 
                    new DataColumn("Name"),
                    new DataColumn("IsValid",typeof(int))
                }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["Code"]
            };
        }
        /// <summary>
        /// RmbRate has no primary key, so UpdateTable clears the table before applying a non-empty
        /// reply instead of matching rows.
        /// </summary>
        private static void InitRmbRateColumn(CacheTable table)
        {
            table.Columns.AddRange(
                    new DataColumn[]{
                        new DataColumn ("endDate",typeof(DateTime)),
                        new DataColumn("hjpy",typeof(decimal)),
                        new DataColumn("onegbp",typeof(decimal)),
                        new DataColumn("onehkd",typeof(decimal)),
                        new DataColumn("oneusd",typeof(decimal)),
                        new DataColumn("oneeur",typeof(decimal))
                    }
            );
        }
        /// <summary>
        /// Exchange is keyed by ID. OpenTimes is a computed column that joins the three open/close
        /// pairs with commas, turning nulls into empty text. For example, OpenTime1 "09:30" and
        /// CloseTime1 "11:30" with the rest null give "09:30,11:30,,,,".
        /// UpdateGroupConfigByExchange stores this as a config's Mark.
        /// </summary>
        private static void InitExchangeColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[] {
                new DataColumn("Code"), 
                new DataColumn("Abbr"),
                new DataColumn("CAbbr1"),
                new DataColumn("IsValid",typeof(int)),
                new DataColumn("StyleCode",typeof(int)),
                new DataColumn("Cabbr3"),
                new DataColumn("Cleartime"),
                new DataColumn("OpenTime1"),
                new DataColumn("CloseTime1"),
                new DataColumn("OpenTime2"),
                new DataColumn("CloseTime2"),
                new DataColumn("OpenTime3"),
                new DataColumn("CloseTime3"),
                new DataColumn("Sort",typeof(int)),
                new DataColumn("ID",typeof(int)),
                new DataColumn("scale",typeof(int)),
                new DataColumn("OpenTimes", typeof(string), "ISNULL([OpenTime1],'')+','+ISNULL([CloseTime1],'')+','+ISNULL([OpenTime2],'')+','+ISNULL([CloseTime2],'')+','+ISNULL([OpenTime3],'')+','+ISNULL([CloseTime3],'')")
            });
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
        }
        /// <summary>
        /// ExchangeChange is keyed by ID. MemoryCacheExchangeChange casts IsValid, Sort and
        /// ChangeDate directly, so it depends on the typed columns defined here.
        /// </summary>
        private static void InitExchangeChangeColumn(CacheTable table)
        {
            table.Columns.AddRange(
                new DataColumn[] {
                    new DataColumn("ID",typeof(int)),
                    new DataColumn("IsValid",typeof(int)),
                    new DataColumn("Code"), 
                    new DataColumn("Sort",typeof(int)),
                    new DataColumn("ChangeDate",typeof(DateTime)),
                    new DataColumn("Mark")
               }
            );
            table.PrimaryKey = new DataColumn[]
            {
                table.Columns["ID"]
            };
        }

        /// <summary>
        /// Builds the table for one type from its file, unless caches already holds that type. A
        /// file that fails to decompress or parse, or that lacks any column the current Init method
        /// defines, is replaced by an empty table with the current schema. A missing file also
        /// gives an empty table. The result is added to caches with its changes accepted.
        /// </summary>
        private static void LoadTable(CacheType cacheType)
        {
            if (!caches.ContainsKey(cacheType))
            {
                // path must already be set; Load(pathName) ensures this for the rounds it starts.
                string file = System.IO.Path.Combine(path, cacheType.ToString() + FileExtensionName);
                CacheTable table = new CacheTable(cacheType);
                if (System.IO.File.Exists(file))
                {
                    // When the catch sets this to true, the schema check is skipped, because the
                    // table has just been initialised from scratch.
                    bool needPatch = false;
                    try
                    {
                        using (FileStream source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            //Zip流和内存流。
                            using (MemoryStream tempStream = new MemoryStream())
                            {
                                //解压缩到zip流
                                Zipper.Decompress(source, tempStream);
                                //zip流读入到DataTable
                                table.ReadXml(tempStream);
                            }
                        }
                    }
                    catch
                    {
                        // Any read failure, including a corrupt or truncated file, falls back to
                        // an empty table with the current schema.
                        table = new CacheTable(cacheType);
                        InitTableColumn(table);
                        needPatch = true;
                    }
                    if (!needPatch)
                    {
                        // check is built from the current Init method. Only missing columns count,
                        // so extra columns from an older file are kept.
                        CacheTable check = new CacheTable(cacheType);
                        InitTableColumn(check);
                        foreach (DataColumn col in check.Columns)
                        {
                            if (!table.Columns.Contains(col.ColumnName))
                            {
                                needPatch = true;
                            }
                        }
                        if (needPatch)
                        {
                            // The loaded rows are dropped and the empty current-schema table takes
                            // their place.
                            table.Dispose();
                            table = check;
                        }
                        else
                        {
                            check.Dispose();
                        }
                    }
                }
                else
                {
                    InitTableColumn(table);
                }
                table.InitExtentProperties();
                if (caches.ContainsKey(table.Type))
                {
                    if (caches[table.Type].Equals(table))
                    {
                        caches[table.Type].Dispose();
                    }
                    caches.Remove(table.Type);
                }
                caches.Add(table.Type, table);
                // Accepting marks the loaded rows Unchanged, so later UpdateTable edits and
                // deletes are tracked against the file's contents.
                table.AcceptChanges();
                AddinConsole.FileLog.Write("载入本地缓存" + table.Type + ",已有时间 " + table.CacheTime);
            }
        }
        /// <summary>
        /// Disposes every table and then empties the dictionary. Any table a caller obtained
        /// earlier through Caches is disposed as well.
        /// </summary>
        private static void DisposeAndClear()
        {
            foreach (KeyValuePair<CacheType, CacheTable> item in caches)
            {
                item.Value.Dispose();
            }
            caches.Clear();
        } 
        #endregion 异步载入

        #region 内存缓存管理
        /// <summary>
        /// 将内存缓存存储到内存供其他模块使用。
        /// </summary>
        public static void Hang()
        {
            // Nothing is copied unless GoodsBaseInfo was loaded, but the tables are disposed
            // either way.
            if (caches.ContainsKey(CacheType.GoodsBaseInfo))
            {
                // Several of these steps index Exchange, ExchangeChange, GoodsGroupInfo or RmbRate
                // without a ContainsKey check. Load always loads those four because
                // RequestCacheBase gives them no permission test.
                MemoryCacheBroker();
                MemoryCacheRmbExchangeRate();
                MemoryCacheExchange();
                MemoryCacheExchangeChange();
                MemoryCacheGoodsGroupConfig();
                MemoryCacheIndexComponent();
                MemoryCacheQuoteCategory();
                MemoryCacheSector();//板块
                // Must run before the Warrent, Financial and StaticIndex steps, which read or
                // filter against the GoodsBaseData table it publishes.
                MemoryCacheGoods();
                MemoryCacheWarrent();
                MemoryCacheFinancial();

                MemoryCacheStaticIndex();
                MemoryCacheKeysWizard();
            }
            // Afterwards the dictionary is empty: Caches returns nothing, and UpdateTable ignores
            // server replies until the next Load round.
            DisposeAndClear();
        }

        /// <summary>
        /// Adds a Broker for each code not yet known. On new and existing brokers alike it sets
        /// Abbreviation, and sets Name when that column exists. Rows are copied whatever their
        /// IsValid value.
        /// </summary>
        private static void MemoryCacheBroker()
        {
            if (caches.ContainsKey(CacheType.BrokerCode))
            {
                DataTable dt = caches[CacheType.BrokerCode];
                Broker broker = null;
                foreach (DataRow dr in dt.Rows)
                {
                    // Concatenating with string.Empty turns DBNull into an empty string instead of
                    // throwing; the same pattern is used throughout the copy methods.
                    string code = string.Empty + dr["BrokerCode"];
                    if (!BrokerManager.Brokers.Contains(code))
                    {
                        broker = new Broker(code);
                        BrokerManager.Brokers.Add(broker);
                    }
                    else
                    {
                        broker = BrokerManager.Brokers[code];
                    }
                    broker.Abbreviation = string.Empty + dr["Abbr"];
                    if (dt.Columns.Contains("Name"))
                    {
                        broker.Name = string.Empty + dr["Name"];
                    }
                }
            }
        }
        #region 证券衍生类数据内存缓存
        /// <summary>
        /// Builds the WarrantsCollect memory table from the domestic warrant table and then the HK
        /// one, keyed by Exchange plus GoodsCode. Codes starting with T, in either case, are
        /// skipped. A warrant whose expiry date parses and lies before ServerTimeNow is left out;
        /// when GoodsBaseData exists, its goods row is deleted there too. Duplicate keys are
        /// dropped silently, so a domestic row wins over an HK row with the same key.
        /// </summary>
        private static void MemoryCacheWarrent()
        {
            if (!caches.ContainsKey(CacheType.DomesticWarrant)
                && !caches.ContainsKey(CacheType.HKWarrant))
                return;
            DataTable dt = new DataTable();
            dt.Locale = CultureInfo.CurrentCulture;
            dt.Columns.AddRange(CommonControl.Caches.InitWarrentColumn());
            dt.PrimaryKey = new DataColumn[] { dt.Columns["Exchange"], dt.Columns["GoodsCode"] };
            DataRow drCache = null;
            DataRow drExist = null;
            DataTable table = null;
            if (CommonControl.Caches.MemoryData.ContainsKey(MemoryCacheType.GoodsBaseData))
            {
                table = CommonControl.Caches.MemoryData[MemoryCacheType.GoodsBaseData];
                // MemoryCacheGoods has just added the GoodsBaseData rows. Accepting them first
                // makes Delete below mark rows as Deleted instead of detaching them.
                table.AcceptChanges();
            }
            if (caches.ContainsKey(CacheType.DomesticWarrant))
            {
                DataTable cacheTable = caches[CacheType.DomesticWarrant];
                foreach (DataRow cacheRow in cacheTable.Rows)
                {
                    string code = string.Empty + cacheRow["WrtCode"];
                    code = code.Trim();
                    if (!code.StartsWith("T", StringComparison.OrdinalIgnoreCase))
                    {
                        drCache = dt.NewRow();
                        drCache["Exchange"] = cacheRow["Exchange"];
                        drCache["GoodsCode"] = code;
                        drCache["MaturityDate"] = cacheRow["expirydate"];
                        DateTime time = DateTime.MinValue;
                        // An unparsable or empty expiry date keeps the warrant, because the expiry
                        // check below is skipped for MinValue.
                        if (!DateTime.TryParse(drCache["MaturityDate"].ToString(), out time))
                        {
                            time = DateTime.MinValue;
                        }
                        if (time != DateTime.MinValue)
                        {
                            TimeSpan span = time - ApplicationParamater.ServerTimeNow;
                            // Expiry is measured against server time: a maturity one day in the
                            // past gives a TotalDays of about -1 and drops the warrant. When
                            // GoodsBaseData is absent, expired warrants are kept.
                            if (span.TotalDays < 0 && table != null)
                            {
                                drExist = table.Rows.Find(new object[] { cacheRow["Exchange"], code });
                                if (drExist != null)
                                {
                                    drExist.Delete();
                                }
                                continue;
                            }
                        }
                        string direction = string.Empty + cacheRow["WrtSort"];
                        char aDir = '\0';
                        // WrtSort must be exactly one character. Otherwise TryParse leaves '\0',
                        // no case matches, and Direction and WarrantsSort stay unset.
                        Char.TryParse(direction, out aDir);
                        // For example, WrtSort "3" becomes Direction 'C' with WarrantsSort 1,
                        // while "C" itself becomes 'C' with WarrantsSort 3.
                        switch (aDir)
                        {
                            case 'C':
                                drCache["Direction"] = 'C';
                                drCache["WarrantsSort"] = 3;
                                break;
                            case 'P':
                                drCache["Direction"] = 'P';
                                drCache["WarrantsSort"] = 3;
                                break;
                            case '1':
                                drCache["Direction"] = '1';
                                drCache["WarrantsSort"] = 4;
                                break;
                            case '2':
                                drCache["Direction"] = '2';
                                drCache["WarrantsSort"] = 4;
                                break;
                            case '3':
                                drCache["Direction"] = 'C';
                                drCache["WarrantsSort"] = 1;
                                break;
                            case '4':
                                drCache["Direction"] = 'P';
                                drCache["WarrantsSort"] = 1;
                                break;
                        }
                        drCache["Nature"] = cacheRow["WrtCharacter"];
                        drCache["Cbbc"] = cacheRow["Class"];
                        drCache["ListingDate"] = cacheRow["Wrtlistingdate"];
                        drCache["Issuer"] = cacheRow["Issuer"];
                        drCache["IssuerName"] = cacheRow["IssuerSName"];
                        try
                        {
                            // Add throws on a duplicate Exchange plus GoodsCode, and the catch
                            // keeps the first row with that key.
                            dt.Rows.Add(drCache);
                        }
                        catch
                        { }
                    }
                }
            }
            {
                if (caches.ContainsKey(CacheType.HKWarrant))
                {
                    DataTable cacheTable = caches[CacheType.HKWarrant];
                    foreach (DataRow cacheRow in cacheTable.Rows)
                    {
                        string code = string.Empty + cacheRow["WrtCode"];
                        code = code.Trim();
                        // Same rules as the domestic loop. A row whose key a domestic warrant
                        // already took is dropped by the catch below.
                        if (!code.StartsWith("T", StringComparison.OrdinalIgnoreCase))
                        {
                            drCache = dt.NewRow();
                            drCache["Exchange"] = cacheRow["Exchange"];
                            drCache["GoodsCode"] = code;
                            drCache["MaturityDate"] = cacheRow["expirydate"];
                            DateTime time = DateTime.MinValue;
                            if (!DateTime.TryParse(drCache["MaturityDate"].ToString(), out time))
                            {
                                time = DateTime.MinValue;
                            }
                            if (time != DateTime.MinValue)
                            {
                                TimeSpan span = time - ApplicationParamater.ServerTimeNow;
                                if (span.TotalDays < 0 && table != null)
                                {
                                    drExist = table.Rows.Find(new object[] { cacheRow["Exchange"], code });
                                    if (drExist != null)
                                    {
                                        drExist.Delete();
                                    }
                                    continue;
                                }
                            }
                            string direction = string.Empty + cacheRow["WrtSort"];
                            char aDir = '\0';
                            Char.TryParse(direction, out aDir);
                            switch (aDir)
                            {
                                case 'C':
                                    drCache["Direction"] = 'C';
                                    drCache["WarrantsSort"] = 3;
                                    break;
                                case 'P':
                                    drCache["Direction"] = 'P';
                                    drCache["WarrantsSort"] = 3;
                                    break;
                                case '1':
                                    drCache["Direction"] = '1';
                                    drCache["WarrantsSort"] = 4;
                                    break;
                                case '2':
                                    drCache["Direction"] = '2';
                                    drCache["WarrantsSort"] = 4;
                                    break;
                                case '3':
                                    drCache["Direction"] = 'C';
                                    drCache["WarrantsSort"] = 1;
                                    break;
                                case '4':
                                    drCache["Direction"] = 'P';
                                    drCache["WarrantsSort"] = 1;
                                    break;
                            }
                            drCache["Nature"] = cacheRow["WrtCharacter"];
                            drCache["Cbbc"] = cacheRow["Class"];
                            drCache["ListingDate"] = cacheRow["Wrtlistingdate"];
                            drCache["Issuer"] = cacheRow["Issuer"];
                            drCache["IssuerName"] = cacheRow["IssuerSName"];
                            try
                            {
                                dt.Rows.Add(drCache);
                            }
                            catch
                            { }
                        }
                    }
                }
                // The table is published whenever either warrant table exists, even if every row
                // was filtered out.
                CommonControl.Caches.Add(MemoryCacheType.WarrantsCollect, dt);
            }
        }
        /// <summary>
        /// Builds FinancialDataCollect from the domestic financial table and then the HK one, keyed
        /// by ExchangeCode plus GoodsCode. When GoodsBaseData exists, only securities present there
        /// are kept, so the permission test applied by MemoryCacheGoods carries over. Codes
        /// starting with T are skipped. Domestic and HK rows fill partly different target columns.
        /// </summary>
        private static void MemoryCacheFinancial()
        {
            if (!caches.ContainsKey(CacheType.DomesticFinancialData)
                && !caches.ContainsKey(CacheType.HKFinancialData))
                return;
            DataTable dt = null;
            DataTable table = null;
            if (CommonControl.Caches.MemoryData.ContainsKey(MemoryCacheType.GoodsBaseData))
            {
                table = CommonControl.Caches.MemoryData[MemoryCacheType.GoodsBaseData];
                // Committing here also removes the goods rows that MemoryCacheWarrent marked
                // Deleted, so expired warrants no longer match in the lookups below.
                table.AcceptChanges();
            }
            dt = new DataTable();
            dt.Locale = CultureInfo.CurrentCulture;
            dt.Columns.AddRange(CommonControl.Caches.InitFinancialColumn());
            dt.PrimaryKey = new DataColumn[] { dt.Columns["ExchangeCode"], dt.Columns["GoodsCode"] };
            DataRow dr = null;
            if (caches.ContainsKey(CacheType.DomesticFinancialData))
            {
                DataTable cacheTable = caches[CacheType.DomesticFinancialData];
                foreach (DataRow cacheDr in cacheTable.Rows)
                {
                    string secCode = string.Empty + cacheDr["SecCode"];
                    secCode = secCode.Trim();
                    string exchange = string.Empty + cacheDr["Exchange"];
                    exchange = exchange.Trim();
                    // SecCode is trimmed the same way MemoryCacheGoods trims it, so the lookup key
                    // matches the stored one.
                    if (table != null)
                    {
                        DataRow drExist = table.Rows.Find(new object[] { exchange, secCode });
                        if (drExist == null)
                        {
                            continue;
                        }
                    }
                    if (!secCode.StartsWith("T", StringComparison.OrdinalIgnoreCase))
                    {
                        dr = dt.NewRow();
                        dr["ExchangeCode"] = exchange;
                        dr["GoodsCode"] = secCode;
                        try
                        {
                            // The row is added before its values are filled, so a duplicate key is
                            // rejected early and the catch skips the whole row.
                            dt.Rows.Add(dr);
                        }
                        catch
                        {
                            continue;
                        }
                        dr["Eps"] = cacheDr["EPSBasic"];
                        dr["YearEps"] = cacheDr["EPS1"];
                        dr["NegotiableShares"] = cacheDr["LShares"];
                        dr["TotalShares"] = cacheDr["TShares"];
                        dr["Naps"] = cacheDr["nta"];
                        dr["Naps1"] = cacheDr["nta1"];
                        dr["NetAssets"] = cacheDr["shequity"];
                        dr["NetProfit"] = cacheDr["shprofit"];
                        dr["FinancialState"] = cacheDr["type"];

                        dr["OperatingIncome"] = cacheDr["OIncome"];
                        dr["Roe"] = cacheDr["ROE"];
                        dr["NetProfitRate"] = cacheDr["NPR"];
                        dr["NetProfitGrowthRate"] = cacheDr["NPGR"];
                        dr["CashFlowPerShare"] = cacheDr["CFPS"];
                        dr["DividendPerShare"] = cacheDr["cashpshare1"];
                        dr["Currency"] = cacheDr["currency"];
                        dr["ReportCurrency"] = cacheDr["CashCurr"];
                        dr["EndDate"] = cacheDr["EndDate"];
                        dr["Cps"] = cacheDr["Cps"];
                        dr["Ups"] = cacheDr["Ups"];
                        dr["Cenps"] = cacheDr["CENetPS"];
                        dr= null;
                    }
                }
            }
            {
                if (caches.ContainsKey(CacheType.HKFinancialData))
                {
                    DataTable cacheTable = caches[CacheType.HKFinancialData];
                    foreach (DataRow cacheDr in cacheTable.Rows)
                    {
                        string secCode = string.Empty + cacheDr["SecCode"];
                        secCode = secCode.Trim();
                        string exchange = string.Empty + cacheDr["Exchange"];
                        exchange = exchange.Trim();
                        if (table != null)
                        {
                            DataRow drExist = table.Rows.Find(new object[] { exchange, secCode });
                            if (drExist == null)
                            {
                                continue;
                            }
                        }
                        if (!secCode.StartsWith("T", StringComparison.OrdinalIgnoreCase))
                        {
                            dr = dt.NewRow();
                            dr["ExchangeCode"] = exchange;
                            dr["GoodsCode"] = secCode;
                            dt.Rows.Add(dr);
                            dr["Eps"] = cacheDr["EPSBasic"];
                            dr["YearEps"] = cacheDr["EPS1"];
                            dr["NegotiableShares"] = cacheDr["LShares"];
                            dr["TotalShares"] = cacheDr["TShares"];
                            dr["Naps"] = cacheDr["nta"];
                            dr["Naps1"] = cacheDr["nta1"];
                            dr["NetAssets"] = cacheDr["shequity"];
                            dr["NetProfit"] = cacheDr["shprofit"];
                            dr["FinancialState"] = cacheDr["type"];

                            dr["NetOperatingIncome"] = cacheDr["ProfitFO"];
                            dr["OperatingIncome"] = cacheDr["OIncome"];
                            dr["OperatingProfitRatio"] = cacheDr["OPR"];

                            dr["Roe"] = cacheDr["ROE"];
                            dr["NetProfitRate"] = cacheDr["NPR"];
                            dr["NetProfitGrowthRate"] = cacheDr["NPGR"];
                            dr["FreeCashFlow"] = cacheDr["P_FCF"];
                            dr["LastDps"] = cacheDr["LastCashPShare"];
                            dr["DividendPerShare"] = cacheDr["cashpshare"];
                            dr["DividendPerShare1"] = cacheDr["cashpshare1"];
                            dr["DividendRatio"] = cacheDr["DivE"];
                            dr["AssetLiabilityRatio"] = cacheDr["LAR"];
                            dr["CapitalAdequacyRatio"] = cacheDr["CAR"];
                            dr["Currency"] = cacheDr["currency"];
                            dr["ReportCurrency"] = cacheDr["CashCurr"];
                            dr["EndDate"] = cacheDr["EndDate"];
                            dr = null;
                        }
                    }
                }
                // The table is published whenever either financial table exists.
                CommonControl.Caches.Add(MemoryCacheType.FinancialDataCollect, dt);
            }
        }
        /// <summary>
        /// Registers each exchange code not yet known, taking Abbr as its abbreviation and CAbbr1
        /// as its name; existing exchanges are not updated. It indexes caches[Exchange] directly,
        /// which throws KeyNotFoundException if that table is missing. When a nominal quote exists,
        /// its exchange is also added under NominalExchangeAbbr.
        /// </summary>
        private static void MemoryCacheExchange()
        {
            DataTable dt = caches[CacheType.Exchange];
            foreach (DataRow dr in dt.Rows)
            {
                string code = string.Empty + dr["Code"];
                if (!ExchangeManager.Exchanges.Contains(code))
                {
                    Exchange ex = new Exchange(code);
                    ex.Abbreviation = string.Empty + dr["Abbr"];
                    ex.Name = string.Empty + dr["CAbbr1"];
                    ExchangeManager.Exchanges.Add(ex);
                }
            }
            if (QuoteCategoryManager.HasNominalQuote
                && !ExchangeManager.Exchanges.Contains(QuoteCategoryManager.NominalExchangeCode))
            {
                Exchange ex = new Exchange(QuoteCategoryManager.NominalExchangeCode);
                ex.Abbreviation = QuoteCategoryManager.NominalExchangeAbbr;
                ex.Name = QuoteCategoryManager.NominalExchangeAbbr;
                ExchangeManager.Exchanges.Add(ex);
            }
        }
        /// <summary>
        /// Adds an ExchangeChange for each valid row whose key is new. The key joins Code, Sort and
        /// the default text of ChangeDate; for example code "AB" and sort 2 give "AB2" followed by
        /// the date text. The direct casts need non-null IsValid, Sort and ChangeDate values.
        /// </summary>
        private static void MemoryCacheExchangeChange()
        {
            DataTable dt = caches[CacheType.ExchangeChange];
            foreach (DataRow dr in dt.Rows)
            {
                int valid = (int)dr["Isvalid"];
                if (valid == 1)
                {
                    string code = string.Empty + dr["Code"];
                    int sort = (int)dr["Sort"];
                    DateTime time = (DateTime)dr["ChangeDate"];
                    string key = code + sort + time;
                    if (!ExchangeManager.ChangeList.Contains(key))
                    {
                        ExchangeChange exchangeChange = new ExchangeChange(code, sort, time);
                        exchangeChange.Mark = string.Empty + dr["Mark"];
                        ExchangeManager.ChangeList.Add(exchangeChange);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds SectorManager.Sectors and OfficialSectors from scratch using only valid rows.
        /// Codes are trimmed, and the first row for a code wins.
        /// </summary>
        private static void MemoryCacheSector()
        {
            if (caches.ContainsKey(CacheType.Sector))
            {
                DataTable dt = caches[CacheType.Sector];
                SectorManager.Sectors.Clear();
                int validTemp = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    validTemp = (int)dr["Isvalid"];
                    if (validTemp == 1)
                    {
                        string code = dr["Code"].ToString().Trim();
                        if (!SectorManager.Sectors.Contains(code))
                        {
                            Sector s = new Sector(code);
                            s.Name = string.Empty + dr["Name"];
                            SectorManager.Sectors.Add(s);
                        }
                    }
                }
            }
            {
                if (caches.ContainsKey(CacheType.OfficialSector))
                {
                    DataTable dt = caches[CacheType.OfficialSector];
                    SectorManager.OfficialSectors.Clear();
                    int validTemp = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        validTemp = (int)dr["Isvalid"];
                        if (validTemp == 1)
                        {
                            string code = dr["Code"].ToString().Trim();
                            if (!SectorManager.OfficialSectors.Contains(code))
                            {
                                Sector s = new Sector(code);
                                s.Name = string.Empty + dr["Name"];
                                SectorManager.OfficialSectors.Add(s);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces QuoteCategoryManager.StaticIndex with the indexes whose vercode equals
        /// UserGroupCode. It keeps only those whose Exchange plus IndexCode exists in
        /// GoodsBaseData. MemoryData is indexed without a check, so GoodsBaseData must already be
        /// published, as Hang ensures.
        /// </summary>
        private static void MemoryCacheStaticIndex()
        {
            if (caches.ContainsKey(CacheType.StaticIndexCollect))
            {
                // The second Select argument sorts the matches by id, which fixes the order of the
                // resulting index collection.
                DataRow[] drs = caches[CacheType.StaticIndexCollect].Select("vercode='" + PremissionHelper.UserGroupCode + "'", "id");
                StaticIndexCollection indexes = new StaticIndexCollection();
                DataTable exist = CommonControl.Caches.MemoryData[MemoryCacheType.GoodsBaseData];
                foreach (DataRow dr in drs)
                {
                    DataRow existDr = exist.Rows.Find(new object[] { dr["Exchange"], dr["IndexCode"] });
                    if (existDr != null)
                    {
                        StaticIndex index = new StaticIndex(string.Empty + dr["Exchange"], string.Empty + dr["IndexCode"]);
                        if (!indexes.Contains(index))
                        {
                            indexes.Add(index);
                            // Name is set only for the first occurrence of an index; later rows
                            // for the same index are ignored.
                            index.Name = string.Empty + dr["showname"];
                        }
                    }
                }
                QuoteCategoryManager.StaticIndex = indexes;
            }
        }
        /// <summary>
        /// Copies every IndexComponent row, whatever its isvalid value, into a new Index memory
        /// table of IndexCode, Exchange and GoodsCode.
        /// </summary>
        private static void MemoryCacheIndexComponent()
        {
            if (caches.ContainsKey(CacheType.IndexComponent))
            {
                DataTable dt = caches[CacheType.IndexComponent];
                DataTable table = null;
                table = new DataTable();
                table.Locale = CultureInfo.CurrentCulture;
                table.Columns.AddRange(CommonControl.Caches.InitIndexComponentColumn());
                DataRow drCache = null;
                foreach (DataRow dr in dt.Rows)
                {
                    string code = string.Empty + dr["IndexCode"];
                    drCache = table.NewRow();
                    drCache["IndexCode"] = code;
                    table.Rows.Add(drCache);
                    drCache["Exchange"] = dr["Exchange"];
                    drCache["GoodsCode"] = dr["SecCode"];
                    drCache = null;
                }
                CommonControl.Caches.Add(MemoryCacheType.Index, table);
            }
        }
        /// <summary>
        /// Adds the quote column layouts from QuoteHead and QuoteHeadDetail to both
        /// QuoteCategoryManager.Default and CurrentSource. A head already present in a dictionary
        /// is left untouched. Each head collects the detail rows with the same HeadCode, so the
        /// work grows with heads times details.
        /// </summary>
        private static void MemoryCacheQuoteCategory()
        {
            if (caches.ContainsKey(CacheType.QuoteHead)
                && caches.ContainsKey(CacheType.QuoteHeadDetail))
            {
                DataTable head = caches[CacheType.QuoteHead];
                DataTable detail = caches[CacheType.QuoteHeadDetail];
                QuoteCategoryDictionary list = QuoteCategoryManager.Default;
                foreach (DataRow dr in head.Rows)
                {
                    int id = (int)dr["headCode"];
                    if (list.Find((QuoteCategory)id) == null)
                    {
                        // Full-width commas become ASCII commas and spaces are removed; for
                        // example "1， 2, 3" becomes "1,2,3".
                        string sortStr = dr["Sort"].ToString().Replace("，", ",").Replace(" ", "");
                        QuoteCategoryHead headItem = new QuoteCategoryHead((QuoteCategory)id, sortStr, dr["type"].ToString()); ;
                        Collection<QuoteCategoryDetail> col = new Collection<QuoteCategoryDetail>();
                        foreach (DataRow d in detail.Rows)
                        {
                            if ((int)d["HeadCode"] == id)
                            {
                                int defaultFlag = 0;
                                // An empty or non-numeric isdefault counts as 0, meaning not
                                // default; any other number marks the column as a default.
                                if (!int.TryParse(d["isdefault"].ToString(), out defaultFlag))
                                {
                                    defaultFlag = 0;
                                }
                                string name = d["name"].ToString();
                                name = QuoteCategoryManager.MapField(name);
                                QuoteCategoryDetail detailItem = new QuoteCategoryDetail(name, (int)d["width"], defaultFlag != 0);
                                col.Add(detailItem);
                            }
                        }
                        list.Add(headItem, col);
                    }
                }
                // The second pass repeats the same build for CurrentSource, so each dictionary
                // gets its own head and detail objects.
                list = QuoteCategoryManager.CurrentSource;
                foreach (DataRow dr in head.Rows)
                {
                    int id = (int)dr["headCode"];
                    if (list.Find((QuoteCategory)id) == null)
                    {
                        string sortStr = dr["Sort"].ToString().Replace("，", ",").Replace(" ", "");
                        QuoteCategoryHead headItem = new QuoteCategoryHead((QuoteCategory)id, sortStr, dr["type"].ToString());
                        Collection<QuoteCategoryDetail> col = new Collection<QuoteCategoryDetail>();
                        foreach (DataRow d in detail.Rows)
                        {
                            if ((int)d["HeadCode"] == id)
                            {
                                int defaultFlag = 0;
                                if (!int.TryParse(d["isdefault"].ToString(), out defaultFlag))
                                {
                                    defaultFlag = 0;
                                }
                                string name = d["name"].ToString();
                                name = QuoteCategoryManager.MapField(name);
                                QuoteCategoryDetail detailItem = new QuoteCategoryDetail(name, (int)d["width"], defaultFlag != 0);
                                col.Add(detailItem);
                            }
                        }
                        list.Add(headItem, col);
                    }
                }
            }
        }
        /// <summary>
        /// Holding GroupConfigManager.SyncRoot, it creates or updates one GoodsGroupConfig per
        /// exchange and goods type from GoodsGroupInfo. It then applies each Exchange row's trading
        /// times to the matching configs. RequestExchangeDate is called only after the lock is
        /// released.
        /// </summary>
        private static void MemoryCacheGoodsGroupConfig()
        {
            object o;
            // Monitor.Enter paired with the finally block releases the lock even if a row throws.
            Monitor.Enter(o = GroupConfigManager.SyncRoot);
            try
            {
                GroupConfigCollection configs = GroupConfigManager.Configs;
                DataTable t = caches[CacheType.GoodsGroupInfo];
                foreach (DataRow dr in t.Rows)
                {
                    string exchange = string.Empty + dr["Exchange"];
                    int valueTemp = 0;
                    if (!Int32.TryParse(dr["Sort"].ToString(), out valueTemp))
                    {
                        valueTemp = 0;
                    }
                    // Configs are keyed as the exchange code, a space and the goods type number;
                    // for example exchange "AB" with Sort 2 gives "AB 2". An unparsable Sort
                    // counts as 0.
                    GoodsType type = (GoodsType)valueTemp;
                    string key = exchange + " " + (int)type;
                    GoodsGroupConfig config = null;
                    if (configs.Contains(key))
                    {
                        config = configs[key];
                    }
                    else
                    {
                        config = new GoodsGroupConfig(exchange, type);
                        configs.Add(config);
                    }
                    // HasVolume is only ever set to true here; a later row without "Y" does not
                    // clear it.
                    if (string.Equals(string.Empty + dr["Isvolume"], "Y", StringComparison.OrdinalIgnoreCase)) config.HasVolume = true;
                    int value = 0;
                    if (!Int32.TryParse(string.Empty + dr["Graph"], out value))
                    {
                        value = 0;
                    }
                    config.DefaultCycle = (CycleType)value;
                    int meanType = 0;
                    if (!Int32.TryParse(string.Empty + dr["MeanType"], out meanType))
                    {
                        meanType = 0;
                    }
                    config.AverageLineMode = (AveragePriceCalculateMode)meanType;
                }
                DataTable exch = caches[CacheType.Exchange];

                foreach (DataRow dr in exch.Rows)
                {
                    string exchange = string.Empty + dr["Code"];
                    int valueTemp = 0;
                    if (!Int32.TryParse(dr["Sort"].ToString(), out valueTemp))
                    {
                        valueTemp = 0;
                    }
                    GoodsType type = (GoodsType)valueTemp;
                    string key = exchange + " " + (int)type;
                    GoodsGroupConfig config = null;
                    // A Block-type Exchange row updates every config of that exchange, and a new
                    // Block config is created only when none exists yet. For example, configs "AB
                    // 1" and "AB 2" both take their times from one Block row for AB.
                    if (type == GoodsType.Block)
                    {
                        int cnt = UpdateGroupConfigByExchange(exchange, dr);
                        if (cnt != 0)
                        {
                            continue;
                        }
                        config = new GoodsGroupConfig(exchange, type);
                        configs.Add(config);
                    }
                    else if (configs.Contains(key))
                    {
                        config = configs[key];
                    }
                    else
                    {
                        config = new GoodsGroupConfig(exchange, type);
                        configs.Add(config);
                    }
                    // A non-Block row updates only the config with the exact key.
                    UpdateGroupConfigByExchange(config, dr);
                }
            }
            finally
            {
                Monitor.Exit(o);
            }
            LinkerManager.RequestExchangeDate();
        }
        /// <summary>
        /// Copies every RmbRate row into a new ImportantRmbExchangeRate table. It indexes
        /// caches[RmbRate] directly, relying on RmbRate always being loaded.
        /// </summary>
        private static void MemoryCacheRmbExchangeRate()
        {
            DataTable tableCache = caches[CacheType.RmbRate];
            DataTable table = new DataTable();
            table.Columns.AddRange(CommonControl.Caches.InitRmbRateColumn());
            DataRow dr = null;
            foreach (DataRow drCache in tableCache.Rows)
            {
                dr = table.NewRow();
                dr["endDate"] = drCache["endDate"];
                dr["hjpy"] = drCache["hjpy"];
                dr["onegbp"] = drCache["onegbp"];
                dr["onehkd"] = drCache["onehkd"];
                dr["oneusd"] = drCache["oneusd"];
                dr["oneeur"] = drCache["oneeur"];
                table.Rows.Add(dr);
            }
            CommonControl.Caches.Add(MemoryCacheType.ImportantRmbExchangeRate, table);
        }
        /// <summary>
        /// Applies one Exchange row to every config with that exchange code and returns how many
        /// configs it changed. A return of 0 tells the caller to create a config.
        /// </summary>
        private static int UpdateGroupConfigByExchange(string exchangeCode, DataRow dr)
        {
            int cnt = 0;
            foreach (GoodsGroupConfig config in GroupConfigManager.Configs)
            {
                if (config.ExchangeCode == exchangeCode)
                {
                    UpdateGroupConfigByExchange(config, dr);
                    cnt++;
                }
            }
            return cnt;
        }
        /// <summary>
        /// Writes one Exchange row's OpenTimes, scale, stylecode and trading times into a config,
        /// rebuilding its Time list from scratch. The clear time goes first as CloseIdle, then each
        /// non-empty open and close time in order. For example, Cleartime "08:00", OpenTime1
        /// "09:30" and CloseTime1 "11:30" give three entries. A nominal-exchange config that
        /// already has a Mark is left unchanged.
        /// </summary>
        private static void UpdateGroupConfigByExchange(GoodsGroupConfig config, DataRow dr)
        {
            if (config.ExchangeCode == QuoteCategoryManager.NominalExchangeCode
                && config.Mark != null)
            { return; }
            config.Mark = string.Empty + dr["OpenTimes"];
            int value = 60;
            if (!Int32.TryParse(string.Empty + dr["scale"], out value))
            {
                // Int32.TryParse writes 0 when parsing fails, so the default of 60 has to be
                // restored afterwards.
                value = 60;
            }
            config.Scale = value;
            int valueTemp = 0;
            if (!Int32.TryParse(string.Empty + dr["stylecode"], out valueTemp))
            {
                valueTemp = 0;
            }
            config.QuoteCategory = (QuoteCategory)valueTemp;
            config.Time.Clear();
            if (!string.IsNullOrEmpty(string.Empty + dr["Cleartime"]))
            {
                config.Time.Add(new TradeTime(FormatHelper.DateTimeFromTimeString(string.Empty + dr["Cleartime"], false), TradeTimeType.CloseIdle));
            }
            if (!string.IsNullOrEmpty(string.Empty + dr["OpenTime1"]))
            {
                config.Time.Add(new TradeTime(FormatHelper.DateTimeFromTimeString(string.Empty + dr["OpenTime1"], false), TradeTimeType.Open));
            }
            if (!string.IsNullOrEmpty(string.Empty + dr["CloseTime1"]))
            {
                config.Time.Add(new TradeTime(FormatHelper.DateTimeFromTimeString(string.Empty + dr["CloseTime1"], false), TradeTimeType.Close));
            }
            if (!string.IsNullOrEmpty(string.Empty + dr["OpenTime2"]))
            {
                config.Time.Add(new TradeTime(FormatHelper.DateTimeFromTimeString(string.Empty + dr["OpenTime2"], false), TradeTimeType.Open));
            }
            if (!string.IsNullOrEmpty(string.Empty + dr["CloseTime2"]))
            {
                config.Time.Add(new TradeTime(FormatHelper.DateTimeFromTimeString(string.Empty + dr["CloseTime2"], false), TradeTimeType.Close));
            }
            if (!string.IsNullOrEmpty(string.Empty + dr["OpenTime3"]))
            {
                config.Time.Add(new TradeTime(FormatHelper.DateTimeFromTimeString(string.Empty + dr["OpenTime3"], false), TradeTimeType.Open));
            }
            if (!string.IsNullOrEmpty(string.Empty + dr["CloseTime3"]))
            {
                config.Time.Add(new TradeTime(FormatHelper.DateTimeFromTimeString(string.Empty + dr["CloseTime3"], false), TradeTimeType.Close));
            }
        }
        /// <summary>
        /// Returns a new collection holding the configs whose ExchangeCode equals the given code.
        /// Changing that collection does not change GroupConfigManager.Configs.
        /// </summary>
        private static Collection<GoodsGroupConfig> SelectGroupConfig(string exchangeCode)
        {
            Collection<GoodsGroupConfig> cols = new Collection<GoodsGroupConfig>();
            foreach (GoodsGroupConfig config in GroupConfigManager.Configs)
            {
                if (config.ExchangeCode == exchangeCode)
                {
                    cols.Add(config);
                }
            }
            return cols;
        }
        #endregion 证券衍生类数据内存缓存

        #region 证券缓所在内存
        /// <summary>
        /// Builds KeysWizardBase from GoodsBaseInfo: one Exchange-type row for each security the
        /// user has quote permission for, plus the fixed cycle rows. If a table is already
        /// published with at least as many Exchange-type rows as GoodsBaseInfo has rows, that table
        /// is kept. The new table is published while holding KeysWizard.SyncObj.
        /// </summary>
        private static void MemoryCacheKeysWizard()
        {
            if (caches.ContainsKey(CacheType.GoodsBaseInfo)
                && caches.ContainsKey(CacheType.Exchange))
            {
                DataTable table = caches[CacheType.GoodsBaseInfo];
                if (CommonControl.Caches.MemoryData.ContainsKey(MemoryCacheType.KeysWizardBase))
                {
                    // Count check: with 5000 goods rows, 5000 existing Exchange-type rows keep the
                    // old table, while 4999 trigger a rebuild.
                    DataRow[] rows = CommonControl.Caches.MemoryData[MemoryCacheType.KeysWizardBase].Select("Type='" + (int)KeyWizardTypes.Exchange + "'");
                    if (rows.Length >= table.Rows.Count)
                    {
                        return;
                    }
                }
                DataTable exch = caches[CacheType.Exchange];

                DataTable goodsSource = new DataTable();
                goodsSource.Columns.AddRange(CommonControl.Caches.InitKeysWizardColumn());
                DataRow dr = null;
                foreach (DataRow goodsdr in table.Rows)
                {
                    dr = goodsSource.NewRow();
                    string exchangecode = goodsdr["Exchange"].ToString();
                    string typecode = goodsdr["Sort"].ToString();
                    // Permission is a substring test for "<exchange>_<sort>_" in QuotePremission;
                    // for example exchange "AB" with sort "2" looks for "AB_2_". MemoryCacheGoods
                    // applies the same test.
                    if (PremissionHelper.QuotePremission.Contains(exchangecode + "_" + typecode + "_"))
                    {

                        dr["Value"] = exchangecode;
                        dr["Value2"] = goodsdr["SecCode"].ToString().Trim();
                        dr["Value3"] = typecode;
                        dr["ChooseCode"] = goodsdr["MarketCode"];
                        dr["Name"] = goodsdr["SName"];
                        // Remark takes abbr from the first Exchange row with that code, and stays
                        // empty when no row matches.
                        DataRow[] row = exch.Select("Code='" + exchangecode + "'");
                        if (row.Length > 0)
                        {
                            dr["Remark"] = row[0]["abbr"];
                        }
                        dr["Spell"] = goodsdr["Spell"];
                        dr["Type"] = (int)KeyWizardTypes.Exchange;
                        goodsSource.Rows.Add(dr);
                    }
                }
                // Cycle rows are appended before the table is published, so readers never see it
                // without them.
                MemoryCycleKeysWizard(goodsSource);
                object o;
                Monitor.Enter(o = KeysWizard.SyncObj);
                try
                {
                    CommonControl.Caches.Add(MemoryCacheType.KeysWizardBase, goodsSource);
                }
                finally
                {
                    Monitor.Exit(o);
                }
            }
        }
        /// <summary>
        /// Removes any Cycle-type rows and appends the fixed list of cycle shortcuts. Several pairs
        /// share a Value, such as 1120 with ChooseCode "96" and "RKX", so two shortcuts select the
        /// same cycle. Some rows get a fixed Spell; the rest derive Spell from Name through
        /// ConvertHelper.GetPinYinFromChsWord.
        /// </summary>
        private static void MemoryCycleKeysWizard(DataTable datatable)
        {
            // A table built by MemoryCacheKeysWizard holds only Exchange-type rows at this point,
            // so this delete matters only when a table that already has Cycle rows is passed in.
            DataRow[] drs = datatable.Select("Type=" + (int)KeyWizardTypes.Cycle);
            if (drs.Length > 0)
            {
                foreach (DataRow dr in drs)
                {
                    dr.Delete();
                }
            }
            {
                DataRow dr = datatable.NewRow();
                dr["Value"] = 0;
                dr["ChooseCode"] = "JSX";
                dr["Name"] = "即时线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 2;
                dr["ChooseCode"] = "FST";
                dr["Name"] = "分时图";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1;
                dr["ChooseCode"] = "91";
                dr["Name"] = "1分钟线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = "1FKX";
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);


                dr = datatable.NewRow();
                dr["Value"] = 3;
                dr["ChooseCode"] = "3FKX";
                dr["Name"] = "3分钟";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 5;
                dr["ChooseCode"] = "92";
                dr["Name"] = "5分钟";
                dr["Remark"] = "Cycle";
                dr["Spell"] = "5FKX";
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 10;
                dr["ChooseCode"] = "10FKX";
                dr["Name"] = "10分钟";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);
                dr = datatable.NewRow();

                dr["Value"] = 15;
                dr["ChooseCode"] = "93";
                dr["Name"] = "15分钟";
                dr["Remark"] = "Cycle";
                dr["Spell"] = "15FKX";
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 30;
                dr["ChooseCode"] = "94";
                dr["Name"] = "30分钟";
                dr["Remark"] = "Cycle";
                dr["Spell"] = "30FKX";
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 60;
                dr["ChooseCode"] = "95";
                dr["Name"] = "60分钟";
                dr["Remark"] = "Cycle";
                dr["Spell"] = "60FKX";
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1120;
                dr["ChooseCode"] = "96";
                dr["Name"] = "日线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);

                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1120;
                dr["ChooseCode"] = "RKX";
                dr["Name"] = "日Ｋ线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1140;
                dr["ChooseCode"] = "97";
                dr["Name"] = "周线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1140;
                dr["ChooseCode"] = "ZKX";
                dr["Name"] = "周Ｋ线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1150;
                dr["ChooseCode"] = "98";
                dr["Name"] = "月线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1150;
                dr["ChooseCode"] = "YKX";
                dr["Name"] = "月Ｋ线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1160;
                dr["ChooseCode"] = "JKX";
                dr["Name"] = "季Ｋ线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1170;
                dr["ChooseCode"] = "99";
                dr["Name"] = "年线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);

                dr = datatable.NewRow();
                dr["Value"] = 1170;
                dr["ChooseCode"] = "NKX";
                dr["Name"] = "年Ｋ线";
                dr["Remark"] = "Cycle";
                dr["Spell"] = ConvertHelper.GetPinYinFromChsWord(string.Empty + dr["Name"]);
                dr["Type"] = (int)KeyWizardTypes.Cycle;
                datatable.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Builds the GoodsBaseData memory table from GoodsBaseInfo, keyed by Exchange plus trimmed
        /// SecCode. It keeps only securities whose exchange and Sort pass the QuotePremission test,
        /// and the catch skips rows with a repeated key. Nominal-exchange rows from the previous
        /// GoodsBaseData are carried over when missing, and the new table then replaces the old
        /// one.
        /// </summary>
        private static void MemoryCacheGoods()
        {
            DataRow dr = null;
            if (caches.ContainsKey(CacheType.GoodsBaseInfo))
            {
                DataTable cacheTable = caches[CacheType.GoodsBaseInfo];
                // Accepting first ensures no row is in the Deleted state, since reading a deleted
                // row's values below would throw.
                cacheTable.AcceptChanges();
                DataTable table = null;
                table = new DataTable();
                table.Locale = CultureInfo.CurrentCulture;
                table.Columns.AddRange(CommonControl.Caches.InitGoodsColumn());
                table.PrimaryKey = new DataColumn[] { table.Columns["Exchange"], table.Columns["SecCode"] };
                foreach (DataRow cacheDR in cacheTable.Rows)
                {
                    string exchange = string.Empty + cacheDR["Exchange"];
                    string code = string.Empty + cacheDR["SecCode"];
                    code = code.Trim();
                    dr = table.NewRow();
                    dr["Exchange"] = exchange;
                    dr["SecCode"] = code;
                    dr["CompanyCode"] = cacheDR["ComCode"];
                    dr["Name"] = cacheDR["SName"];
                    dr["Sort"] = cacheDR["Sort"];

                    // A row that fails the permission test is created but never added, so it is
                    // discarded.
                    if (PremissionHelper.QuotePremission.Contains(exchange + "_" + dr["Sort"] + "_"))
                    {
                        dr["Sort2"] = cacheDR["Sort2"];
                        dr["SectorCode"] = cacheDR["Sector1"];
                        dr["OfficialSector"] = cacheDR["Sector1Code"];
                        dr["DecimalPlace"] = cacheDR["DPlace"];
                        dr["MiniFluct"] = cacheDR["MinQPrice"];
                        dr["LotSize"] = cacheDR["BoardLot"];
                        dr["MarketCode"] = cacheDR["MarketCode"];
                        dr["PriceUnit"] = cacheDR["WtUnit"];
                        dr["Currency"] = cacheDR["Currency"];
                        dr["RelateCode"] = cacheDR["RelateCode"];
                        dr["ListingDate"] = cacheDR["ListingDate"];
                        dr["ListingStatus"] = cacheDR["ListStatus"];
                        dr["Area"] = cacheDR["Area"];
                        try
                        {
                            table.Rows.Add(dr);
                        }
                        catch
                        {
                            continue;
                        }
                        dr = null;
                    }
                }
                if (CommonControl.Caches.MemoryData.ContainsKey(MemoryCacheType.GoodsBaseData)
                    && QuoteCategoryManager.HasNominalQuote)
                {
                    DataRow[] drs = CommonControl.Caches.MemoryData[MemoryCacheType.GoodsBaseData].Select("exchange='" + QuoteCategoryManager.NominalExchangeCode + "'");
                    foreach (DataRow drn in drs)
                    {
                        string exchange = drn["exchange"].ToString();
                        string code = drn["seccode"].ToString();
                        dr = table.Rows.Find(new object[] { exchange, code });
                        if (dr == null)
                        {
                            // ItemArray copies the old row's values by position, so the old and
                            // new tables must share the column layout from InitGoodsColumn.
                            table.Rows.Add(drn.ItemArray);
                        }
                    }
                }
                // Publishing replaces the previous GoodsBaseData; the later Hang steps read this
                // new table.
                CommonControl.Caches.Add(MemoryCacheType.GoodsBaseData, table);
            }
        }
        #endregion

        #endregion
    }
}
