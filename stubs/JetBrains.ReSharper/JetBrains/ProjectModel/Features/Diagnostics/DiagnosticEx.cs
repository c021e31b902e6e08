// Stands in for the IDE's helper that offers an action on a problem.

namespace JetBrains.ProjectModel.Features.Diagnostics;

public static class DiagnosticEx
{
  public static void AddAction(this Diagnostic diagnostic, object action) => diagnostic.Actions.Add(action);
}
