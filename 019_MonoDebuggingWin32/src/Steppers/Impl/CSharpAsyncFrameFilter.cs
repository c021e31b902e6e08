/*
 * Decides whether a stepping frame belongs to the async plumbing of tasks rather than to user
 * code. SkipFrame resolves metadata for the frame and for its caller, then answers true in three
 * cases: the frame's declaring type is one of the builder or awaiter types in ourSkipTypes; it is
 * one of four waiting or notification methods on Task or ValueTask; or it is any method other than
 * MoveNext whose caller is declared on a method builder type.
 */
using System.Collections.Generic;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Steppers.Impl
{
    [DebuggerSessionComponent(typeof(CorDebuggerType))]
    public class CSharpAsyncFrameFilter : IFrameFilter
    {
        private readonly CorDebuggerSession mySession;
        private readonly ILogger myLogger;

        public CSharpAsyncFrameFilter(CorDebuggerSession session, ILogger logger)
        {
            mySession = session;
            myLogger = logger;
        }

        public bool SkipFrame(ICorFrame frame)
        {
            // Either lookup can yield null, and then the matching name below is null too.
            var method = CorMetadataUtil.GetMetadataMethod(mySession, frame);
            var callerMethod = CorMetadataUtil.GetMetadataMethod(mySession,  frame.GetCallerSafe());

            var name = method?.DeclaringType.FullyQualifiedName;
            var callerName = callerMethod?.DeclaringType.FullyQualifiedName;

            myLogger.Trace($"CSharpAsyncFrameFilter: name0 = {name}, name1 = {callerName}");

            // A null name is simply not found in the set, so an unresolved frame falls through to
            // the later checks.
            if (ourSkipTypes.Contains(name))
                return true;

            if (name == "System.Threading.Tasks.Task" || name == "System.Threading.Tasks.ValueTask")
            {
                // Reaching here means name matched a literal, so method is known to be non-null.
                if (method.Name == "Wait" || method.Name == "GetAwaiter" ||
                    method.Name == "SetNotificationForWaitCompletion" ||
                    method.Name == "NotifyDebuggerOfWaitCompletionIfNecessary")
                {
                    return true;
                }
            }

            // A null method also passes this test, so a frame without metadata is still skipped
            // when its caller is a builder. MoveNext, the method that C# async state machines run,
            // is exempt because the builder calls it to resume the user's async body.
            if (method?.Name != "MoveNext")
            {
                if (callerName == "System.Runtime.CompilerServices.AsyncTaskMethodBuilder" ||
                    callerName == "System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1" ||
                    callerName == "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder" ||
                    callerName == "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder`1" ||
                    callerName == "System.Runtime.CompilerServices.AsyncMethodBuilderCore")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Names follow metadata form, where a suffix such as `1 marks a generic type definition
        /// with one type parameter.
        /// </summary>
        private static readonly HashSet<string> ourSkipTypes = new()
        {
            "System.Runtime.CompilerServices.AsyncTaskMethodBuilder",
            "System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1",
            "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder",
            "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder`1",
            "System.Runtime.CompilerServices.TaskAwaiter",
            "System.Runtime.CompilerServices.TaskAwaiter`1",
            "System.Runtime.CompilerServices.ValueTaskAwaiter",
            "System.Runtime.CompilerServices.ValueTaskAwaiter`1",
        };
    }
}
