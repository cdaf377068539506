/*
 * Checks two things. Service replies deserialize into their response types with every field
 * filled. Each type's CREATE TABLE statement, run on an in-memory SQLite database, yields exactly
 * the columns that the type serializes to.
 */
using System.Text.Json;
using CsBase;
using Microsoft.Data.Sqlite;
using YunGouOS;

namespace NetStore.Tests;

public class ReplyTableTests
{
    [Fact]
    public void Replies_deserialize_every_field()
    {
        var pay = JsonSerializer.Deserialize<NativePayRsp>("""{"code":0,"data":"weixin://q","msg":"ok"}""")!;
        Assert.Equal((0, "weixin://q", "ok"), (pay.code, pay.data, pay.msg));
        var refund = JsonSerializer.Deserialize<RefundOrderRsp>("""{"code":0,"data":{"payNo":"P1","payRefundNo":"R1","refundStatus":1},"msg":"ok"}""")!;
        Assert.Equal(("P1", "R1", 1), (refund.data!.payNo, refund.data.payRefundNo, refund.data.refundStatus));
        // PayOK and RefundOK test for "SUCCESS". The first row has a FAIL refund, so RefundOK is
        // false. The second row has no payStatus, so PayOK is false.
        var bill = JsonSerializer.Deserialize<DownLoadBillRsp>("""
            {"code":0,"msg":"ok","data":{"url":"u","total":{"billMoney":9.9,"orderMoney":10,"poundage":0.1,"refundMoney":1.5},
             "list":[{"payNo":"P1","payStatus":"SUCCESS","refundStatus":"FAIL"},{"payNo":"P1","payRefundNo":"R1","refundStatus":"SUCCESS"}]}}
            """)!;
        Assert.Equal((9.9m, 10m, 0.1m, 1.5m, "u"), (bill.data.total.billMoney, bill.data.total.orderMoney, bill.data.total.poundage, bill.data.total.refundMoney, bill.data.url));
        Assert.Equal((true, false, false, true, "P1.R1"),
            (bill.data.list[0].PayOK(), bill.data.list[0].RefundOK(), bill.data.list[1].PayOK(), bill.data.list[1].RefundOK(), bill.data.list[1].TbKey));
        var info = JsonSerializer.Deserialize<GetWxBillInfoRsp>("""{"code":0,"data":{"wxBillNo":"W1","wxBillStatus":"1","money":"9.9"},"msg":"ok"}""")!;
        Assert.Equal(("W1", "1", "9.9"), (info.data!.wxBillNo, info.data.wxBillStatus, info.data.money));
        // Product.ToString joins Name, Life, DeviceCount and Price with dots. Price "9.9"
        // therefore yields the trailing "9.9".
        var rows = JsonSerializer.Deserialize<XRsp<Product>>("""{"code":0,"data":[{"Name":"App","Life":30,"DeviceCount":"2","Price":"9.9"}],"msg":"ok"}""")!;
        Assert.Equal("App.30.2.9.9", rows.data.Single().ToString());
        // The untyped XRsp keeps data as a plain array of mixed elements.
        var any = JsonSerializer.Deserialize<XRsp>("""{"code":1,"data":[1,"a"],"msg":"no"}""")!;
        Assert.Equal((1, 2, "no"), (any.code, any.data.Length, any.msg));
    }

    public static TheoryData<Type, string> Tables => new()
    {
        { typeof(Product), Product.Sql_CREATE_TABLE },
        { typeof(Bill), Bill.Sql_CREATE_TABLE },
        { typeof(Trade), Trade.Sql_CREATE_TABLE },
        { typeof(Treaty), Treaty.Sql_CREATE_TABLE },
        { typeof(SysDisk), SysDisk.Sql_CREATE_TABLE },
        { typeof(Introduce), Introduce.Sql_CREATE_TABLE },
        { typeof(WXBill), WXBill.Sql_CREATE_TABLE },
        { typeof(NativePayNotify), NativePayNotify.Sql_CREATE_TABLE },
        { typeof(RefundOrderNotify), RefundOrderNotify.Sql_CREATE_TABLE },
    };

    [Theory]
    [MemberData(nameof(Tables))]
    public void Table_is_created_with_the_serialized_columns(Type type, string sql)
    {
        using var db = new SqliteConnection("Data Source=:memory:");
        db.Open();
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
        // The table is looked up by the type's class name, so the SQL must create a table of
        // exactly that name. Otherwise no columns come back and the test fails.
        cmd.CommandText = "SELECT name FROM pragma_table_info($table)";
        cmd.Parameters.AddWithValue("$table", type.Name);
        var columns = new List<string>();
        using (var reader = cmd.ExecuteReader())
            while (reader.Read())
                columns.Add(reader.GetString(0));
        // Expected columns are the JSON keys of a default instance: declared names, null members
        // kept, [JsonIgnore] members dropped. A key named SP is left out of the comparison.
        var names = Activator.CreateInstance(type)!.AsJsonObject().Select(kv => kv.Key).Where(name => name != "SP");
        // Sorting both sides ordinally makes column order irrelevant while still catching missing
        // or extra names.
        Assert.Equal(names.Order(StringComparer.Ordinal), columns.Order(StringComparer.Ordinal));
    }
}
