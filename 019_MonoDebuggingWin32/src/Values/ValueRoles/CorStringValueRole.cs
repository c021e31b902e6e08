/*
 * Reads a string's text and length through ICorDebugStringValue, fetching the value again for
 * every member. Substrings are cut from the full text.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  /// <summary>A string: its text read through the API's string value; as an object it is the string object itself.</summary>
  public class CorStringValueRole : MutableToObjectValueRoleBase<ICorValue>, IStringValueRole
  {
    public CorStringValueRole(IValueReference<ICorValue> valueReference, IReifiedType reifiedType,
      IValueServicesFacade<ICorValue> valueServices, IValueFetchOptions creationOptions)
      : base(valueReference, reifiedType, creationOptions, valueServices.RoleFactory)
    {
    }

    /// <summary>
    /// Throws "The value is not a string" when the unwrapped value does not support the string
    /// interface.
    /// </summary>
    private ICorDebugStringValue StringValue =>
      ValueReference.GetValue(CreationOptions).Value.Unwrap().QIThrowError<ICorDebugStringValue>("The value is not a string");

    public string GetString() => StringValue.GetText();

    /// <summary>
    /// Returns null when the text is null. It throws ArgumentOutOfRangeException when the range
    /// overruns the text, for example start 1 and length 5 on "abc".
    /// </summary>
    public string GetSubstring(int startOffset, int length) => GetString()?.Substring(startOffset, length);

    public int Length
    {
      get
      {
        // The API returns the length as a uint, which is cast to int.
        StringValue.GetLength(out var length).AssertSucceeded("string.GetLength()");
        return (int) length;
      }
    }

    /// <summary>
    /// Passes false to the base ToObject, where the primitive role passes true.
    /// </summary>
    public override IObjectValueRole<ICorValue> ToObject() => ToObject(false);
  }
}
