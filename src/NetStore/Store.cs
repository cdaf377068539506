/*
 * Defines the store's signed request bodies, response wrappers and table rows (Product, Bill,
 * Trade, Treaty, SysDisk, Introduce), and each row type holds its own CREATE TABLE text. Every
 * request type implements ISignable and sorts its static Keys once in a static constructor, so
 * signing reads the signed fields in ordinal order. Payment data enters through Bill, whose
 * constructors bring a pay notice, a refund notice or a downloaded bill row into one shape.
 * Trade.Update then folds those Bills into a trade record, taking the product, life and device
 * count from the attach text.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using CsBase;
using YunGouOS;

namespace NetStore;

#region Http Ex


/// <summary>
/// Contract for bodies that YunGouOSEx signs and checks: SignKeys names the JSON fields that go
/// into the digest, and sign carries the digest itself.
/// </summary>
public interface ISignable
{
    /// <summary>
    /// Implementations return their static Keys array, already sorted by the static constructor,
    /// and that order is the order of the signed string.
    /// </summary>
    string[] SignKeys();
    string sign { get; set; }
    string? SP { get; set; }//公共参数
}

#endregion

#region 
/// <summary>
/// 自定义查询
/// </summary>
public class XQry : ISignable
{
    /// <summary>
    /// Only SqlQry is signed; sign and SP are not part of the digest.
    /// </summary>
    public static string[] Keys = ["SqlQry"];
    /// <summary>
    /// The ordinal sort runs once, before the type is first used, so GetSign sees the keys in a
    /// fixed order.
    /// </summary>
    static XQry() => Array.Sort(Keys, string.CompareOrdinal);
    public string[] SignKeys() => Keys;
    /// <summary>
    /// 查询用的命令
    /// </summary>
    public string? SqlQry { get; set; }
    /// <summary>
    /// Sign overwrites this value with the computed digest.
    /// </summary>
    public string sign { get; set; } = "TEST";
    public string? SP { get; set; }
}

/// <summary>
/// Untyped form of the reply, in which data items come back as plain objects; XRsp&lt;T&gt; below
/// binds them to T instead.
/// </summary>
public class XRsp
{
    public int code { get; set; }
    public object[] data { get; set; }
    public string msg { get; set; }
}

/// <summary>
/// 自定义查询
/// </summary>
public class XRsp<T>
{
    public int code { get; set; }
    public T[] data { get; set; }
    public string msg { get; set; }
}



public class DownProduct : ISignable
{
    /// <summary>
    /// Names is the only signed field.
    /// </summary>
    public static string[] Keys = ["Names"];
    static DownProduct() => Array.Sort(Keys, string.CompareOrdinal);//签名
    public string[] SignKeys() => Keys;
    public string sign { get; set; } = "TEST";
    /// <summary>
    /// 查询产品
    /// </summary>
    public string? Names { get; set; }
    public string? SP { get; set; }
}

/// <summary>产品</summary>
public class Product
{
    /// <summary>
    /// Display and DisplayName carry the same caption, so both data-annotation and component-model
    /// consumers show the same label.
    /// </summary>
    [Display(Name = "名称")][DisplayName("名称")]
    public string? Name { get; set; }

    [Display(Name = "期限(天)")][DisplayName("期限(天)")][Description("可用时长")]
    public int Life { get; set; }

    //指定可运行在多少个盘符
    [Display(Name = "设备数")][DisplayName("设备数")][Description("指定可运行在多少个磁盘上")]
    public string? DeviceCount { get; set; }

    /// <summary>
    /// Kept as text, matching the TEXT column below.
    /// </summary>
    [Display(Name = "价格")][DisplayName("价格")]
    public string? Price { get; set; }

    /// <summary>生成一个二维码</summary>
    [JsonIgnore][Browsable(false)]
    public string? PayQrUrl { get; set; }

    /// <summary>
    /// Mirrors the table's composite key (Name, Life, DeviceCount); for example, Name "Disk", Life
    /// 30 and DeviceCount "3" give "Disk.30.3". JsonIgnore keeps it out of serialized bodies.
    /// </summary>
    [JsonIgnore][Browsable(false)]
    public string TbKey => $"{Name}.{Life}.{DeviceCount}";

    /// <summary>
    /// Adds the price to TbKey, so the example above with Price "9.9" prints "Disk.30.3.9.9".
    /// </summary>
    public override string ToString() => TbKey + "." + Price;

    /// <summary>
    /// Price is not in the key, so each product has one price per life and device-count pair.
    /// </summary>
    public static string Sql_CREATE_TABLE =>
            """

            CREATE TABLE IF NOT EXISTS Product (
            Name            TEXT,
            Life            INT,
            DeviceCount     TEXT,
            Price           TEXT,
            PRIMARY KEY (Name,Life,DeviceCount)
            )
            """;
}

//支付
public class Pay : ISignable
{
    /// <summary>
    /// Sorted to ["Money", "PayID"] because 'M' precedes 'P'; Desc and SP travel unsigned.
    /// </summary>
    public static string[] Keys = ["PayID", "Money"];
    public string sign { get; set; } = "TEST";

    static Pay() => Array.Sort(Keys, string.CompareOrdinal);//签名
    public string[] SignKeys() => Keys;
    /// <summary>
    /// 支付批次号，或称 支付订单号
    /// </summary>
    public string? PayID { get; set; }
    /// <summary>
    /// Amount as text; GetSign uses its string form as it stands, so "9.9" and "9.90" give
    /// different signatures.
    /// </summary>
    public string? Money { get; set; }
    public string? Desc { get; set; }
    public string? SP { get; set; }
}

//退款
public class Refund : ISignable
{
    /// <summary>
    /// Sorted to ["Money", "PayID", "RefundID"]; Desc is not signed.
    /// </summary>
    public static string[] Keys = ["RefundID", "PayID", "Money"];
    public string sign { get; set; } = "TEST";

    static Refund() => Array.Sort(Keys, string.CompareOrdinal);//签名
    public string[] SignKeys() => Keys;
    /// <summary>
    /// 退款单号
    /// </summary>
    public string? RefundID { get; set; }
    /// <summary>
    /// 支付订单号
    /// </summary>
    public string? PayID { get; set; }
    public string? Money { get; set; }
    public string? Desc { get; set; }
    public string? SP { get; set; }
}

/// <summary>
/// One shape for every payment event. Each constructor copies what its source has and leaves the
/// rest at the defaults below, so a pay-only Bill keeps payRefundNo "0" and a refund-only Bill
/// keeps money "0".
/// </summary>
public class Bill
{
    public Bill() { }
    public Bill(NativePayNotify pay)
    {
        orderNo = pay.orderNo;
        outTradeNo = pay.outTradeNo;
        payNo = pay.payNo;
        attach = pay.attach;
        money = pay.money;

        // The pay notice's code is text; only "1" is marked "SUCCESS", and anything else,
        // including null, leaves payStatus empty.
        payStatus = pay.code == "1" ? "SUCCESS" : "";
        date = pay.time;
    }
    public Bill(RefundOrderNotify refund)
    {
        orderNo = refund.orderNo;
        outTradeNo = refund.outTradeNo;
        payNo = refund.payNo;
        refundNo = refund.refundNo;
        outTradeRefundNo = refund.outTradeRefundNo;
        payRefundNo = refund.payRefundNo;
        desc = refund.desc;
        refundMoney = refund.refundMoney;
        // Here code is an int, so the test is numeric: 1 becomes "SUCCESS", and any other value
        // leaves refundStatus empty.
        refundStatus = refund.code == 1 ? "SUCCESS" : "";
        date = refund.refundTime;

    }
    /// <summary>
    /// Downloaded rows already carry payStatus and refundStatus as text, so they are copied
    /// unchanged; outTradeRefundNo and desc stay at their defaults.
    /// </summary>
    public Bill(WXBill bill)
    {
        orderNo = bill.orderNo;
        outTradeNo = bill.outTradeNo;
        payNo = bill.payNo;
        attach = bill.attach;
        money = bill.money;

        payStatus = bill.payStatus;
        refundNo = bill.refundNo;
        payRefundNo = bill.payRefundNo;
        refundMoney = bill.refundMoney;
        refundStatus = bill.refundStatus;
        date = bill.date;
    }
    /// <summary>
    /// The "0" defaults keep the identifier columns non-empty when a source does not supply them.
    /// </summary>
    public string orderNo { get; set; } = "0";//平台订单号
    public string outTradeNo { get; set; } = "0";
    public string payNo { get; set; } = "0";
    public string attach { get; set; } = "";
    public string money { get; set; } = "0";
    public string payStatus { get; set; } = "";
    public string refundNo { get; set; } = "0";
    public string outTradeRefundNo { get; set; } = "0";
    public string payRefundNo { get; set; } = "0";
    public string desc { get; set; } = "";
    public string refundMoney { get; set; } = "0";
    public string refundStatus { get; set; } = "";
    public string date { get; set; } = "";

    /// <summary>表主键中的一部分</summary>
    [JsonIgnore]
    public string TbKey => payNo + "." + payRefundNo;

    /// <summary>
    /// Keyed by (payNo, payRefundNo), so a payment and each of its refunds are separate rows; for
    /// example, payNo "P1" gives "P1.0" for the payment and "P1.R1" for a refund with payRefundNo
    /// "R1".
    /// </summary>
    public static string Sql_CREATE_TABLE =>
        """

            CREATE TABLE IF NOT EXISTS Bill (
            orderNo                   TEXT,
            outTradeNo                TEXT,
            payNo                     TEXT,
            attach                    TEXT,
            money                     TEXT,
            payStatus                 TEXT,
            refundNo                  TEXT,
            outTradeRefundNo          TEXT,
            payRefundNo               TEXT,
            desc                      TEXT,
            refundMoney               TEXT,
            refundStatus              TEXT,
            date                      TEXT,
            PRIMARY KEY (payNo,payRefundNo)
            )
            """;
}
/// <summary>
/// Trade.State stores these names as text ("Pay", "Refund"), not their numbers.
/// </summary>
public enum TState
{
    Pay = 0,//支付完成
    Refund = 1,//已退款
}
/// <summary>
/// One trade record per payNo, built up by calling Update with each Bill for that payment.
/// </summary>
public class Trade
{
    /// <summary>
    /// The first call, while State is still null, sets the identifiers and parses attach; later
    /// calls change only the state. A successful refund sets State to Refund and returns without
    /// touching PayTime. Any other Bill stamps PayTime from its date and sets State to Pay, so the
    /// last Bill applied decides the state.
    /// </summary>
    public void Update(Bill storeBill)
    {
        if (State == null)
        {
            orderNo = storeBill.orderNo;
            outTradeNo = storeBill.outTradeNo;
            payNo = storeBill.payNo;
            // attach is read as "product.life.devices": "Tool.月.3" gives ProductName "Tool", Life
            // 30 and DeviceCount 3, and missing parts leave those properties unchanged.
            if (storeBill.attach != null)//从附加信息中解析出
            {
                var sp = storeBill.attach.Split(".");
                // Split returns at least one element, so an empty attach sets ProductName to "".
                if (sp.Length > 0)
                    ProductName = sp[0];
                if (sp.Length > 1)
                    Life = GetLife(sp[1]);
                // int.Parse throws on a non-numeric third part, which ends Update before State is
                // set.
                if (sp.Length > 2)
                    DeviceCount = int.Parse(sp[2]);
            }
        }
        if (storeBill.refundStatus == "SUCCESS")
        {//退款成功
            State = TState.Refund.ToString();//"已退款";
            return;
        }
        //订单支付
        PayTime = storeBill.date;
        State = TState.Pay.ToString();// "已支付";
    }

    /// <summary>
    /// Maps a unit word to days (day 1, week 7, month 30, quarter 90, half-year 180, year 360) and
    /// otherwise parses a plain number, so "45" gives 45; any other text makes int.Parse throw
    /// FormatException.
    /// </summary>
    static int GetLife(string v)
    {
        switch (v)
        {
            case "日": return 1;
            case "周": return 7;
            case "月": return 30;
            case "季": return 90;
            case "半年": return 180;
            case "年": return 360;
        }
        return int.Parse(v);
    }
    /// <summary> 产品 </summary>
    public string? ProductName { get; set; }
    /// <summary> 有效期至 </summary>
    public int Life { get; set; }
    /// <summary> 可用磁盘个数 </summary>
    public int DeviceCount { get; set; }
    /// <summary> 支付时间 </summary>
    public string PayTime { get; set; }
    /// <summary> 交易状态 </summary>
    public string? State { get; set; }
    /// <summary> 激活时间 </summary>
    public string? ActiveTime { get; set; }
    /// <summary> 去除重复后的设备列表,用;分隔 </summary>
    public string? Devices { get; set; }

    /// <summary>
    /// Compares against the stored name, so a State holding anything other than "Refund" counts as
    /// not refunded.
    /// </summary>
    [JsonIgnore]
    public bool IsRefund => State == TState.Refund.ToString();

    /// <summary>
    /// payNo alone is the key, giving one trade per payment; the identifier columns are NOT NULL,
    /// which the "0" defaults below satisfy.
    /// </summary>
    public static string Sql_CREATE_TABLE =>
            """

            CREATE TABLE IF NOT EXISTS Trade (
            orderNo         TEXT Not NULL,
            outTradeNo      TEXT Not NULL,
            payNo           TEXT Not NULL,
            ProductName     TEXT,
            Life            INT,
            DeviceCount     INT,
            PayTime         TEXT,
            State           TEXT,
            ActiveTime      TEXT,
            Devices         TEXT,
            PRIMARY KEY (payNo)
            )
            """;

    public string orderNo { get; set; } = "0";//平台订单号
    public string outTradeNo { get; set; } = "0";
    public string payNo { get; set; } = "0";
}

public class TradeBind : ISignable
{
    /// <summary>
    /// Sorted to ["Device", "ProductName"]; payNo is sent but not signed.
    /// </summary>
    public static string[] Keys = ["ProductName", "Device"];

    static TradeBind() => Array.Sort(Keys, string.CompareOrdinal);//签名
    public string[] SignKeys() => Keys;
    /// <summary>支付方订单号</summary>
    public string? payNo { get; set; }
    /// <summary>磁盘序列号</summary>
    public string? Device { get; set; }
    /// <summary>产品</summary>
    public string? ProductName { get; set; }
    public string sign { get; set; } = "TEST";
    public string? SP { get; set; }
}

public class TreatyBind : ISignable
{
    /// <summary>
    /// Same signed keys as TradeBind; ID travels unsigned.
    /// </summary>
    public static string[] Keys = ["ProductName", "Device"];

    static TreatyBind() => Array.Sort(Keys, string.CompareOrdinal);//签名
    public string[] SignKeys() => Keys;
    public string? ID { get; set; }
    /// <summary>磁盘序列号</summary>
    public string? Device { get; set; }
    /// <summary>产品</summary>
    public string? ProductName { get; set; }
    public string sign { get; set; } = "TEST";
    public string? SP { get; set; }
}

/// <summary>企业客户激活</summary>
public class Treaty
{
    /// <summary> 产品 </summary>
    public string? ProductName { get; set; }
    /// <summary> 有效期(天) </summary>
    public int Life { get; set; }
    /// <summary> 可克隆的盘个数 </summary>
    public int DeviceCount { get; set; }
    /// <summary>合同生效日期</summary>
    public string? BegTime { get; set; }
    /// <summary> 激活时间 </summary>
    public string? ActiveTime { get; set; }
    /// <summary>本合同已绑定的盘序列号(;分隔)</summary>
    public string? Devices { get; set; }
    public string? Rem { get; set; }


    /// <summary>
    /// Each new instance gets a fresh id of the form "Treaty-" plus a GUID, which serves as the
    /// table key.
    /// </summary>
    public string ID { get; set; } = $"{nameof(Treaty)}-{Guid.NewGuid()}";
    /// <summary>
    /// Stored as INT; new treaties start at 1.
    /// </summary>
    public int Valid { get; set; } = 1;

    public static string Sql_CREATE_TABLE =>
            """

            CREATE TABLE IF NOT EXISTS Treaty (
            ID              TEXT,
            ProductName     TEXT,
            Life        INT,
            DeviceCount     INT,
            BegTime         TEXT,
            ActiveTime      TEXT,
            Devices         TEXT,
            Rem             TEXT,
            Valid           INT,
            PRIMARY KEY (ID)
            )
            """;
}

public class TreatyApply : ISignable
{
    /// <summary>
    /// Sorted to ["Count", "DeviceCount", "Life", "Rem"]; ProductName is not signed. The int fields
    /// have a value even at their defaults, so they enter the signed string, while an empty Rem is
    /// skipped by GetSign.
    /// </summary>
    public static string[] Keys = ["Count", "Life", "DeviceCount", "Rem"];

    static TreatyApply() => Array.Sort(Keys, string.CompareOrdinal);//签名
    public string[] SignKeys() => Keys;
    /// <summary> 该产品 </summary>
    public string? ProductName { get; set; }
    /// <summary> 开户数 </summary>
    public int Count { get; set; } = 1;
    /// <summary> 可用时长(天) </summary>
    public int Life { get; set; } = 30;
    /// <summary> 每客户可克隆的盘个数 </summary>
    public int DeviceCount { get; set; } = 3;
    /// <summary> 备注 </summary>
    public string Rem { get; set; } = "";

    public string sign { get; set; } = "TEST";
    /// <summary>
    /// SP defaults to "" here rather than null; either way it is outside the signed keys.
    /// </summary>
    public string? SP { get; set; } = "";
}

/// <summary>绑定系统盘</summary>
public class SysDiskBind : ISignable
{
    /// <summary>
    /// Sorted to ["Device", "ProductName"].
    /// </summary>
    public static string[] Keys = ["Device", "ProductName"];

    static SysDiskBind() => Array.Sort(Keys, string.CompareOrdinal);//签名
    public string[] SignKeys() => Keys;
    /// <summary>磁盘序列号</summary>
    public string? Device { get; set; }
    /// <summary>产品</summary>
    public string? ProductName { get; set; }
    public string sign { get; set; } = "TEST";
    public string? SP { get; set; }

    /// <summary>
    /// JsonIgnore keeps this out of serialized bodies; its two fields match the ConIP and ReqIP
    /// columns of SysDisk.
    /// </summary>
    [JsonIgnore] public AttachInfo? Attach { get; set; } = null;
    public class AttachInfo
    {
        public string? ConIP;
        public string? ReqIP;
    }
}

/// <summary>系统盘记录</summary>
public class SysDisk
{
    /// <summary> 产品 </summary>
    public string? ProductName { get; set; }
    /// <summary> 磁盘序列号 </summary>
    public string? Device { get; set; }
    /// <summary> 有效期(天) </summary>
    public int Life { get; set; } = 7;
    /// <summary> 首次记录时间, 之后不再更改 </summary>
    public string? FirstTime { get; set; }
    /// <summary> 每次登录都更新该时间 </summary>
    public string? LastTime { get; set; }
    public string? ConIP { get; set; }
    public string? ReqIP { get; set; }

    /// <summary>
    /// Keyed by (ProductName, Device), so the same disk has a separate row for each product.
    /// </summary>
    public static string Sql_CREATE_TABLE =>
            """

            CREATE TABLE IF NOT EXISTS SysDisk (
            ProductName     TEXT,            
            Device          TEXT,
            Life        INT,
            FirstTime       TEXT,
            LastTime        TEXT,
            ConIP           TEXT,
            ReqIP           TEXT,
            PRIMARY KEY (ProductName,Device)
            )
            """;
}

/// <summary>绑定磁盘</summary>
public class IntroduceBind : ISignable
{
    /// <summary>
    /// Sorted to ["Device", "ProductName", "SrcDevice"].
    /// </summary>
    public static string[] Keys = ["ProductName", "Device", "SrcDevice"];

    static IntroduceBind() => Array.Sort(Keys, string.CompareOrdinal);//签名
    public string[] SignKeys() => Keys;
    /// <summary>产品</summary>
    public string? ProductName { get; set; }
    /// <summary>磁盘序列号</summary>
    public string? Device { get; set; }

    public string? SrcDevice { get; set; }

    public string sign { get; set; } = "TEST";
    public string? SP { get; set; }
}

/// <summary>介绍记录</summary>
public class Introduce
{
    /// <summary> 产品 </summary>
    public string? ProductName { get; set; }
    /// <summary> 记录磁盘序列号 </summary>
    public string? Device { get; set; }
    /// <summary> 介绍盘序列号 </summary>
    public string? SrcDevice { get; set; }
    /// <summary> 激活时间 </summary>
    public string? ActiveTime { get; set; }
    /// <summary> 介绍盘有效天数 </summary>
    public int SrcLife { get; set; } = 10;
    /// <summary> 记录盘有效天数 </summary>
    public int DesLife { get; set; } = 20;
    /// <summary> 是否是在线新介绍生成 </summary>
    public int NewCreate { get; set; }

    /// <summary>
    /// Keyed by (ProductName, Device), so a disk is recorded once per product, whichever SrcDevice
    /// introduced it.
    /// </summary>
    public static string Sql_CREATE_TABLE =>
            """

            CREATE TABLE IF NOT EXISTS Introduce (
            ProductName     TEXT,            
            Device          TEXT,
            SrcDevice       TEXT,
            ActiveTime      TEXT,
            SrcLife          INT,
            DesLife          INT,
            NewCreate       INT,
            PRIMARY KEY (ProductName,Device)
            )
            """;
}
#endregion


public class DownBill : ISignable
{
    /// <summary>
    /// Only Date is signed; EndDate travels unsigned.
    /// </summary>
    public static string[] Keys = ["Date"];
    static DownBill() => Array.Sort(Keys, string.CompareOrdinal);
    public string[] SignKeys() => Keys;
    public string sign { get; set; } = "TEST";
    /// <summary>为'yyyy-MM'格式</summary>
    public string? Date { get; set; }
    /// <summary>结束日期,用于下载时间段</summary>
    public string? EndDate { get; set; }
    public string? SP { get; set; }
}
