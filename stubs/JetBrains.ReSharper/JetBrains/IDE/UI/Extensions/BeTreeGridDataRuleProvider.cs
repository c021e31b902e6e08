// Stands in for the IDE's base of what a tree grid hands to actions about its selected rows.
using System.Collections.Generic;
using JetBrains.Application.DataContext;

namespace JetBrains.IDE.UI.Extensions;

public abstract class BeTreeGridDataRuleProvider<T>
{
  public abstract IEnumerable<IDataRule> GetDataRules(IEnumerable<T> nodes);
}
