// Stands in for the IDE's base of a tree grid's data rules, typed by the grid's nodes.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.DataContext;

namespace JetBrains.IDE.UI.Extensions;

public abstract class BeTreeGridDataRuleProvider<T> : IBeTreeGridDataRuleProvider
{
  public abstract IEnumerable<IDataRule> GetDataRules(IEnumerable<T> nodes);

  IEnumerable<IDataRule> IBeTreeGridDataRuleProvider.GetDataRules(IEnumerable<object> selectedNodes) => GetDataRules(selectedNodes.Cast<T>());
}
