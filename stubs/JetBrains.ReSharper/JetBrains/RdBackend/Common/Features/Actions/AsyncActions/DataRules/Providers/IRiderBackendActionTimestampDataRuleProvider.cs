// Stands in for the IDE backend's providers of action context data from the frontend's state at the action's time.
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.Platform.RdFramework.Actions.Backend;
using JetBrains.Rider.Model;

namespace JetBrains.RdBackend.Common.Features.Actions.AsyncActions.DataRules.Providers;

public interface IRiderBackendActionTimestampDataRuleProvider : IRdDataRuleProvider
{
  IEnumerable<IDataRule> GetDataRules(ActionTimestampModel timestampModel);
}
