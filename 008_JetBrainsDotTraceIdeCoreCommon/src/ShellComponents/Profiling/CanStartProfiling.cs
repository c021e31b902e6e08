/*
 * Decides whether a new profiling session may start. The answer is true only while no session is
 * profiling and the externally set flag is true. The combined provider feeds a sink that CanStart
 * reads.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.Sessions;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Profiling
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class CanStartProfiling : ICanStartProfiling, ICanStartProfilingFacade
  {
    private readonly IDataSink<bool> myCanStartSink;
    private readonly IDataController<bool> myCanStartProfiling;

    public CanStartProfiling(Lifetime lifetime, [NotNull] ISessionsCollection sessionCollection)
    {
      if (sessionCollection == null)
        throw new ArgumentNullException(nameof(sessionCollection));

      // The flag starts true, so at first only an existing profiling session blocks starting,
      // until SetCanStart(false) is called.
      myCanStartProfiling = DataProviders.Create(true);

      CanStartProvider = sessionCollection.HasProfilingSession.Invert().Combine(myCanStartProfiling, (a1, a2) => a1 && a2);
      myCanStartSink = CanStartProvider.ToSink(lifetime);
    }

    public IDataProvider<bool> CanStartProvider { get; }

    public bool CanStart()
    {
      return myCanStartSink.ValueOrDefault();
    }

    public void SetCanStart(bool enabled)
    {
      myCanStartProfiling.Value = enabled;
    }
  }
}
