// Stands in for the IDE's provider of the data rules a tree grid's actions see for its selected rows.
using System.Collections.Generic;
using JetBrains.Application.DataContext;

namespace JetBrains.IDE.UI.Extensions;

public interface IBeTreeGridDataRuleProvider
{
  IEnumerable<IDataRule> GetDataRules(IEnumerable<object> selectedNodes);
}
