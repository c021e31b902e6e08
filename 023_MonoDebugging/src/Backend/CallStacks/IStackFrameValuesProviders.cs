/*
 * Picks the values provider for a given frame; the result is never null.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.CallStacks
{
    public interface IStackFrameValuesProviders<in TFrame>
    {
        [NotNull] IStackFrameValuesProvider<TFrame> GetValuesProvider(IStackFrame<TFrame> frame);
    }
}
