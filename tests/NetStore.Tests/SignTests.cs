/*
 * Checks request signing and notification verification. A sign is the upper-case hex MD5 of sorted
 * "name=value&" pairs followed by "key=K". Each type signs only some of its fields, and each
 * expected string lists exactly those fields. The notification builders here also serve as
 * fixtures for the Bill and Trade tests.
 */
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;
using NetStore;
using YunGouOS;

namespace NetStore.Tests;

public class SignTests
{
    /// <summary>
    /// Convert.ToHexString returns upper case. The lower-cased sign check in the failure test shows
    /// that verification compares case-sensitively.
    /// </summary>
    internal static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    /// <summary>
    /// Each row pairs a request with its expected sign string without the key suffix. Fields
    /// missing from that string, such as attach, notify_url, refund_desc and end_date, must not be
    /// signed.
    /// </summary>
    public static TheoryData<ISignable, string> PaymentRequests => new()
    {
        { new NativePay { out_trade_no = "T1", total_fee = "0.01", mch_id = "M1", body = "月卡", attach = "App.月.2", notify_url = "http://n" },
            "body=月卡&mch_id=M1&out_trade_no=T1&total_fee=0.01&" },
        { new RefundOrder { out_trade_no = "T1", mch_id = "M1", money = "0.01", refund_desc = "r" }, "mch_id=M1&money=0.01&out_trade_no=T1&" },
        { new DownLoadBill { mch_id = "M1", date = "20240101", end_date = "20240105" }, "date=20240101&mch_id=M1&" },
        { new GetWxBillInfo { mch_id = "M1", date = "20240101" }, "date=20240101&mch_id=M1&" },
    };

    /// <summary>
    /// TreatyApply's string contains Count=1, DeviceCount=3 and Life=30, none of which the
    /// initializer sets, so they are the type's defaults. TradeBind's payNo, TreatyBind's ID and
    /// DownBill's EndDate stay unsigned.
    /// </summary>
    public static TheoryData<ISignable, string> StoreRequests => new()
    {
        { new XQry { SqlQry = "select * from Product" }, "SqlQry=select * from Product&" },
        { new DownProduct { Names = "App" }, "Names=App&" },
        { new Pay { PayID = "P1", Money = "9.9", Desc = "d" }, "Money=9.9&PayID=P1&" },
        { new Refund { RefundID = "R1", PayID = "P1", Money = "9.9" }, "Money=9.9&PayID=P1&RefundID=R1&" },
        { new TradeBind { payNo = "N1", Device = "D1", ProductName = "App" }, "Device=D1&ProductName=App&" },
        { new TreatyBind { ID = "I1", Device = "D1", ProductName = "App" }, "Device=D1&ProductName=App&" },
        { new TreatyApply { ProductName = "App", Rem = "r" }, "Count=1&DeviceCount=3&Life=30&Rem=r&" },
        { new SysDiskBind { Device = "D1", ProductName = "App", Attach = new() { ConIP = "c" } }, "Device=D1&ProductName=App&" },
        { new IntroduceBind { ProductName = "App", Device = "D1", SrcDevice = "D0" }, "Device=D1&ProductName=App&SrcDevice=D0&" },
        { new DownBill { Date = "2024-01", EndDate = "2024-03" }, "Date=2024-01&" },
    };

    [Theory]
    [MemberData(nameof(PaymentRequests))]
    public void Payment_request_is_signed(ISignable req, string signed) => AssertSigned(req, signed);

    [Theory]
    [MemberData(nameof(StoreRequests))]
    public void Store_request_is_signed(ISignable req, string signed) => AssertSigned(req, signed);

    /// <summary>
    /// Sign must return an object whose keys are exactly the public properties without
    /// [JsonIgnore]. Its "sign" entry and req.sign must both equal MD5 of the expected string plus
    /// "key=K".
    /// </summary>
    static void AssertSigned(ISignable req, string signed)
    {
        var jso = req.Sign("K");
        var names = req.GetType().GetProperties()
            .Where(p => p.GetCustomAttribute<JsonIgnoreAttribute>() == null).Select(p => p.Name);
        Assert.Equal(names.Order(StringComparer.Ordinal), jso.Select(kv => kv.Key).Order(StringComparer.Ordinal));
        Assert.Equal(Md5(signed + "key=K"), (string?)jso["sign"]);
        Assert.Equal(Md5(signed + "key=K"), req.sign);
    }

    [Fact]
    public void GetSign_leaves_out_empty_values_and_unsigned_fields()
    {
        // Both calls must produce the same sign, which proves device_info is not signed. An empty
        // or null mch_id drops the whole pair, leaving only date.
        Assert.Equal("8F5E4DBD6D57AE8BA9B44ADA594B82BB", new DownLoadBill { date = "20240101", mch_id = "M1" }.Sign("K")["sign"]!.ToString());
        Assert.Equal("8F5E4DBD6D57AE8BA9B44ADA594B82BB", new DownLoadBill { date = "20240101", mch_id = "M1", device_info = "X" }.Sign("K")["sign"]!.ToString());
        Assert.Equal(Md5("date=20240101&key=K"), new DownLoadBill { date = "20240101", mch_id = "" }.Sign("K")["sign"]!.ToString());
        Assert.Equal(Md5("date=20240101&key=K"), new DownLoadBill { date = "20240101", mch_id = null! }.Sign("K")["sign"]!.ToString());
    }

    /// <summary>
    /// The sign covers code, mchId, money, orderNo, outTradeNo and payNo only. time and attach can
    /// change without breaking verification.
    /// </summary>
    internal static NativePayNotify PayNotify() => new()
    {
        code = "1", orderNo = "O1", outTradeNo = "T1", payNo = "P1", money = "9.9", mchId = "M1", time = "2024-01-01 10:00:00", attach = "App.月.2",
        sign = Md5("code=1&mchId=M1&money=9.9&orderNo=O1&outTradeNo=T1&payNo=P1&key=K"),
    };

    /// <summary>
    /// The refund sign covers the eight listed fields. outTradeRefundNo and desc are outside it.
    /// </summary>
    internal static RefundOrderNotify RefundNotify() => new()
    {
        code = 1, orderNo = "O1", outTradeNo = "T1", payNo = "P1", refundNo = "F1", payRefundNo = "R1", refundMoney = "9.9",
        refundTime = "2024-01-02 10:00:00", outTradeRefundNo = "TR1", desc = "d",
        sign = Md5("code=1&orderNo=O1&outTradeNo=T1&payNo=P1&payRefundNo=R1&refundMoney=9.9&refundNo=F1&refundTime=2024-01-02 10:00:00&key=K"),
    };

    [Fact]
    public void Notification_signed_with_the_key_verifies()
    {
        Assert.True(PayNotify().Verify("K"));
        Assert.True(RefundNotify().Verify("K"));
    }

    [Fact]
    public void Notification_fails_when_a_signed_field_the_sign_or_the_key_differs()
    {
        // Each case must fail: a different key, a changed signed field (money, code) or a sign
        // differing only in letter case.
        Assert.False(PayNotify().Verify("K2"));
        Assert.False(RefundNotify().Verify("K2"));
        var pay = PayNotify();
        pay.money = "0.01";
        Assert.False(pay.Verify("K"));
        var refund = RefundNotify();
        refund.code = 0;
        Assert.False(refund.Verify("K"));
        refund = RefundNotify();
        refund.sign = refund.sign!.ToLower();
        Assert.False(refund.Verify("K"));
    }
}
