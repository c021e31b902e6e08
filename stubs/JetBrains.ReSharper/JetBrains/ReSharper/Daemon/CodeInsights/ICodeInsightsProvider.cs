// Stands in for the IDE's provider of code-vision entries shown above declarations.
using System.Collections.Generic;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.ReSharper.Daemon.CodeInsights;

public interface ICodeInsightsProvider
{
  string ProviderId { get; }

  string DisplayName { get; }

  CodeVisionAnchorKind DefaultAnchor { get; }

  ICollection<CodeVisionRelativeOrdering> RelativeOrderings { get; }

  bool IsAvailableIn(ISolution solution);

  void OnExtraActionClick(CodeInsightHighlightInfo highlightInfo, string actionId, ISolution solution);
}
