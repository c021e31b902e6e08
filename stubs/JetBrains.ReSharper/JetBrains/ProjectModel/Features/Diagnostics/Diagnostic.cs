// Stands in for the IDE's problem shown in its problems view: title, text, subsystem, level and the actions offered.
using System.Collections.Generic;
using JetBrains.RdBackend.Common.Features.ProjectModel.Diagnostic;

namespace JetBrains.ProjectModel.Features.Diagnostics;

public abstract class Diagnostic
{
  public string Title { get; protected set; } = "";

  public string PresentableText { get; protected set; } = "";

  public string Subsystem { get; protected set; } = "";

  public DiagnosticAttentionKind AttentionKind { get; protected set; }

  public List<object> Actions { get; } = new();
}
