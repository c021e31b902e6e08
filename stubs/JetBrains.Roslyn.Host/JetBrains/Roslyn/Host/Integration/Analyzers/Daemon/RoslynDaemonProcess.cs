// Stands in for the worker library's analysis stage run: turns each highlighter the worker reports into highlightings.
using System.Collections.Generic;
using JetBrains.Application.Settings;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.Roslyn.Host.Integration.Analyzers.Highlightings;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Roslyn.Host.Integration.Analyzers.Daemon;

public abstract class RoslynDaemonProcess : IDaemonStageProcess
{
  protected RoslynDaemonProcess(IDaemonProcess daemonProcess, DaemonProcessKind processKind, IContextBoundSettingsStore boundSettingsStore, RoslynDaemonStage daemonStage) =>
    DaemonProcess = daemonProcess;

  public IDaemonProcess DaemonProcess { get; }

  /// <summary>One highlighting per highlighter, with the analyzer's severity.</summary>
  protected virtual IEnumerable<RoslynHighlightingBase> GetRoslynHighlightings(RdHighlighter highlighter, IProject project, RdProjectId projectId, string filePath,
    DocumentRange documentRange, Severity severity, DaemonProcessKind kind)
  {
    yield return new RoslynHighlightingBase(project, projectId, highlighter.Diagnostic.Key, highlighter.Text, filePath, documentRange,
      highlighter.Diagnostic.Key.DiagnosticId, severity, "RoslynAnalyzers", highlighter.Diagnostic.Title);
  }
}
