/*
 * Wraps an ICorDebugValue as an ICorValue. Create is the only way to build one and stores the
 * value unchanged.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Annotations;

namespace Mono.Debugging.Win32 {
  /// <inheritdoc />
  public class SimpleCorValue : ICorValue {
    private SimpleCorValue([NotNull] ICorDebugValue value) {
      Value = value;
    }

    public ICorDebugValue Value { get; }

    public static SimpleCorValue Create([NotNull] ICorDebugValue value) {
      return new SimpleCorValue(value);
    }
  }
}
