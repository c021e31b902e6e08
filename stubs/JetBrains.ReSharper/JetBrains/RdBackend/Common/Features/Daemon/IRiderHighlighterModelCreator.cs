// Stands in for the IDE backend's maker of the frontend's model of a highlighter kind; the highest priority that accepts a highlighter makes its model.
using JetBrains.Rider.Model;
using JetBrains.TextControl.DocumentMarkup;

namespace JetBrains.RdBackend.Common.Features.Daemon;

public interface IRiderHighlighterModelCreator
{
  bool Accept(IHighlighter highlighter);

  int Priority { get; }

  HighlighterModel? CreateModel(long id, AbstractDocumentVersion documentVersion, IHighlighter highlighter, int shift);
}
