// Stands in for the IDE's solution implementation: whether it is being loaded from its cache.
using JetBrains.Collections.Viewable;

namespace JetBrains.ProjectModel.Impl;

public abstract class SolutionElement
{
  public IViewableProperty<bool>? IsBeingLoadedFromCache { get; protected set; }
}
