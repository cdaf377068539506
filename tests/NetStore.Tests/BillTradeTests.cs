/*
 * Tests that a Bill copies fields from a payment notification, a refund notification or a WXBill
 * row, and that Trade follows successive Bills. The notification fixtures come from SignTests.
 */
using YunGouOS;

namespace NetStore.Tests;

public class BillTradeTests
{
    [Fact]
    public void Bill_copies_payment_refund_and_row()
    {
        var pay = new Bill(SignTests.PayNotify());
        Assert.Equal(("O1", "T1", "P1", "App.月.2", "9.9", "SUCCESS", "2024-01-01 10:00:00", "P1.0"),
            (pay.orderNo, pay.outTradeNo, pay.payNo, pay.attach, pay.money, pay.payStatus, pay.date, pay.TbKey));
        var refund = new Bill(SignTests.RefundNotify());
        // A refund bill takes date from refundTime and has TbKey "P1.R1" (payNo, a dot,
        // payRefundNo). Its money is "0" and its attach is empty rather than the payment's values.
        Assert.Equal(("O1", "T1", "P1", "F1", "TR1", "R1", "d", "9.9", "SUCCESS", "2024-01-02 10:00:00", "P1.R1", "0", ""),
            (refund.orderNo, refund.outTradeNo, refund.payNo, refund.refundNo, refund.outTradeRefundNo, refund.payRefundNo,
             refund.desc, refund.refundMoney, refund.refundStatus, refund.date, refund.TbKey, refund.money, refund.attach));
        var row = new Bill(new WXBill { orderNo = "O1", outTradeNo = "T1", payNo = "P1", attach = "a", money = "9.9", payStatus = "SUCCESS",
            refundNo = "F1", payRefundNo = "R1", refundMoney = "1", refundStatus = "SUCCESS", date = "2024-01-01" });
        Assert.Equal(("O1", "T1", "P1", "a", "9.9", "SUCCESS", "F1", "R1", "1", "SUCCESS", "2024-01-01"),
            (row.orderNo, row.outTradeNo, row.payNo, row.attach, row.money, row.payStatus, row.refundNo, row.payRefundNo,
             row.refundMoney, row.refundStatus, row.date));
    }

    [Fact]
    public void Bill_status_is_success_only_for_code_one()
    {
        // Only code "1" maps to "SUCCESS". "0", an unset code and refund code 2 all give an empty
        // status.
        Assert.Equal("", new Bill(new NativePayNotify { code = "0" }).payStatus);
        Assert.Equal("", new Bill(new NativePayNotify()).payStatus);
        Assert.Equal("", new Bill(new RefundOrderNotify { code = 2 }).refundStatus);
    }

    [Fact]
    public void Trade_follows_a_payment_and_its_refund()
    {
        var trade = new Trade();
        trade.Update(new Bill(SignTests.PayNotify()));
        // The payment's attach "App.月.2" splits on dots into ProductName "App", Life 30 and
        // DeviceCount 2. State becomes "Pay" and PayTime takes the bill date.
        Assert.Equal(("O1", "T1", "P1", "App", 30, 2, "Pay", "2024-01-01 10:00:00", false),
            (trade.orderNo, trade.outTradeNo, trade.payNo, trade.ProductName, trade.Life, trade.DeviceCount, trade.State, trade.PayTime, trade.IsRefund));
        trade.Update(new Bill(SignTests.RefundNotify()));
        // The refund bill has an empty attach, yet ProductName and PayTime keep the payment's
        // values. Only State and IsRefund change.
        Assert.Equal(("App", "Refund", "2024-01-01 10:00:00", true), (trade.ProductName, trade.State, trade.PayTime, trade.IsRefund));
    }

    /// <summary>
    /// The middle attach segment is either a period word mapped to days or a plain number taken as
    /// is, for example "45" gives 45.
    /// </summary>
    [Theory]
    [InlineData("日", 1)]
    [InlineData("周", 7)]
    [InlineData("月", 30)]
    [InlineData("季", 90)]
    [InlineData("半年", 180)]
    [InlineData("年", 360)]
    [InlineData("45", 45)]
    public void Trade_reads_the_life_from_the_attach(string life, int days)
    {
        var trade = new Trade();
        trade.Update(new Bill { attach = $"App.{life}.1", payStatus = "SUCCESS" });
        Assert.Equal(days, trade.Life);
    }

    [Fact]
    public void Trade_rejects_a_non_numeric_count()
        => Assert.Throws<FormatException>(() => new Trade().Update(new Bill { attach = "App.月.x" }));
}
