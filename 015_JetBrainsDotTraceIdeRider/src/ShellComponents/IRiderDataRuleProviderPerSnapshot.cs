using JetBrains.RdBackend.Common.Features.Actions.AsyncActions.DataRules.Providers;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  /// <summary>
  /// A provider of action data rules that lives with the opened snapshot; RiderDataRuleProvider asks it for rules.
  /// </summary>
  public interface IRiderDataRuleProviderPerSnapshot : IRiderBackendActionTimestampDataRuleProvider
  {
  }
}
