/*
 * Picks the values provider for a frame. The injected providers are sorted once by ascending
 * Priority, and the first applicable one wins. When none applies, a shared default answers every
 * query with null or an empty sequence, so lookup falls back instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Backend.CallStacks
{
   [DebuggerSessionComponent()]
   internal class StackFrameValuesProviders<TFrame> : IStackFrameValuesProviders<TFrame>
   {
      /// <summary>
      /// Stateless and static, so one instance serves every registry of the same TFrame.
      /// </summary>
      private static readonly DefaultFrameValuesProvider ourDefaultProvider = new DefaultFrameValuesProvider();

      [NotNull]
      private readonly IReadOnlyList<IStackFrameValuesProvider<TFrame>> myProviders;

      public StackFrameValuesProviders([NotNull] IEnumerable<IStackFrameValuesProvider<TFrame>> providers)
      {
         // OrderBy is stable, so providers with equal priority keep their injection order; an
         // async provider with priority 3 is tried before one with priority 10.
         myProviders = providers.OrderBy(provider => provider.Priority).ToIReadOnlyList();
      }


      public IStackFrameValuesProvider<TFrame> GetValuesProvider(IStackFrame<TFrame> frame)
      {
         foreach (var provider in myProviders)
         {
            if (provider.IsApplicable(frame))
            {
               return provider;
            }
         }

         return ourDefaultProvider;
      }


      private class DefaultFrameValuesProvider : IStackFrameValuesProvider<TFrame>
      {
         /// <summary>
         /// This priority never affects selection, because the default is returned only after the
         /// sorted list has no match.
         /// </summary>
         public int Priority => int.MaxValue;
         public bool IsApplicable(IStackFrame<TFrame> frame) => true;

         public IValue GetActiveException(IStackFrame<TFrame> stackFrameBase, IValueFetchOptions options)
         {
            return null;
         }

         public IValue GetThis(IStackFrame<TFrame> frame, IPresentationOptions options)
         {
            return null;
         }

         public IEnumerable<IValue> GetLocalVariables2(IStackFrame<TFrame> frame, IPresentationOptions options)
         {
            yield break;
         }

         public IEnumerable<IValue> GetArguments2(IStackFrame<TFrame> frame, IValueFetchOptions options)
         {
            yield break;
         }

         public IValue EvaluateExpression(IStackFrame<TFrame> frame, string expression, IEvaluationOptions options)
         {
            return null;
         }

         public IEnumerable<IValueEntity> GetExtraFrameValues(IStackFrame<TFrame> stackFrameBase)
         {
            yield break;
         }
      }
   }
}
