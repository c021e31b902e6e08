// Stands in for the IDE backend's host that sends action groups to the frontend; the groups sent are kept here, each with its transformer.
using System.Collections.Generic;
using JetBrains.IDE.UI;
using JetBrains.ProjectModel;

namespace JetBrains.Rider.Backend.Features.Actions;

[SolutionComponent]
public class RiderActionGroupHost
{
  public Dictionary<string, ActionModelOverridingTransformer> SentGroups { get; } = new();

  public void SendGroupId(string groupId, ActionModelOverridingTransformer transformer) => SentGroups[groupId] = transformer;
}
