/*
 * Payment notice sent by the platform and stored as a row keyed by payNo. Verify recomputes its
 * sign over six fields, and Bill(NativePayNotify) turns it into a store Bill.
 */
using System.Text.Json.Nodes;
using NetStore;
using CsBase;
using System.Security.Cryptography;
using System.ComponentModel.DataAnnotations;

namespace YunGouOS;

public class NativePayNotify : ISignable
{
    /// <summary>
    /// Sorted to ["code", "mchId", "money", "orderNo", "outTradeNo", "payNo"]; time, attach and the
    /// other fields are not covered by the signature.
    /// </summary>
    public static string[] Keys = ["code", "orderNo", "outTradeNo", "payNo", "money", "mchId"];
    static NativePayNotify() => Array.Sort(Keys, string.CompareOrdinal);
    public string[] SignKeys() => Keys;


    /// <summary>
    /// 1=支付成功
    /// </summary>
    public string? code { get; set; }
    /// <summary>
    /// 平台唯一订单号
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
    /// 金额(单位元)
    /// </summary>
    public string? money { get; set; }
    /// <summary>
    /// 平台商户号
    /// </summary>
    public string? mchId { get; set; }
    public string? payChannel { get; set; }
    public string? time { get; set; }
    public string? attach { get; set; }
    public string? openId { get; set; }
    public string? payBank { get; set; }
    public string? sign { get; set; } = "TEST";
    public string? SP { get; set; }

    /// <summary>
    /// payNo is the key, so each payment has one row; the received sign is kept alongside it.
    /// </summary>
    public static string Sql_CREATE_TABLE =>
        """

            CREATE TABLE IF NOT EXISTS NativePayNotify (
            code        TEXT,
            orderNo     TEXT,
            outTradeNo  TEXT,
            payNo       TEXT PRIMARY KEY,
            money       TEXT,
            mchId       TEXT,
            payChannel  TEXT,
            time        TEXT,
            attach      TEXT,
            openId      TEXT,
            payBank     TEXT,
            sign        TEXT
            )
            """;
}
