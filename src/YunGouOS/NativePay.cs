/*
 * Request and reply for creating a scan-to-pay order on the platform. The request is signed over
 * its four required fields, and the reply returns its data as a single string.
 */
using System.Text.Json.Nodes;
using NetStore;
using CsBase;
using System.Security.Cryptography;
using System.ComponentModel.DataAnnotations;

namespace YunGouOS;

public class NativePay : ISignable
{
    /// <summary>
    /// Sorted to ["body", "mch_id", "out_trade_no", "total_fee"]; attach, notify_url and the other
    /// optional fields are sent unsigned.
    /// </summary>
    public static string[] Keys = ["out_trade_no", "total_fee", "mch_id", "body"];
    static NativePay() => Array.Sort(Keys, string.CompareOrdinal);
    public string[] SignKeys() => Keys;

    /// <summary>
    /// Nested object sent as biz_params, with device_info as its only field.
    /// </summary>
    public class BIZParams
    {
        /// <summary>
        /// 下单设备号
        /// </summary>
        public string? device_info { get; set; }
    }
    /// <summary>
    /// 资金同步调用的安全校验签名(md5)sign生成规则 - 安全校验签名生成规则
    /// </summary>
    public string? sign { get; set; }
    /// <summary>
    /// 公共参数
    /// </summary>
    public string? SP { get; set; }
    /// <summary>
    /// 自动登录 1开启 0关闭(默认1),开启自动登录支付授权无需打开h5页面和微信客户端
    /// </summary>
    public string? auto { get; set; }
    /// <summary>
    /// 拼接在打开h5参数里parent_node高优先级,开启自动登录生效
    /// </summary>
    public string? auto_node { get; set; }
    /// <summary>
    /// 商品或支付单简要描述(不超过127字节),格式 商品描述
    /// </summary>
    public string body { get; set; }
    public string? config_no { get; set; }
    /// <summary>指定该设备号,需要登录该设备(设备号)对应的商户进行收款</summary>
    public BIZParams? biz_params { get; set; }
    /// <summary>自定义参数(sdk调用getAttach可获取到值),格式 自定义
    /// 最大长度不超过 255个字符
    /// 如需发起分账的订单,attach参数必须保证流水号后面跟英文逗号(,) 例如:attach = “商品名称,分账信息” (分账模式请参照分账接口或查看文档 分账文档)</summary>
    public string? attach { get; set; }
    public string? type { get; set; } = null;
    public string? app_id { get; set; } = null;
    public string? notify_url { get; set; } = null;
    public string? return_url { get; set; }  = null;
    /// <summary>填写微信appid</summary>
    public string? mch_id { get; set; }
    /// <summary>商户订单号,商户网站订单系统中唯一订单号,必填,标识订单,必填参数</summary>
    public string out_trade_no { get; set; }
    /// <summary>订单总金额,单位为元</summary>
    public string total_fee { get; set; }
}

/// <summary>
/// code and msg report the outcome, and data carries the payload as text.
/// </summary>
public class NativePayRsp
{
    public int code { get; set; }
    public string? data { get; set; }
    public string? msg { get; set; }
}
