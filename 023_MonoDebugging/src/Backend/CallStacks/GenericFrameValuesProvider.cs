/*
 * Reads the values of any frame whose physical adapter implements IFramePhysicalAdapter<TValue>.
 * Each member casts that adapter and hands the request to it. Its priority of 0 is lower than the
 * 2 of the native provider.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.CallStacks
{
    /// <summary>
    /// The values of a frame as the engine's physical adapter of the frame reads them: this, the arguments, and the locals
    /// followed by the compiler-generated variables.
    /// </summary>
    public class GenericFrameValuesProvider<TFrame, TValue> : StackFrameValuesProviderBase<TFrame, TValue> where TValue : class
    {
        public GenericFrameValuesProvider(ILogger logger) : base(logger)
        {
        }

        public override int Priority => 0;

        /// <summary>
        /// The other members cast with Adapter, so they rely on a frame having passed this test;
        /// otherwise the cast throws InvalidCastException.
        /// </summary>
        public override bool IsApplicable(IStackFrame<TFrame> frame) => frame.PhysicalAdapter is IFramePhysicalAdapter<TValue>;

        private static IFramePhysicalAdapter<TValue> Adapter(IStackFrame<TFrame> frame) => (IFramePhysicalAdapter<TValue>) frame.PhysicalAdapter;

        protected override IValueReference<TValue> GetThisReference(IStackFrame<TFrame> frame, IPresentationOptions options) => Adapter(frame).GetThis();

        /// <summary>
        /// The options are not used here. Compiler-generated variables always come after the
        /// ordinary locals.
        /// </summary>
        public override IEnumerable<IValueReference<TValue>> GetLocalVariablesReferences(IStackFrame<TFrame> frame, IPresentationOptions options) =>
            Adapter(frame).GetLocalVariables().Concat(Adapter(frame).GetCompilerGeneratedVariables());

        public override IEnumerable<IValueReference<TValue>> GetArgumentReferences(IStackFrame<TFrame> frame, IValueFetchOptions options) =>
            Adapter(frame).GetArguments();
    }
}
