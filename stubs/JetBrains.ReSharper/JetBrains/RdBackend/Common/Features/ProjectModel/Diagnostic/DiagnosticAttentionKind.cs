// Stands in for the IDE's levels of a problem shown in its problems view.

namespace JetBrains.RdBackend.Common.Features.ProjectModel.Diagnostic;

public enum DiagnosticAttentionKind
{
  Info,
  Warning,
  Error
}
