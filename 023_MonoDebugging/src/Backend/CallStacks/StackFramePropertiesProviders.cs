/*
 * Chooses the properties provider for a frame by returning the first injected provider that
 * declares itself applicable, in the order the sequence yields them. A frame with no applicable
 * provider throws InvalidOperationException instead of getting a default.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;

namespace Mono.Debugging.Backend.CallStacks
{
    [DebuggerSessionComponent ()]
   internal class StackFramePropertiesProviders<TFrame> : IStackFramePropertiesProviders<TFrame>
   {
      [NotNull]
      private readonly IEnumerable<IStackFramePropertiesProvider<TFrame>> myProviders;


      public StackFramePropertiesProviders ([NotNull] IEnumerable<IStackFramePropertiesProvider<TFrame>> providers)
      {
         myProviders = providers;
      }

      public IStackFramePropertiesProvider<TFrame> GetPropertiesProvider(IStackFrame<TFrame> frame)
      {
         foreach (var provider in myProviders)
         {
            if (provider.IsApplicable(frame))
               return provider;
         }

         throw new InvalidOperationException($"There is no properties provider for frame {frame}");
      }
   }
}
