// Stands in for the IDE's providers of action context data from the frontend's data.
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.Rider.Model;

namespace JetBrains.Platform.RdFramework.Actions.Backend;

public interface IRdDataRuleProvider
{
  IEnumerable<IDataRule> GetDataRules(RdDataConstant constant);
}
