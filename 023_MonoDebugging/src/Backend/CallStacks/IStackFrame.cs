/*
 * Declares a typed stack frame that wraps a non-null backend frame together with its property
 * calculation options. It also declares a provider that supplies extension objects for a given
 * typed frame.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.CallStacks;

public interface IStackFrameExtensionProvider<in TFrame>
{
    IEnumerable<IStackFrameExtension> GetFrameExtensions(IStackFrame<TFrame> frame);
}

public interface IStackFrame<out TFrame> : IStackFrameInternal
{
    [NotNull] TFrame Frame { get; }

    FramePropertiesCalculationOptions FrameCalculationOptions { get; }
}
