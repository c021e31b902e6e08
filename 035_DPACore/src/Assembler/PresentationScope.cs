/*
 * A child scope built on the processing scope's builder and living on the main-thread lifetime. It
 * exposes that lifetime as an instance and registers a DelayedScopeRunner singleton bound to the
 * separate lifetime argument.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Util;
using JetBrains.Collections.Viewable;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
  public sealed class PresentationScope : ScopeWithIssueTypeSubScopes
  {
    public PresentationScope(
      Lifetime lifetime,
      MainThreadLifetime mainThreadLifetime,
      ProcessingScope processingScope)
      : base(mainThreadLifetime, processingScope.Builder)
    {

      Builder.Treat<MainThreadLifetime>().AsInstance(mainThreadLifetime);

      Builder.Treat<IScopeRunner>()
        .AsCreated<DelayedScopeRunner>().AsSingleton(lifetime);
    }
  }
}
