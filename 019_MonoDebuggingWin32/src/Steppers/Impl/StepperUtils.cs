using System.Linq;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  /// <summary>Where a thread stands for a step: read once from its active frame.</summary>
  public static class StepperUtils
  {
    /// <summary>
    /// The thread's process, active frame, function, module, symbol method, method specification, method token, IL
    /// offset and the IL range of the sequence point holding that offset: the last one at or below it, up to the next
    /// one or the end of the method's code. What cannot be read stays null (or 0).
    /// </summary>
    public static (ICorDebugProcess Process, ICorFrame Frame, ICorDebugFunction Function, ICorDebugModule Module,
      IManagedSymbolMethod Method, MethodSpecification MethodInfo, uint MethodToken, uint CurrentIlOffset,
      COR_DEBUG_STEP_RANGE? CurrentSequencePoint) GetStepProperties([NotNull] CorDebuggerSession session, [NotNull] ICorThread thread)
    {
      thread.CorDebugThread.GetProcess(out var process);
      var frame = thread.CorDebugThread.GetActiveFrame(out var activeFrame) < 0 ? null : activeFrame.ToCorFrame(session.DebugKind);
      var function = frame?.GetFunctionSafe();
      if (function == null)
        return (process, frame, null, null, null, null, 0, 0, null);

      function.GetModule(out var module);
      var methodToken = frame.GetFunctionTokenSafe();
      var method = module == null ? null : session.AppDomainsManager.TryGetModuleInfo(module)?.Symbols.GetMethod(methodToken, SymbolsSourceType.All);
      var ilOffset = (frame as ICorIlFrame)?.GetIPAndMappingResultSafe()?.IP ?? 0;
      COR_DEBUG_STEP_RANGE? range = null;
      var points = method?.SequencePoints.OrderBy(point => point.Offset).ToList();
      var current = points?.LastOrDefault(point => point.Offset <= ilOffset);
      if (current != null)
      {
        var next = points.FirstOrDefault(point => point.Offset > current.Offset);
        var end = next != null ? (uint) next.Offset : function.GetILCode(out var code) >= 0 && code.GetSize(out var size) >= 0 ? size : uint.MaxValue;
        range = new COR_DEBUG_STEP_RANGE { startOffset = (uint) current.Offset, endOffset = end };
      }
      return (process, frame, function, module, method, CorMetadataUtil.GetMethodInfo(function, session), methodToken, ilOffset, range);
    }
  }
}
