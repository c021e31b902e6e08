/*
 * Build step that requests a deps.json file for the backend host assembly within the backend
 * subplatform.
 */
namespace JetBrains.DPA.Protocol.Backend.BuildScript
{
  using System.Collections.Generic;
  using JetBrains.Application.BuildScript.Compile;
  using JetBrains.Application.BuildScript.DepsJson;
  using JetBrains.Application.BuildScript.Solution;
  using JetBrains.Build;
  using JetBrains.Util;

  public static class GenerateDepsJson
  {
    [BuildStep]
    public static IEnumerable<DepsJsonFile> Get(AllAssembliesOnEverything allAssembliesOnEverything)
    {
      // Yields zero or one entry: the pattern match both filters out non-source subplatforms and
      // casts the rest.
      if (DpaBackendConstants.GetSubplatform(allAssembliesOnEverything) is SubplatformOnSources subplatform)
        yield return new DepsJsonFile { Host = DpaBackendConstants.DpaBackendHost, Subplatform = subplatform.Name };
    }
  }
}
