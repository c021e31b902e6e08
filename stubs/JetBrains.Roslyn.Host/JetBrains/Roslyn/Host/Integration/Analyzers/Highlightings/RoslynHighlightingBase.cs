// Stands in for the worker library's highlighting of a diagnostic the worker reported: where, what, how severe.
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Roslyn.Host.Integration.Analyzers.Highlightings;

public class RoslynHighlightingBase
{
  public RoslynHighlightingBase(IProject project, RdProjectId projectId, RdDiagnosticHighlighterKey key, string toolTip, string filePath, DocumentRange range,
    string configurableSeverityId, Severity severity, string groupId, string title)
  {
    Project = project;
    Key = key;
    ToolTip = toolTip;
    Range = range;
    Severity = severity;
    GroupId = groupId;
    Title = title;
  }

  public IProject Project { get; }

  public RdDiagnosticHighlighterKey Key { get; }

  public string ToolTip { get; }

  public DocumentRange Range { get; }

  public Severity Severity { get; }

  public string GroupId { get; }

  public string Title { get; }
}
