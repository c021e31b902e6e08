/*
 * Build step that yields one deps.json request, hosted by JetBrains.ClrStack.Worker, for the
 * subplatform holding this class. It yields nothing when that subplatform is not a
 * SubplatformOnSources.
 */
using System.Collections.Generic;
using JetBrains.Application.BuildScript.DepsJson;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;

namespace JetBrains.ClrStack.Worker.BuildScript.DepsJson;

public class GenerateDepsJson
{
  [BuildStep]
  public static IEnumerable<DepsJsonFile> Get(AllAssembliesOnEverything allass)
  {
    if (allass.FindSubplatformByClass<GenerateDepsJson>() is SubplatformOnSources subplatform)
    {
      yield return new DepsJsonFile { Host = @"JetBrains.ClrStack.Worker", Subplatform = subplatform.Name };
    }
  }
}
