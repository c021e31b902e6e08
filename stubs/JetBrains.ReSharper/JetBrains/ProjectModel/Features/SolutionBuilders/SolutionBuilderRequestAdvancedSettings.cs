// Stands in for the IDE's advanced settings of a build request.
using System.Collections.Generic;
using JetBrains.Util;

namespace JetBrains.ProjectModel.Features.SolutionBuilders;

/// <summary>
/// Keeps only the build tool version and the flag for warning on no projects; the other three
/// arguments are not stored.
/// </summary>
public sealed class SolutionBuilderRequestAdvancedSettings
{
  public SolutionBuilderRequestAdvancedSettings(Version2 buildToolVersion, bool warnAndContinueIfThereAreNoProjectsToBuild, bool redirectRestoreOutput,
    IDictionary<string, string>? additionalGlobalProperties, string? additionalCommandLineArguments)
  {
    BuildToolVersion = buildToolVersion;
    WarnAndContinueIfThereAreNoProjectsToBuild = warnAndContinueIfThereAreNoProjectsToBuild;
  }

  public Version2 BuildToolVersion { get; }

  public bool WarnAndContinueIfThereAreNoProjectsToBuild { get; }
}
