// Stands in for the IDE backend's adapter that sends a document's highlighter changes to the frontend's editor; here it keeps the drawn highlighters by id and the markup model's extensions by key.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Rd.Reflection;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;

namespace JetBrains.RdBackend.Common.Features.Daemon;

public class RiderMarkupModelContributor : IRiderMarkupModelAdapter
{
  private readonly Dictionary<string, object> myExtensions = new();
  private static readonly ReflectionRdActivator ourActivator = new(new ReflectionSerializers());
  private long myNextId;

  public RiderMarkupModelContributor(DocumentMarkup documentMarkup) => DocumentMarkup = documentMarkup;

  public DocumentMarkup DocumentMarkup { get; }

  /// <summary>The highlighters drawn in the editor now, by the ids the frontend knows them by.</summary>
  public Dictionary<long, IHighlighter> Highlighters { get; } = new();

  /// <summary>Extensions are made on first request, from either end.</summary>
  public T? GetExtension<T>(Key<T> key) where T : class
  {
    if (!myExtensions.TryGetValue(key.Name, out var extension)) myExtensions[key.Name] = extension = ourActivator.Activate(typeof(T));
    return (T) extension;
  }

  public IHighlighter? GetHighlighter(long id) => Highlighters.GetValueOrDefault(id);

  public void OnHighlighterChanged(ICollection<IHighlighter>? added, ICollection<IHighlighter>? removed, ICollection<IHighlighter>? updated)
  {
    foreach (var id in Highlighters.Where(h => removed?.Contains(h.Value) == true).Select(h => h.Key).ToList()) Highlighters.Remove(id);
    foreach (var highlighter in added ?? Array.Empty<IHighlighter>()) Highlighters[++myNextId] = highlighter;
  }
}
