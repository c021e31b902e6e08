using JetBrains.Metadata.Access;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Soft.CallStacks;
using StackFrame = Mono.Debugger.Soft.StackFrame;

namespace Mono.Debugging.Soft.Evaluation
{
  /// <summary>What an expression is compiled in: the frame's module and method.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftCompilationInfoProvider : ICompilationInfoProvider
  {
    public MethodInfoForCompilation GetFrameInfo(IStackFrame frame, IValueFetchOptions evaluationOptions) =>
      frame is Backend.CallStacks.IStackFrame<StackFrame> soft ? new MethodInfoForCompilation(frame.ModuleInfo, new MetadataToken((uint) soft.Frame.Method.MetadataToken)) : null;

    /// <summary>Types are not compiled in (no display strings) by this engine yet.</summary>
    public TypeInfoForCompilation GetTypeInfo(IStackFrame frame, IMetadataTypeLite type) => null;
  }
}
