using System.IO;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.CorMethodCalls;

/// <summary>Reads the debuggee's state without running its code.</summary>
public static class InterpretUtils {
  /// <summary>
  /// A static field of the type whose method the frame runs, read through that type's class in the frame's module; false
  /// for a field of another type, or when the runtime has not made the field available yet (running the static
  /// constructor is then left to the caller's general path, which may evaluate).
  /// </summary>
  public static bool TryGetStaticFieldRunCCtorIfNeeded([NotNull] IStackFrame frame, [NotNull] IMetadataField field,
    IValueFetchOptions options, ILogger logger, out ICorDebugValue value) {
    value = null;
    var corFrame = ((IStackFrame<ICorFrame>) frame).Frame;
    var function = corFrame.GetFunctionSafe();
    if (function == null || function.GetClass(out var corClass) < 0 || corClass == null || corClass.GetToken(out var classToken) < 0)
      return false;
    var declaringType = field.DeclaringType;
    if (declaringType == null || declaringType.Token.Value != classToken)
      return false;
    // The token is the type's only in its own module: the frame's module must be the field's assembly.
    if (corClass.GetModule(out var module) < 0 || module == null
        || Path.GetFileNameWithoutExtension(module.GetNameSafe()) != declaringType.Assembly?.AssemblyName?.Name)
      return false;
    var hresult = corClass.GetStaticFieldValue(field.Token.Value, corFrame.GetCorDebugFrame(), out value);
    if (hresult >= 0 && value != null)
      return true;
    logger.Trace($"Static field {declaringType.FullName}.{field.Name} is not available yet: 0x{hresult:X8}");
    value = null;
    return false;
  }
}
