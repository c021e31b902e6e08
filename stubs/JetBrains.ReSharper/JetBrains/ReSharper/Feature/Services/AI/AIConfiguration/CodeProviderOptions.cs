// Stands in for the IDE AI assistant's options of gathering code for a prompt: its token budget, how far to follow the code graph, marks to print.
using System.Collections.Generic;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;

namespace JetBrains.ReSharper.Feature.Services.AI.AIConfiguration;

public sealed class CodeProviderOptions
{
  public GPTChatTokenCounter TokenCounter { get; set; } = new(TokenProfile.GPT35);

  /// <summary>Most tokens the code may take.</summary>
  public int MaxCost { get; set; }

  public int MaxDepth { get; set; }

  public EdgeDirection EdgeDirections { get; set; }

  public IReadOnlyList<IGraphPrintingMarker>? CustomMarkers { get; set; }
}
