// Stands in for the worker library's reporter of the worker's errors, which the IDE shows its way.
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Util;

namespace JetBrains.Roslyn.Host.Integration.Observability;

public abstract class RoslynErrorsReporter
{
  protected RoslynErrorsReporter(ILogger logger)
  {
  }

  public abstract void ReportSourceGenerators(IReadOnlyList<RdSourceGeneratorsError> errors);

  public abstract void ReportFailures(IEnumerable<RdFailure> failures);

  public abstract void ReportThirdParty(Lifetime lifetime, List<RdThirdPartyError> errors);
}
