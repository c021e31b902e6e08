// Stands in for the IDE's background tasks shown in the status bar; kept in a list here, one for the IDE and one per solution.
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.ProjectModel.ProjectsHost.SolutionHost.Progress;

[JetBrains.Application.ShellComponent]
[SolutionComponent]
public class BackgroundProgressManager
{
  public List<BackgroundProgressBuilder> Tasks { get; } = new();

  public void AddNewTask(Lifetime lifetime, BackgroundProgressBuilder task)
  {
    Tasks.Add(task);
    lifetime.OnTermination(() => Tasks.Remove(task));
  }
}
