/*
 * Signs and checks request and notice bodies with an MD5 digest over their sorted signed fields
 * plus a shared key.
 */
using System.Text.Json.Nodes;
using NetStore;
using CsBase;
using System.Security.Cryptography;
using System.Text;

namespace YunGouOS;

public static class YunGouOSEx
{
    /// <summary>
    /// Writes the digest both into the returned JSON and back into req.sign.
    /// </summary>
    public static JsonObject Sign<T>(this T req, string key) where T : ISignable
    {
        var jso = req.AsJsonObject();
        jso["sign"] = req.sign = jso.GetSign(req.SignKeys(), key);//签名
        return jso;
    }
    public static bool Verify<T>(this T notify, string key) where T : ISignable
    {
        var jso = notify.AsJsonObject();
        var expected = jso.GetSign(notify.SignKeys(), key);
        // An absent or null "sign" never matches. The comparison is
        // case-sensitive against the upper-case hex that GetSign produces.
        var received = jso["sign"]?.ToString();
        return expected == received;
    }
    /// <summary>
    /// Joins each non-empty signed field as key=value&amp; in array order, then appends
    /// key=&lt;payKey&gt;; for example, Money "9.9", an empty PayID and key K give
    /// "Money=9.9&amp;key=K". The MD5 of the UTF-8 bytes is returned as upper-case hex.
    /// </summary>
    public static string GetSign(this JsonObject jso, string[] arrKeys, string payKey)
    {
        var sb = new StringBuilder();
        foreach (var key in arrKeys)
        {
            var value = jso[key]?.ToString();
            if (string.IsNullOrEmpty(value))
                continue;
            sb.Append(key + "=").Append(value + "&");
        }
        sb.Append("key=" + payKey);
        return MD5.HashData(Encoding.UTF8.GetBytes(sb.ToString())).ToHexString().ToUpper();
    }
}
