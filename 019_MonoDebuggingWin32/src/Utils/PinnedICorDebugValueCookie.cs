/*
 * Wraps a debugger value in a strong handle so it stays valid while the cookie is alive.
 * Construction does not throw: failures are logged, Value stays default and Success false.
 * TryGetPinnedValue ties the cookie to a lifetime, disposing it when the lifetime terminates, and
 * returns the pinned value, which may be null.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32.Utils;

public partial struct PinnedICorDebugValueCookie<T> : IDisposable where T : ICorDebugValue
{
  private readonly T _value;

  [CanBeNull]
  public readonly T Value => _value;

  public bool Success { get; private set; }

  private PinnedICorDebugValueCookie([NotNull] T value)
  {
    try
    {
      _value = value.GetStrongHandleValue().QI<T>();
    }
    catch (Exception exception)
    {
      _value = default;
      Logger.LogException("Failed to create handle", exception);
    }

    Success = _value != null;
  }

  internal static PinnedICorDebugValueCookie<T> Create([NotNull] T value)
  {
    return new PinnedICorDebugValueCookie<T>(value);
  }

  [CanBeNull]
  internal static T TryGetPinnedValue([NotNull] T value, Lifetime lifetime)
  {
    return lifetime.Bracket(() => Create(value), pinnedValue => pinnedValue.Dispose()).Value;
  }
}
