/*
 * Solution component that reads the Verse protocol model from the solution's protocol once, at
 * construction, and hands it to callers either directly or through Do.
 */
using System;
using JetBrains.Application.Parts;
using JetBrains.Annotations;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using Rider.Plugins.Verse.Model;

namespace JetBrains.Rider.Plugins.Verse.Application.Protocol
{
  [SolutionComponent(Instantiation.ContainerAsyncPrimaryThenSecondary)]
  public class FrontendBackendHost
  {
    public readonly RdVerseModel Model;

    public FrontendBackendHost(ISolution solution)
    {
      var riderModel = solution.GetProtocolSolution().GetRdVerseModel();
      Model = riderModel;
    }

    /// <summary>
    /// False when the lookup gave null; Do passes Model on unchecked, so test this first.
    /// </summary>
    public bool IsAvailable => Model != null;

    public void Do(Action<RdVerseModel> action)
    {
      action(Model);
    }
  }
}
