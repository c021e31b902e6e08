/*
 * Holds, unchanged after construction, the identity of one async method together with the sequence
 * point at its pending await. The nullable values and the sequence point may be null.
 */
using System;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Ranges;
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.CallStacks.Async
{
    public class AsyncMethodInfo
    {
        /// <summary>
        /// No argument is validated; null strings are stored as given.
        /// </summary>
        public AsyncMethodInfo([CanBeNull] IManagedSequencePoint sequencePointAtAwait, string fullModuleName, string methodName, string typeName,
            string ns, uint? methodToken, Guid? mvid, bool? isDebuggerHidden)
        {
            SequencePointAtAwait = sequencePointAtAwait;
            FullModuleName = fullModuleName;
            MethodName = methodName;
            TypeName = typeName;
            Namespace = ns;
            IsDebuggerHidden = isDebuggerHidden;
            MethodToken = methodToken;
            Mvid = mvid;
        }

        [CanBeNull] public IManagedSequencePoint SequencePointAtAwait { get; }

        public string FullModuleName { get; }

        public string MethodName { get; }

        public string TypeName { get; }

        public string Namespace { get; }

        public bool? IsDebuggerHidden { get; }

        public uint? MethodToken { get; }

        public Guid? Mvid { get; }
    }
}
