/*
 * Turns error reports about source generators, compilation failures and third-party components
 * into warning diagnostics and passes them to the diagnostic collector, each batch tied to a
 * lifetime. Source-generator and failure reports each have their own SequentialLifetimes, so
 * starting a new batch ends the lifetime of the previous batch of the same kind, and an empty
 * batch only ends the current one. Third-party reports use the lifetime the caller passes in. Each
 * diagnostic class builds its title from a format string and shares one subsystem; the first two
 * also attach a problems-view action.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.Diagnostics;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Host.Integration.Observability;
using JetBrains.Roslyn.Host.Models;
using JetBrains.RdBackend.Common.Features.ProjectModel.Diagnostic;
using JetBrains.Rider.Roslyn.Host.Resources;
using JetBrains.Util;

namespace JetBrains.Rider.Roslyn.Host.ErrorsReporting
{
  [SolutionComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class RiderRoslynErrorsReporter : RoslynErrorsReporter
  {
    [NotNull] private readonly IDiagnosticCollector myDiagnosticCollector;
    /// <summary>
    /// Each Next call here ends the lifetime of the previously collected source-generator batch, so
    /// at most one batch holds a live lifetime at a time.
    /// </summary>
    private readonly SequentialLifetimes myErrorsDisplayLifetimes;
    private readonly SequentialLifetimes myFailuresDisplayLifetimes;

    public RiderRoslynErrorsReporter(ILogger logger, Lifetime lifetime,
      [NotNull] IDiagnosticCollector diagnosticCollector)
      : base(logger)
    {
      myDiagnosticCollector = diagnosticCollector;
      // Both sequences are nested in the component lifetime, so every collected batch ends with
      // the component at the latest.
      myErrorsDisplayLifetimes = new SequentialLifetimes(lifetime);
      myFailuresDisplayLifetimes = new SequentialLifetimes(lifetime);
    }

    public override void ReportSourceGenerators(IReadOnlyList<RdSourceGeneratorsError> errors)
    {
      // An empty list means no current errors: the current batch's lifetime is ended and no new
      // one is started.
      if (errors.IsEmpty())
      {
        myErrorsDisplayLifetimes.TerminateCurrent();
        return;
      }

      var lifetime = myErrorsDisplayLifetimes.Next();
      var diagnostics =
        errors.Select(e => new RoslynSourceGeneratorsDiagnostic(e.Generator, e.Message)).ToArray();
      myDiagnosticCollector.Collect(lifetime, diagnostics);
    }

    public override void ReportFailures(IEnumerable<RdFailure> failures)
    {
      // Next runs before the emptiness check, because the input is an IEnumerable whose count is
      // only known after materialising it; on empty input the lifetime just created is terminated
      // below.
      var lifetime = myFailuresDisplayLifetimes.Next();
      var diagnostics = failures
        .Select(f => new RoslynCompilationFailureDiagnostic($"{f.ProjectPath}/{f.TargetFrameworkId}", f.Exception)).ToArray();

      if (diagnostics.IsEmpty())
      {
        myFailuresDisplayLifetimes.TerminateCurrent();
        return;
      }
      
      myDiagnosticCollector.Collect(lifetime, diagnostics);
    }

    /// <summary>
    /// No sequencing here: every call adds a batch that lives until the caller's lifetime ends.
    /// </summary>
    public override void ReportThirdParty(Lifetime lifetime, List<RdThirdPartyError> errors)
    {
      var diagnostics = errors.Select(e => new RoslynThirdPartyDiagnostic(e)).ToArray();
      myDiagnosticCollector.Collect(lifetime, diagnostics);
    }
  }

  public class RoslynCompilationFailureDiagnostic : Diagnostic
  {
    public RoslynCompilationFailureDiagnostic(string project, string exception)
    {
      Title = string.Format(Strings.RoslynErrorsReporting_Failure, project);
      PresentableText = exception;
      Subsystem = Strings.RoslynErrorsReporting_Subsystem;
      AttentionKind = DiagnosticAttentionKind.Warning;

      // Compilation-failure and source-generator diagnostics both carry the action with id
      // RoslynRebootAction; third-party diagnostics carry none.
      this.AddAction(new RdProblemsViewAction("RoslynRebootAction", null, null));
    }
  }
  
  public class RoslynSourceGeneratorsDiagnostic : Diagnostic
  {
    public RoslynSourceGeneratorsDiagnostic(string generator, string message)
    {
      Title = string.Format(Strings.RoslynErrorsReporting_SourceGeneratorError, generator);
      PresentableText = message;
      Subsystem = Strings.RoslynErrorsReporting_Subsystem;
      AttentionKind = DiagnosticAttentionKind.Warning;

      this.AddAction(new RdProblemsViewAction("RoslynRebootAction", null, null));
    }
  }

  public class RoslynThirdPartyDiagnostic : Diagnostic
  {
    public RoslynThirdPartyDiagnostic(RdThirdPartyError error)
    {
      // A cause outside the two known ones throws, and since ReportThirdParty materialises all
      // diagnostics before Collect, nothing from that call is collected.
      var title = error.Cause switch
      {
        RdThirdPartyErrorCause.AssemblyLoading => Strings.RoslynErrorsReporting_AssemblyLoadingError,
        RdThirdPartyErrorCause.ProviderInstantiation => Strings.RoslynErrorsReporting_ProviderInstantiationError,
        _ => throw new System.ArgumentOutOfRangeException(nameof(error.Cause), error.Cause, "Unexpected error cause")
      };

      Title = string.Format(title, error.Source);
      // Message and details are separated by one blank line.
      PresentableText = error.Message + System.Environment.NewLine + System.Environment.NewLine + error.Details;
      Subsystem = Strings.RoslynErrorsReporting_Subsystem;
      AttentionKind = DiagnosticAttentionKind.Warning;
    }
  }
}
