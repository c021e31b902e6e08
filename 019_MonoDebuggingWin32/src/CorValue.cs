using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Annotations;

namespace Mono.Debugging.Win32 {
  /// <summary>A value whose ICorDebugValue is loaded on first use and then kept.</summary>
  public class CorValue : ICorValue {
    public delegate ICorDebugValue ValueLoader();

    private readonly ValueLoader myLoader;
    private ICorDebugValue myValue;

    private CorValue([NotNull] ValueLoader loader) {
      myLoader = loader;
    }

    public ICorDebugValue Value => myValue ??= myLoader();

    public static CorValue Create([NotNull] ValueLoader loader) {
      return new CorValue(loader);
    }
  }
}
