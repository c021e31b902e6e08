// Stands in for the IDE backend's adapter between a document's markup and the frontend's editor.
using JetBrains.TextControl.DocumentMarkup;

namespace JetBrains.RdBackend.Common.Features.Daemon;

public interface IRiderMarkupModelAdapter
{
  DocumentMarkup DocumentMarkup { get; }
}
