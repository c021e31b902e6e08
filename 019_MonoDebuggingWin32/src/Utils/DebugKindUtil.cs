/*
 * Maps the debugger's DebugKind option to the kind of stack walker for threads: an app project
 * gets the live walker, a crash dump gets the dump walker, and any other kind throws
 * InvalidOperationException.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugging.Client;
using DebuggerOptions = Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.Utils
{
  public static class DebugKindUtil
  {
    public static CorDebugThreadTools.StackWalkerType ToWalkerType(this DebuggerOptions.DebugKind kind)
    {
      switch (kind)
      {
        case DebuggerOptions.DebugKind.AppProject:
          return CorDebugThreadTools.StackWalkerType.Live;
        case DebuggerOptions.DebugKind.CrashDump:
          return CorDebugThreadTools.StackWalkerType.Dump;
        default:
          throw new InvalidOperationException($"Unknown DebugKind {kind}");
      }
    }
  }
}
