// Stands in for the worker library's Roslyn settings: the severity chosen for a diagnostic id and whether a refactoring is on.
using System.Collections.Generic;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Roslyn.Host.Core.Severity;

namespace JetBrains.Roslyn.Host.Integration.Settings;

public class RoslynSettingsService
{
  private readonly Dictionary<string, RoslynCustomSeverity> mySeverities = new();
  private readonly Dictionary<string, bool> myRefactorings = new();

  protected RoslynSettingsService()
  {
  }

  /// <summary>
  /// The options page's service; the page's settings context is not modelled, the choices are kept here.
  /// </summary>
  public RoslynSettingsService(OptionsSettingsSmartContext settings)
  {
  }

  public virtual RoslynCustomSeverity GetCustomSeverity(string diagnosticId)
  {
    lock (mySeverities) return mySeverities.TryGetValue(diagnosticId, out var severity) ? severity : RoslynCustomSeverity.Default;
  }

  public virtual void SetCustomSeverity(string diagnosticId, RoslynCustomSeverity severity)
  {
    lock (mySeverities) mySeverities[diagnosticId] = severity;
  }

  /// <summary>
  /// A refactoring is on until it is turned off.
  /// </summary>
  public bool IsRefactoringEnabled(string refactoringClass)
  {
    lock (myRefactorings) return !myRefactorings.TryGetValue(refactoringClass, out var enabled) || enabled;
  }

  public void SetRefactoringEnabled(string refactoringClass, bool enabled)
  {
    lock (myRefactorings) myRefactorings[refactoringClass] = enabled;
  }
}
