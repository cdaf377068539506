using System.Text.Json.Nodes;
using NetStore;
using CsBase;
using System.Security.Cryptography;

namespace YunGouOS;

/// <summary>query(yyyyMMdd)
/// 04-微信一对一对账..</summary>
public class GetWxBillInfo : ISignable
{
    /// <summary>
    /// This uses the same signed fields as DownLoadBill: only mch_id and date, sorted ordinally to
    /// date, then mch_id.
    /// </summary>
    public static string[] Keys = ["mch_id", "date"];
    static GetWxBillInfo() => Array.Sort(Keys, string.CompareOrdinal);
    public string[] SignKeys() => Keys;

    /// <summary>
    /// yyyyMMdd
    /// </summary>
    public string date { get; set; }
    public string mch_id { get; set; }
    public string? sign { get; set; }
    public string? SP { get; set; }
}

public class GetWxBillInfoRsp
{
    public int code { get; set; }
    /// <summary>
    /// This is null when the request failed; check code before reading it.
    /// </summary>
    public WxBillInfoData? data { get; set; }
    public string? msg { get; set; }
}

public class WxBillInfoData
{
    /// <summary>
    /// 账户记录添加时间
    /// </summary>
    public string? addTime { get; set; }
    /// <summary>
    /// 账单日期
    /// </summary>
    public string? date { get; set; }
    /// <summary>
    /// 平台商户号
    /// </summary>
    public string? mchId { get; set; }
    /// <summary>
    /// 账单金额
    /// </summary>
    public string? money { get; set; }
    /// <summary>
    /// 账单退款时间
    /// </summary>
    public string? refundTime { get; set; }
    /// <summary>
    /// 账单成功时间
    /// </summary>
    public string? successTime { get; set; }
    /// <summary>
    ///  微信账单对账异常原因
    /// </summary>
    public string? wxBillFaildReason { get; set; }
    /// <summary>
    /// 平台微信账单号
    /// </summary>
    public string? wxBillNo { get; set; }
    /// <summary>
    /// 微信账单处理状态
    /// </summary>
    public string? wxBillStatus { get; set; }
    /// <summary>
    /// 微信账单处理状态
    /// </summary>
    public string? wxBillStatusText { get; set; }
}
