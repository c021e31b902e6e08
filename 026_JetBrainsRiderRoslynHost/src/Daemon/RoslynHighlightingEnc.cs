/*
 * Error-level highlighting for Edit and Continue diagnostics that carries a caller-chosen
 * attribute id, so the same diagnostic can appear several times with different attribute ids.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Roslyn.Host.Integration.Analyzers.Daemon;
using JetBrains.Roslyn.Host.Integration.Analyzers.Highlightings;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Roslyn.Host.Integration.Analyzers.Highlightings;

/// <summary>
/// Severity is ERROR both in this attribute and in the base constructor call, and the group id
/// passed to the base is "ENC".
/// </summary>
[StaticSeverityHighlighting(Severity.ERROR, 
  typeof(RoslynStaticSeverityGroups.RoslynAnalyzers),
  OverlapResolve = OverlapResolveKind.NONE
)]
[ZoneMarker(typeof(PsiFeaturesImplZone), typeof(IDocumentModelZone))]
public class RoslynHighlightingEnc : RoslynHighlightingBase, ICustomAttributeIdHighlighting
{
  private string myAttributeId;
  
  public RoslynHighlightingEnc(IProject project, RdProjectId projectId, RdDiagnosticHighlighterKey key,
    string toolTip, DocumentRange range,
    string configurableSeverityId, string filePath, string title, string attributeId)
    : base(project, projectId, key, toolTip, filePath, range, configurableSeverityId, Severity.ERROR, groupId: "ENC",
      title: title)
  {
    myAttributeId = attributeId;
  }

  /// <summary>
  /// Returns the id given to the constructor; RiderRoslynDaemonProcess passes one of its two Edit
  /// and Continue ids.
  /// </summary>
  public string AttributeId => myAttributeId;
}
