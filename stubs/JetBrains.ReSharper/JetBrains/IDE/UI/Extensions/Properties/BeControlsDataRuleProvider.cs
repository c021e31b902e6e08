// Stands in for the IDE's registry of the controls that hand data rules to actions invoked on them.
using System;
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions.Properties;

[SolutionComponent]
public class BeControlsDataRuleProvider
{
  private readonly Dictionary<BeControl, Func<IEnumerable<IDataRule>>> myProviders = new();

  public void Register(Lifetime lifetime, BeControl control, Func<IEnumerable<IDataRule>> provider) =>
    lifetime.Bracket(() => myProviders.Add(control, provider), () => myProviders.Remove(control));

}
