/*
 * Extension entry points for pinning debugger values. One returns the strong-handle value and
 * disposes its cookie when a lifetime ends; the other returns a cookie the caller must dispose.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Win32.Utils;

public static class ICorDebugValueUtil
{
  [CanBeNull]
  public static T TryGetPinnedValue<T>([NotNull] this T value, Lifetime lifetime) where T : ICorDebugValue
  {
    return PinnedICorDebugValueCookie<T>.TryGetPinnedValue(value, lifetime);
  }

  public static PinnedICorDebugValueCookie<T> GetPinnedValueCookie<T>([NotNull] this T value) where T : ICorDebugValue
  {
    return PinnedICorDebugValueCookie<T>.Create(value);
  }
}
