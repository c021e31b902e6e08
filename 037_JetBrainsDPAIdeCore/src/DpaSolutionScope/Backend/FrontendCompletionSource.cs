/*
 * Exposes the backend's launched-process list as a local, observable collection of strings for
 * completion. The constructor creates an empty event list. Bind then mirrors the protocol RdList
 * of StringId values into it: each added id is resolved to text through the string loader and
 * added, and each removed id is resolved and removed. Updates leave the list unchanged.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;
using JetBrains.Util;
using StringId = DPA.Core.Model.Id.StringId;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend
{
  [UsedImplicitly]
  public class FrontendCompletionSource : ICompletionSource
  {
    private readonly IStringLoader myStringLoader;
    private readonly ListEvents<string> myLaunchedProcesses;

    public FrontendCompletionSource(DpaProtocolSolution solution, IStringLoader stringLoader, Lifetime lifetime)
    {
      myStringLoader = stringLoader;
      myLaunchedProcesses = new ListEvents<string>(nameof(FrontendCompletionSource) + nameof(myLaunchedProcesses));

      Bind(lifetime, solution.LaunchedProcesses, myLaunchedProcesses);
    }

    private void Bind(Lifetime lifetime, [NotNull] RdList<StringId> source, [NotNull] ICollection<string> destination)
    {
      // TryBracket subscribes while the lifetime is alive and clears the destination when it ends,
      // so no process names remain after termination.
      lifetime.TryBracket(() => source.Advise(lifetime,
        h =>
        {
          switch (h.Kind)
          {
            case AddUpdateRemove.Add:
              destination.Add(myStringLoader.LoadString(h.NewValue));
              break;
            case AddUpdateRemove.Update:
              break;
            case AddUpdateRemove.Remove:
              // Removal matches by the loaded string, not by position, so when names are
              // duplicated only one matching entry goes away.
              destination.Remove(myStringLoader.LoadString(h.OldValue));
              break;
            default:
              break;
          }
        }), destination.Clear);
    }

    public IReadonlyCollectionEvents<string> LaunchedProcesses => myLaunchedProcesses;
  }
}
