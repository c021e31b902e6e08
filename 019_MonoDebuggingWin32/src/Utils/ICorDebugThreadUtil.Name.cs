using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.Utils;

public static partial class ICorDebugThreadUtil
{
  /// <summary>The managed Thread object's name field: null while it is unset.</summary>
  [CanBeNull]
  private static string GetThreadName([NotNull] ICorDebugObjectValue value, [NotNull] IMetadataField nameField)
  {
    // The field is read through the object's own class.
    value.GetClass(out ICorDebugClass @class).AssertSucceeded("val.GetClass(out @class)");
    value.GetFieldValue(@class, nameField.Token.Value, out ICorDebugValue fieldValue).AssertSucceeded("val.GetFieldValue(nameField)");
    // A field value that is not a reference gives null.
    var reference = fieldValue.QI<ICorDebugReferenceValue>();
    if (reference == null || reference.IsNull())
      return null;
    // Null when the referenced object is not a string.
    return reference.Dereference().QI<ICorDebugStringValue>()?.GetText();
  }
}
