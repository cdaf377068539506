/*
 * Command-line example with two modes. `sign KEY TYPE FILE` deserializes FILE into the ISignable
 * class whose short name is TYPE, signs it with KEY and prints the JSON. `notify KEY PAY_FILE
 * [REFUND_FILE]` checks each notification, prints a Bill for each one that verifies and folds it
 * into one shared Trade. The exit code is 0 when everything verifies, 1 when any sign fails and 2
 * for bad arguments.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using NetStore;
using YunGouOS;

var print = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

var type = args is ["sign", _, var name, _]
    ? typeof(ISignable).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && t.IsClass && typeof(ISignable).IsAssignableFrom(t))
    : null;
if (type != null)
{
    var req = (ISignable)JsonSerializer.Deserialize(File.ReadAllText(args[3]), type)!;
    Console.WriteLine(req.Sign(args[1]).ToJsonString(print));
    return 0;
}
if (args is not (["notify", _, _] or ["notify", _, _, _]))
{
    Console.Error.WriteLine("usage: sign KEY TYPE FILE | notify KEY PAY_FILE [REFUND_FILE]");
    return 2;
}

var trade = new Trade();
var verified = true;
// toBill runs only after the sign verifies. verified is ANDed across calls, so one failure gives
// exit code 1 while later files are still checked.
void Fold(string what, ISignable notify, Func<Bill> toBill)
{
    var ok = notify.Verify(args[1]);
    Console.WriteLine($"{what}: {(ok ? "verified" : "sign does not verify, no bill")}");
    verified &= ok;
    if (!ok)
        return;
    var bill = toBill();
    Console.WriteLine(JsonSerializer.Serialize(bill, print));
    trade.Update(bill);
}

var pay = JsonSerializer.Deserialize<NativePayNotify>(File.ReadAllText(args[2]))!;
Fold("payment", pay, () => new Bill(pay));
if (args.Length > 3)
{
    var refund = JsonSerializer.Deserialize<RefundOrderNotify>(File.ReadAllText(args[3]))!;
    Fold("refund", refund, () => new Bill(refund));
}
Console.WriteLine("trade: " + JsonSerializer.Serialize(trade, print));
return verified ? 0 : 1;
