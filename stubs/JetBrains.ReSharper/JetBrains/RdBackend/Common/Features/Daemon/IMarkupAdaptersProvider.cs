// Stands in for the IDE backend's list of markup adapters of the documents open in the frontend's editors.
using JetBrains.Collections.Viewable;

namespace JetBrains.RdBackend.Common.Features.Daemon;

public interface IMarkupAdaptersProvider
{
  IViewableSet<IRiderMarkupModelAdapter> MarkupAdapters { get; }
}
