using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;

namespace Mono.Debugging.Soft.CallStacks
{
  /// <summary>The runtime's frame behind a frame of this engine's call stacks.</summary>
  public static class SoftStackFrameEx
  {
    public static StackFrame GetSoftFrame(this Client.CallStacks.IStackFrame frame) => ((IStackFrame<StackFrame>) frame).Frame;

    public static MethodMirror GetMethodMirror(this IStackFrame<StackFrame> frame) => frame.Frame.Method;
  }
}
