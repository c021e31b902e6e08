/*
 * Merges two processing states so that the result is Ready only when both inputs are Ready. The
 * same rule is lifted to async data providers, plain data providers and readonly properties.
 * WhenReady runs an action once the state becomes Ready.
 */
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing
{
    public static class ProcessingStateEx
    {
        public static ProcessingState Combine(this ProcessingState state1, ProcessingState state2)
        {
            // Any other pair gives Processing, including Ready with Processing.
            return state1 == ProcessingState.Ready && state2 == ProcessingState.Ready
                ? ProcessingState.Ready
                : ProcessingState.Processing;
        }

        public static IAsyncDataProvider<ProcessingState> Combine(this IAsyncDataProvider<ProcessingState> stateProvider1, IDataProvider<ProcessingState> stateProvider2)
        {
            // The second provider is passed through Switch() before combining, as in the next
            // overload. Each pair of values is merged by the scalar Combine above.
            return CombineEx.Combine(stateProvider1, stateProvider2.Switch(), (ProcessingState state1, ProcessingState state2) => Combine(state1, state2));
        }

        public static IAsyncDataProvider<ProcessingState> Combine(this IAsyncDataProvider<ProcessingState> stateProvider1, IAsyncDataProvider<ProcessingState> stateProvider2)
        {
            return CombineEx.Combine(stateProvider1, stateProvider2.Switch(), (ProcessingState state1, ProcessingState state2) => Combine(state1, state2));
        }

        public static IDataProvider<ProcessingState> Combine(this IDataProvider<ProcessingState> stateProvider1, IDataProvider<ProcessingState> stateProvider2)
        {
            return CombineEx.Combine(stateProvider1, stateProvider2, (ProcessingState state1, ProcessingState state2) => Combine(state1, state2));
        }

        public static IReadonlyProperty<ProcessingState> Combine(this IReadonlyProperty<ProcessingState> stateProvider1, IReadonlyProperty<ProcessingState> stateProvider2, Lifetime lifetime)
        {
            return stateProvider1.Compose(lifetime, stateProvider2, (state1, state2) => Combine(state1, state2));
        }

        public static void WhenReady(this IReadonlyProperty<ProcessingState> stateProvider, Lifetime lifetime, Action action)
        {
            // Returning true from the handler ends the subscription, so the action runs at most
            // once, on the first Ready value seen. Processing values are skipped, and listening
            // goes on until a Ready value arrives or the lifetime ends.
            stateProvider.AdviseUntil(lifetime, state =>
            {
                if (state == ProcessingState.Ready)
                {
                    action();
                    return true;
                }
                return false;
            });
        }
    }
}
