using System.Text.Json;
using System.Text.Json.Nodes;

namespace CsBase;

public static class CsBaseEx
{
    /// <summary>
    /// Serializes the object's runtime type with the default options, so every field keeps its
    /// declared name, nulls stay as null and [JsonIgnore] members are left out.
    /// </summary>
    public static JsonObject AsJsonObject(this object obj)
        => JsonSerializer.SerializeToNode(obj, obj.GetType())!.AsObject();

    /// <summary>Two hex digits a byte.</summary>
    public static string ToHexString(this byte[] bytes)
        => Convert.ToHexString(bytes);
}
