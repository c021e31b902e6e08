/*
 * IsApplicable reports whether this provider handles a frame. GetFrameProperties may return null,
 * and GetFrameRange returns a nullable PositionSpan; both take calculation options.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;
using Debugger.Common.Ranges;

namespace Mono.Debugging.Backend.CallStacks;

public interface IStackFramePropertiesProvider<in TFrame>
{
    bool IsApplicable([NotNull] IStackFrame<TFrame> frame);

    [CanBeNull]
    IStackFrameProperties GetFrameProperties([NotNull] IStackFrame<TFrame> frame, [NotNull] FramePropertiesCalculationOptions options);

    PositionSpan? GetFrameRange([NotNull] IStackFrame<TFrame> frame, [NotNull] FramePropertiesCalculationOptions options);
}
