// Fills, on .NET Framework only, the few newer base-library members that the stand-ins and the designer call.
#if NETFRAMEWORK
using System.Collections.Generic;
using System.Text;

namespace System
{
  public static class FrameworkFills
  {
    public static bool Remove<TK, TV>(this Dictionary<TK, TV> dictionary, TK key, out TV value) =>
      dictionary.TryGetValue(key, out value) && dictionary.Remove(key);

    public static void Deconstruct<TK, TV>(this KeyValuePair<TK, TV> pair, out TK key, out TV value)
    {
      key = pair.Key;
      value = pair.Value;
    }

    public static int GetBytes(this Encoding encoding, string text, Span<byte> bytes)
    {
      var array = encoding.GetBytes(text);
      array.CopyTo(bytes);
      return array.Length;
    }

    public static string GetString(this Encoding encoding, ReadOnlySpan<byte> bytes) => encoding.GetString(bytes.ToArray());

    public static bool Contains(this string text, string value, StringComparison comparison) => text.IndexOf(value, comparison) >= 0;

    public static bool IsAssignableTo(this Type type, Type? target) => target != null && target.IsAssignableFrom(type);
  }
}
#endif
