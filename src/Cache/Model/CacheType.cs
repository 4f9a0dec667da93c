using Zalrilia.Apis.Cache;

namespace Zalrilia.Apis.Cache
{
    /// <summary>
    /// 缓存类型
    /// </summary>
    public enum CacheType
    {

        /// <summary>
        /// 其他
        /// </summary>
        Other = 0,

        /// <summary>
        /// 市场费用(52)
        /// </summary>
        MarketCollect = 52,

        /// <summary>
        /// 市场明细(53)
        /// </summary>
        MarketDetail = 53,

        /// <summary>
        /// 静态指数价格(54)
        /// </summary>
        StaticIndexCollect = 54,

        /// <summary>
        /// 交易所(4023)
        /// </summary>
        Exchange = 4023,

        /// <summary>
        /// 兑换汇率(4026)
        /// </summary>
        RmbRate = 4026,

        /// <summary>
        /// 板块(4031)
        /// </summary>
        Sector = 4031,

        /// <summary>
        /// 经纪代码(4033)
        /// </summary>
        BrokerCode = 4033,

        /// <summary>
        /// 报价字段详细(4034)
        /// </summary>
        QuoteHeadDetail = 4034,

        /// <summary>
        /// 报价字段(4035)
        /// </summary>
        QuoteHead = 4035,

        /// <summary>
        /// 指数成分(4036)
        /// </summary>
        IndexComponent = 4036,

        /// <summary>
        /// 商品类(4042)
        /// </summary>
        GoodsGroupInfo = 4042,

        /// <summary>
        /// 经济指标(4044)
        /// </summary>
        EconomyIndex = 4044,

        /// <summary>
        /// 热门板块(4048)
        /// </summary>
        HotPlate = 4048,

        /// <summary>
        /// 标的基础信息(4057)
        /// </summary>
        GoodsBaseInfo = 4057,

        /// <summary>
        /// 港股财务简明(4058)
        /// </summary>
        HKFinancialData = 4058,

        /// <summary>
        /// 国内财务简明(4059)
        /// </summary>
        DomesticFinancialData = 4059,

        /// <summary>
        /// 决证(4060)
        /// </summary>
        HKWarrant = 4060,

        /// <summary>
        /// 国内认证(4061)
        /// </summary>
        DomesticWarrant = 4061,

        /// <summary>
        /// A+H(4062)
        /// </summary>
        AHGoods = 4062,

        /// <summary>
        /// 行业板块(4065)
        /// </summary>
        OfficialSector = 4065,

        /// <summary>
        /// AB股(4066)
        /// </summary>
        ABGoods = 4066,

        /// <summary>
        /// 交易所变更(4090)
        /// </summary>
        ExchangeChange = 4090,

        /// <summary>
        /// 缓存完成
        /// </summary>
        Finished = 9999

    }
}
