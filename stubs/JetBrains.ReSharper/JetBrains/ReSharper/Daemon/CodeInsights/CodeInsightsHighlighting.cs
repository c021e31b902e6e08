// Stands in for the IDE's highlighting that carries one code-vision entry of a provider over a declaration.
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Feature.Services.Daemon;

namespace JetBrains.ReSharper.Daemon.CodeInsights;

public class CodeInsightsHighlighting : IHighlighting
{
  public CodeInsightsHighlighting(DocumentRange range, RichTextCodeVisionEntry entry, ICodeInsightsProvider provider)
  {
    Range = range;
    Entry = entry;
    Provider = provider;
  }

  public DocumentRange Range { get; }

  public RichTextCodeVisionEntry Entry { get; }

  public ICodeInsightsProvider Provider { get; }
}
