// Stands in for the IDE backend's adapter between a document's markup and the frontend's editor.
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;

namespace JetBrains.RdBackend.Common.Features.Daemon;

public interface IRiderMarkupModelAdapter
{
  DocumentMarkup DocumentMarkup { get; }

  /// <summary>The protocol extension of the editor's markup model under the key, shared by the backend and the frontend.</summary>
  T? GetExtension<T>(Key<T> key) where T : class;

  /// <summary>The highlighter that the frontend knows by the id, if it is still drawn.</summary>
  IHighlighter? GetHighlighter(long id);
}
