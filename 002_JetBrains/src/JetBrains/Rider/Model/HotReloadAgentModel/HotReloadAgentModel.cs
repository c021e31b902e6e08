using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.HotReloadAgentModel
{
  /// <summary>
  /// Between the IDE and the agent in the app: the IDE sends XAML updates, the agent sends its log and messages.
  /// </summary>
  [RdExt]
  public class HotReloadAgentModel : RdExtReflectionBindableBase
  {
    public RdSignal<RdXamlUpdate> UpdateXaml { get; }

    public RdSignal<RdHotReloadMessage> Message { get; }

    public RdSignal<string> Log { get; }
  }
}
