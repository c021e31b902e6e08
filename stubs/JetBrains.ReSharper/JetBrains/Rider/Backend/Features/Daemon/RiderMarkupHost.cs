// Stands in for the IDE backend's host of the markup adapters of the documents open in the frontend's editors; the frontend's side adds and removes them.
using JetBrains.Collections.Viewable;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Daemon;

namespace JetBrains.Rider.Backend.Features.Daemon;

[SolutionComponent]
public class RiderMarkupHost : IMarkupAdaptersProvider
{
  public IViewableSet<IRiderMarkupModelAdapter> MarkupAdapters { get; } = new ViewableSet<IRiderMarkupModelAdapter>();
}
