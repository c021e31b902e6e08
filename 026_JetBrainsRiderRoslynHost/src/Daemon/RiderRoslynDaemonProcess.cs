/*
 * Turns Roslyn diagnostics from the host into highlightings, giving Edit and Continue diagnostics
 * their own error highlighting while all others go through the base conversion. For an Enc
 * diagnostic, GetHotReloadAttributeIds yields two attribute ids, the second named for the gutter
 * mark, and one RoslynHighlightingEnc is produced per id over the same range.
 */
using System.Collections.Generic;
using JetBrains.Application.I18n;
using JetBrains.Application.Settings;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.Roslyn.Host.Integration.Analyzers.Daemon;
using JetBrains.Roslyn.Host.Integration.Analyzers.Highlightings;
using JetBrains.DocumentModel;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Rider.Roslyn.Host.Daemon
{
  [HighlightingSource(HighlightingTypes = new[] {typeof(JetBrains.Roslyn.Host.Integration.Analyzers.Highlightings.RoslynHighlightingEnc)})]
  public class RiderRoslynDaemonProcess : RoslynDaemonProcess
  {
    public RiderRoslynDaemonProcess(IDaemonProcess daemonProcess, DaemonProcessKind processKind, IContextBoundSettingsStore boundSettingsStore, RoslynDaemonStage daemonStage)
      : base(daemonProcess, processKind, boundSettingsStore, daemonStage) { }

    protected override IEnumerable<RoslynHighlightingBase> GetRoslynHighlightings(RdHighlighter highlighter, IProject project, RdProjectId projectId, string filePath, DocumentRange documentRange, Severity severity, DaemonProcessKind kind)
    {
      // The diagnostic id doubles as the configurable severity id.
      var configurableSeverityId = highlighter.Diagnostic.Key.DiagnosticId;
      var toolTip = highlighter.Text.TODO();
      // Enc diagnostics bypass the base conversion, so the incoming severity and kind are not used
      // for them; RoslynHighlightingEnc fixes the severity at ERROR.
      if (highlighter.Diagnostic.IsEnc)
      {
        // hot reload: add consistent highlighting
        var hotReloadAttributeIds = GetHotReloadAttributeIds(highlighter);

        foreach (var hotReloadAttributeId in hotReloadAttributeIds)
        {
          // For example, one Enc diagnostic yields two highlightings with identical range, key and
          // tooltip that differ only in attribute id.
          yield return new JetBrains.Roslyn.Host.Integration.Analyzers.Highlightings.RoslynHighlightingEnc(project, projectId, highlighter.Diagnostic.Key, toolTip, documentRange,
            configurableSeverityId, filePath, highlighter.Diagnostic.Title, hotReloadAttributeId);
        }
      }
      else
      {
        foreach (var it in base.GetRoslynHighlightings(highlighter, project, projectId, filePath, documentRange, severity, kind))
        {
          yield return it;
        }
      }
    }

    private static IEnumerable<string> GetHotReloadAttributeIds(RdHighlighter it)
    {
      // Repeats the caller's check, so the method yields nothing for a non-Enc diagnostic.
      if (!it.Diagnostic.IsEnc)
        yield break;

      yield return "ReSharper Debugger Edit & Continue Unable to Apply Changes";
      yield return "ReSharper Debugger Edit & Continue Unable to Apply Changes Gutter Mark";
    }
  }
}
