/*
 * Wraps an existing value reference and ties it to one stack frame, which it reports as both its
 * originating frame and its hierarchy parent. Its primary role comes from the role factory, which
 * receives this wrapper rather than the wrapped reference, so the role sees the frame binding.
 * Every other member comes from BoundValueReference.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.ObjectId
{
    public class FrameBoundValueReference<TValue> : BoundValueReference<TValue> where TValue : class
    {
        [NotNull]
        private readonly IValueRoleFactory<TValue> myRoleFactory;
        public FrameBoundValueReference([NotNull] IValueReference<TValue> originValue, [NotNull] IValueRoleFactory<TValue> roleFactory, [NotNull] IStackFrame stackFrame) : base(originValue)
        {
            myRoleFactory = roleFactory;
            OriginatingFrame = stackFrame;
        }

        public override IValueRole GetPrimaryRole(IValueFetchOptions options)
        {
            return myRoleFactory.GetPrimaryRole(this, options);
        }

        public override IStackFrame OriginatingFrame { get; }

        public override IDebuggerHierarchyObject Parent => OriginatingFrame;
    }
}
