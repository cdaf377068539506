/*
 * Request and reply shapes for downloading a trade bill from the payment platform. DownLoadBill is
 * signed over mch_id and date through the ISignable helpers. The reply's data holds a Total
 * summary, the list of WXBill rows and an optional url. Each WXBill row is stored in the WXBill
 * table under payNo plus payRefundNo and can be turned into a store Bill, with RefundOK and PayOK
 * reading its status text.
 */
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using NetStore;
using CsBase;
using System.Security.Cryptography;

namespace YunGouOS;

/// <summary>下载交易账单</summary>
public class DownLoadBill : ISignable
{
    /// <summary>
    /// Sorted to ["date", "mch_id"] because 'd' precedes 'm'; device_info and end_date are sent but
    /// not signed.
    /// </summary>
    public static string[] Keys = ["mch_id", "date"];
    static DownLoadBill() => Array.Sort(Keys, string.CompareOrdinal);
    public string[] SignKeys() => Keys;

    /// <summary>设备号,如果指定,只获取指定设备交易账单,不指定查商户号账单</summary>
    public string? device_info { get; set; }
    /// <summary>终止日期(date和end_date支持最多15天范围查询)</summary>
    public string? end_date { get; set; }
    public string mch_id { get; set; }
    /// <summary>
    /// Nullable here, unlike in the store types, and filled in by Sign.
    /// </summary>
    public string? sign { get; set; }
    public string? SP { get; set; }

    /// <summary>查询日期(格式 yyyyMMdd, 精确到日)</summary>
    public string date { get; set; }
}

/// <summary>返回结果</summary>
public class DownLoadBillRsp
{
    /// <summary>
    /// Payload of a reply: the totals, the rows and an optional url.
    /// </summary>
    public class Data
    {
        public Total total { get; set; }
        /// <summary>
        /// Each row is one payment or refund line, and Bill(WXBill) copies it into the store's Bill
        /// shape.
        /// </summary>
        public WXBill[] list { get; set; }
        public string? url { get; set; }
    }
    public int code { get; set; }
    public string msg { get; set; }
    public Data data { get; set; }
}

/// <summary>
/// Every amount and status is kept as the text received; Total below holds the summed amounts as
/// decimals.
/// </summary>
public class WXBill
{
    /// <summary>
    /// Same key text as Bill.TbKey; a null payRefundNo adds nothing, so payNo "P1" gives "P1.".
    /// </summary>
    [JsonIgnore] public string TbKey => payNo + "." + payRefundNo;

    /// <summary>
    /// 申请退款金额
    /// </summary>
    public string? applyRefundMoney { get; set; }
    /// <summary>
    /// 平台上传的原数据
    /// </summary>
    public string? attach { get; set; }
    /// <summary>
    /// 账单金额
    /// </summary>
    public string? billMoney { get; set; }
    /// <summary>
    /// 支行订单名称
    /// </summary>
    public string? body { get; set; }
    /// <summary>
    /// 币种
    /// </summary>
    public string? currency { get; set; }
    /// <summary>
    /// 订单日期
    /// </summary>
    public string? date { get; set; }
    /// <summary>
    /// 下单设备
    /// </summary>
    public string? deviceInfo { get; set; }
    /// <summary>
    /// 优惠券金额
    /// </summary>
    public string? envelopeAmount { get; set; }
    /// <summary>
    /// 平台商户
    /// </summary>
    public string? mchId { get; set; }
    /// <summary>
    /// 实际支付金额
    /// </summary>
    public string? money { get; set; }
    /// <summary>
    /// 用户唯一信息
    /// </summary>
    public string? openId { get; set; }
    /// <summary>
    /// 平台订单号
    /// </summary>
    public string? orderNo { get; set; }
    /// <summary>
    /// 商户订单号
    /// </summary>
    public string? outTradeNo { get; set; }
    /// <summary>
    /// 支付方式
    /// </summary>
    public string? payBank { get; set; }
    /// <summary>
    /// 支付方订单号(主键)
    /// </summary>
    public string? payNo { get; set; }
    /// <summary>
    /// 支付方退款单号
    /// </summary>
    public string? payRefundNo { get; set; }
    /// <summary>
    /// 支付状态
    /// </summary>
    public string? payStatus { get; set; }
    /// <summary>
    /// 支付类型
    /// </summary>
    public string? payType { get; set; }
    /// <summary>
    /// 平台手续费
    /// </summary>
    public string? poundage { get; set; }
    /// <summary>
    /// 采用费率
    /// </summary>
    public string? rate { get; set; }
    /// <summary>
    /// 优惠券退款金额
    /// </summary>
    public string? refundEnvelopeAmount { get; set; }
    /// <summary>
    /// 退款金额
    /// </summary>
    public string? refundMoney { get; set; }
    /// <summary>
    /// 平台退款订单号
    /// </summary>
    public string? refundNo { get; set; }
    /// <summary>
    /// 退款状态
    /// </summary>
    public string? refundStatus { get; set; }
    /// <summary>
    /// 退款类型
    /// </summary>
    public string? refundType { get; set; }

    /// <summary>
    /// The composite key (payNo, payRefundNo) matches TbKey, so a payment and each refund of it are
    /// separate rows.
    /// </summary>
    public static string Sql_CREATE_TABLE =>
            """

            CREATE TABLE IF NOT EXISTS WXBill (
            applyRefundMoney	    TEXT,
            attach	                TEXT,
            billMoney	            TEXT,
            body	                TEXT,
            currency	            TEXT,
            date	                TEXT,
            deviceInfo	            TEXT,
            envelopeAmount	        TEXT,
            mchId	                TEXT,
            money	                TEXT,
            openId	                TEXT,
            orderNo	                TEXT,
            outTradeNo	            TEXT,
            payBank	                TEXT,
            payNo	                TEXT,
            payRefundNo	            TEXT,
            payStatus	            TEXT,
            payType	                TEXT,
            poundage	            TEXT,
            rate	                TEXT,
            refundEnvelopeAmount	TEXT,
            refundMoney	            TEXT,
            refundNo	            TEXT,
            refundStatus	        TEXT,
            refundType	            TEXT,
            PRIMARY KEY (payNo,payRefundNo)
            )
            """;

    /// <summary>
    /// Exact, case-sensitive match on "SUCCESS"; null or any other text gives false.
    /// </summary>
    public bool RefundOK()
            => refundStatus == "SUCCESS";
    public bool PayOK()
        => payStatus == "SUCCESS";
}

/// <summary>
/// Summary amounts parsed as decimal, unlike the text amounts of each row.
/// </summary>
public class Total
{
    /// <summary>
    /// 账单金额
    /// </summary>
    public decimal billMoney { get; set; }
    /// <summary>
    /// 支付总金额
    /// </summary>
    public decimal orderMoney { get; set; }
    /// <summary>
    /// 平台手续费
    /// </summary>
    public decimal poundage { get; set; }
    /// <summary>
    /// 退款总金额
    /// </summary>
    public decimal refundMoney { get; set; }
}
