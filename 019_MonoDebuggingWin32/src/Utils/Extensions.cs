/*
 * Gets the thread from a debugger event's arguments and throws an ArgumentException, naming the
 * event-args type, when no thread is present.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Util;

namespace Mono.Debugging.Win32.Utils
{
  public static class Extensions
  {
    public static ICorDebugThread GetThreadOrThrow(this CorEventArgs args)
    {
      return args.Thread ?? throw new ArgumentException($"{args.GetType().Name} should contain information about thread");
    }
  }
}
