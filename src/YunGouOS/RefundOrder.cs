using System.Text.Json.Nodes;
using NetStore;
using CsBase;
using System.Security.Cryptography;

namespace YunGouOS;

/// <summary>
/// 02-退款接口
/// </summary>
public class RefundOrder : ISignable
{
    /// <summary>
    /// Sorted ordinally this gives mch_id, money, out_trade_no. out_trade_refund_no and refund_desc
    /// are not signed.
    /// </summary>
    public static string[] Keys = ["out_trade_no", "mch_id", "money"];
    /// <summary>诸项排序</summary>
    static RefundOrder() => Array.Sort(Keys, string.CompareOrdinal);
    /// <summary>签名</summary>
    public string[] SignKeys() => Keys;



    /// <summary>
    /// 商户订单号
    /// </summary>
    public string out_trade_no { get; set; }
    /// <summary>
    /// 平台商户号
    /// </summary>
    public string mch_id { get; set; }
    /// <summary>
    /// 退款金额(单位元)
    /// </summary>
    public string money { get; set; }
    /// <summary>
    /// 商户退款单号(选填, 不填自动生成) 不支持中文,不支持空格 
    /// </summary>
    public string? out_trade_refund_no { get; set; }
    /// <summary>
    /// 退款原因
    /// </summary>
    public string? refund_desc { get; set; }
    public string? notify_url { get; set; }
    public string? sign { get; set; }
    public string? SP { get; set; }
}

public class RefundOrderRsp
{
    public class Data
    {
        /// <summary>
        /// 申请退款时间
        /// </summary>
        public string? apiRefundTime { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public string? orderMoney { get; set; }
        /// <summary>
        /// 平台订单号
        /// </summary>
        public string? orderNo { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string? outTradeNo { get; set; }
        /// <summary>
        /// 商户退款单号
        /// </summary>
        public string? outTradeRefundNo { get; set; }
        /// <summary>
        /// 支付方订单号
        /// </summary>
        public string? payNo { get; set; }
        /// <summary>
        /// 支付方退款单号
        /// </summary>
        public string? payRefundNo { get; set; }
        /// <summary>
        /// 退款描述
        /// </summary>
        public string? refundDesc { get; set; }
        /// <summary>
        /// 退款的mch号
        /// </summary>
        public string? refundMchId { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public string? refundMoney { get; set; }
        /// <summary>
        /// 平台退款订单
        /// </summary>
        public string? refundNo { get; set; }
        /// <summary>
        /// 退款方式
        /// </summary>
        public string? refundPayName { get; set; }
        /// <summary>
        /// 退款状态(1=成功, 0=处理中, 2=申请失败)
        /// </summary>
        public int refundStatus { get; set; }
        /// <summary>
        /// 订单支付时间
        /// </summary>
        public string? refundTime { get; set; }
    }
    public int code { get; set; }
    public Data? data { get; set; }
    public string? msg { get; set; }
}

/// <summary>
/// 06-退款回调通知
/// </summary>
public class RefundOrderNotify : ISignable
{
    /// <summary>
    /// The signature covers these twelve fields. outTradeRefundNo and desc are left out, so Verify
    /// does not protect them.
    /// </summary>
    public static string[] Keys = ["code", "refundNo", "orderNo", "outTradeNo", "payNo", "mchId", "payName", "refundMoney", "channel", "refundTime", "payRefundNo", "applyTime"];

    static RefundOrderNotify() => Array.Sort(Keys, string.CompareOrdinal);
    /// <summary>签名</summary>
    public string[] SignKeys() => Keys;


    /// <summary>
    /// This is an int, not a string like NativePayNotify.code. Through AsJsonObject it signs as its
    /// decimal text, and Bill compares it with 1.
    /// </summary>
    public int code { get; set; }
    /// <summary>
    /// 平台退款单号
    /// </summary>
    public string? refundNo { get; set; }
    /// <summary>
    /// 平台订单号
    /// </summary>
    public string? orderNo { get; set; }
    /// <summary>
    /// 商户订单号
    /// </summary>
    public string? outTradeNo { get; set; }
    /// <summary>
    /// 支付方订单号
    /// </summary>
    public string? payNo { get; set; }
    /// <summary>
    /// 平台商户号
    /// </summary>
    public string? mchId { get; set; }
    /// <summary>
    /// 退款渠道
    /// </summary>
    public string? payName { get; set; }
    /// <summary>
    /// 退款金额(单位元)
    /// </summary>
    public string? refundMoney { get; set; }
    /// <summary>
    /// 退款状态(alipay=支付宝, wxpay=微信, bank_card=银行卡, fwqb_money=服务钱包余额)
    /// </summary>
    public string? channel { get; set; }
    /// <summary>
    /// 退款时间
    /// </summary>
    public string? refundTime { get; set; }
    /// <summary>
    /// 支付方退款单号
    /// </summary>
    public string? payRefundNo { get; set; }
    /// <summary>
    /// 申请退款时间
    /// </summary>
    public string? applyTime { get; set; }
    /// <summary>
    /// 商户退款单号
    /// </summary>
    public string? outTradeRefundNo { get; set; }
    public string? desc { get; set; }
    public string? sign { get; set; } = "TEST";
    public string? SP { get; set; }

    /// <summary>
    /// payRefundNo is the sole key, so one row per payer-side refund. A notification with a null
    /// payRefundNo cannot be keyed reliably.
    /// </summary>
    public static string Sql_CREATE_TABLE =>
        """

            CREATE TABLE IF NOT EXISTS RefundOrderNotify (
            code                INT,
            refundNo            TEXT,
            orderNo             TEXT,
            outTradeNo          TEXT,
            payNo               TEXT,
            mchId               TEXT,
            payName             TEXT,
            refundMoney         TEXT,
            channel             TEXT,
            refundTime          TEXT,
            payRefundNo         TEXT    PRIMARY KEY,
            applyTime           TEXT,
            outTradeRefundNo    TEXT,
            desc                TEXT,
            sign                TEXT
            )
            """;

}
