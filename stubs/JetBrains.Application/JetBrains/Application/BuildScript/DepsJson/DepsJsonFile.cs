// Stands in for the host build script's request for a .deps.json file for a program hosted in a subplatform.
using JetBrains.Application.BuildScript.Solution;

namespace JetBrains.Application.BuildScript.DepsJson;

public sealed class DepsJsonFile
{
  public string Host { get; init; }

  public SubplatformName Subplatform { get; init; }
}
