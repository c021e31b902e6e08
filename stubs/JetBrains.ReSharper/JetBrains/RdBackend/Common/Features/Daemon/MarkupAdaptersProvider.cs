// Stands in for the IDE backend's markup adapters of the open documents; the frontend's side adds and removes them.
using JetBrains.Collections.Viewable;
using JetBrains.ProjectModel;

namespace JetBrains.RdBackend.Common.Features.Daemon;

[SolutionComponent]
public class MarkupAdaptersProvider : IMarkupAdaptersProvider
{
  public IViewableSet<IRiderMarkupModelAdapter> MarkupAdapters { get; } = new ViewableSet<IRiderMarkupModelAdapter>();
}
