/*
 * Answers mixed-mode debugging queries for the soft debugger by reading the managed call stack of
 * debuggee threads. For a thread's top frame it scans the IL from the current offset to the first
 * call, and reports that callee's metadata token and module MVID only if it is an unmanaged
 * export, internal call or P/Invoke. It also maps a native thread id to the app-domain ids of that
 * thread's frames, provided the VM can report native thread ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugger.Soft.Mono.Debugger.Soft;
using Mono.Debugging.Client.MixedMode;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Soft.CallStacks;

namespace Mono.Debugging.Soft.MixedMode
{
  public class SoftMixedModeHost : IMixedModeHost
  {
    private SoftDebuggerSession mySession;
    private ILogger myLogger;

    public SoftMixedModeHost(SoftDebuggerSession session, ILogger logger)
    {
      mySession = session;
      myLogger = logger;
    }

    public MetadataTokenAndModuleMvid? GetDescriptionOfNativeMethodWeStayOn(IThread thread)
    {
      // Only the top frame is examined; null means the first call at or after the current IL
      // offset is not native, or there is no call left in the method.
      if (!TryGetNextExternCall(thread.CallStack.TopFrame.GetSoftFrame(), out var methodMirror))
        return null;

      var logger = myLogger;
      {
        logger.Info($"External call is {methodMirror.FullName}");
      }
      return new MetadataTokenAndModuleMvid(methodMirror.MetadataToken,
        methodMirror.Metadata.Module.Mvid);
    }

    public IEnumerable<long> GetFramesDomainFriendlyNames(long nativeThreadId)
    {
      if (!mySession.VirtualMachine.Version.Thread__RetrievingNativeThreadIdSupported())
        throw new NotSupportedException("Retrieving TID is not supported by VM");

      // Linear search over the session's threads by native TID; when no thread matches, an empty
      // array is returned rather than an error.
      var thread = mySession.ThreadsManager.Threads.FirstOrDefault(x => x.Thread.TID == nativeThreadId);
      if (thread != null)
        return thread.CallStack.Frames.Select(x => x.GetSoftAppDomain().Id).ToArray();

      return Array.Empty<long>();
    }

    private static bool TryGetNextExternCall(StackFrame frame, out MethodMirror methodMirror)
    {
      methodMirror = null;
      var ip = frame.Location.ILOffset;

      var instructions = frame.Method.GetMethodBody().Instructions;

      // SkipWhile drops only instructions before the current offset, so the instruction at ip
      // itself is checked.
      foreach (var instruction in instructions.SkipWhile(x => x.Offset < ip).ToArray())
      {
        var opCode = instruction.OpCode;

        if (opCode == Mono.Cecil.Cil.OpCodes.Call || opCode == Mono.Cecil.Cil.OpCodes.Callvirt)
        {
          var debuggerMethod = (MethodMirror)instruction.Operand;
          if (debuggerMethod.Metadata.IsUnmanagedExport ||
              debuggerMethod.Metadata.IsInternalCall || debuggerMethod.Metadata.IsPInvokeImpl)
          {
            methodMirror = debuggerMethod;
            return true;
          }

          // Only the first call or callvirt counts: with "call ManagedFoo; call NativeBar" ahead,
          // the search stops at ManagedFoo and returns false.
          return false;
        }
      }

      return false;
    }

    public record struct MetadataTokenAndModuleMvid(int MetadataToken, Guid ModuleMvid);
  }
}
