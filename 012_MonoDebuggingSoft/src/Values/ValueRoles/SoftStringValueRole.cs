/*
 * Exposes a string value's text by reading the mirror through the value reference on every call.
 * Substring and length both work from that same read, so nothing is cached between calls.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>A string mirror: its text is read from the runtime; as an object it is the string object itself.</summary>
  public class SoftStringValueRole : MutableToObjectValueRoleBase<Value>, IStringValueRole
  {
    public SoftStringValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions,
      IValueRoleFactory<Value> roleFactory)
      : base(valueReference, reifiedType, creationOptions, roleFactory)
    {
    }

    public string GetString() => ((StringMirror) ValueReference.GetValue(CreationOptions)).Value;

    /// <summary>
    /// Offsets index the whole text: start 2 and length 3 on "abcdef" give "cde". A null text gives
    /// null, and a range past the end throws.
    /// </summary>
    public string GetSubstring(int startOffset, int length) => GetString()?.Substring(startOffset, length);

    public int Length => GetString().Length;

    public override IObjectValueRole<Value> ToObject() => ToObject(false);
  }
}
