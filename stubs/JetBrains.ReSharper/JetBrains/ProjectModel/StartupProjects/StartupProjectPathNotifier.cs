// Stands in for the IDE's notifier of the startup projects' output files; the IDE (here the host) sets them with SetOutputs.
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel.Tasks;
using JetBrains.Util;

namespace JetBrains.ProjectModel.StartupProjects;

[SolutionComponent]
public class StartupProjectPathNotifier
{
  private readonly SequentialLifetimes myOutputsLifetimes;
  private readonly Signal<Lifetime> myChanged = new();
  private IReadOnlyCollection<FileSystemPath> myOutputs = new FileSystemPath[0];
  private bool myHasWebProjects;
  private Lifetime myCurrent;

  public StartupProjectPathNotifier(Lifetime lifetime)
  {
    myOutputsLifetimes = new SequentialLifetimes(lifetime);
    myCurrent = myOutputsLifetimes.Next();
  }

  public void SetOutputs(IReadOnlyCollection<FileSystemPath> outputFilePaths, bool hasWebProjects)
  {
    myOutputs = outputFilePaths;
    myHasWebProjects = hasWebProjects;
    myCurrent = myOutputsLifetimes.Next();
    myChanged.Fire(myCurrent);
  }

  // The handler runs for the current outputs and again on every change; each run's lifetime ends at the next change.
  public void SubscribeOnChanges(Lifetime lifetime, SolutionLoadTaskIdentifier taskId,
    Action<Lifetime, IReadOnlyCollection<FileSystemPath>, bool> handler, string name)
  {
    myChanged.Advise(lifetime, lt => handler(Lifetime.Intersect(lt, lifetime), myOutputs, myHasWebProjects));
    handler(Lifetime.Intersect(myCurrent, lifetime), myOutputs, myHasWebProjects);
  }
}
