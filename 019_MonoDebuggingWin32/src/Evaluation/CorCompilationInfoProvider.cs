using JetBrains.Metadata.Access;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Evaluation
{
  /// <summary>What an expression is compiled in: the frame's module and its function's method.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorCompilationInfoProvider : ICompilationInfoProvider
  {
    public MethodInfoForCompilation GetFrameInfo(IStackFrame frame, IValueFetchOptions evaluationOptions) =>
      frame is Backend.CallStacks.IStackFrame<ICorFrame> cor ? new MethodInfoForCompilation(frame.ModuleInfo, new MetadataToken(cor.Frame.GetFunctionTokenSafe())) : null;

    /// <summary>Types are not compiled in (no display strings) by this engine yet.</summary>
    public TypeInfoForCompilation GetTypeInfo(IStackFrame frame, IMetadataTypeLite type) => null;
  }
}
