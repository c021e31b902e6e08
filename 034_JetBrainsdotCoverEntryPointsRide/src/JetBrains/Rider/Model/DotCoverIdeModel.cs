// The coverage plug-in's application-wide model: the frontend's shortcut of the continuous testing trigger.
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  [RdExt]
  public class DotCoverIdeModel : RdExtReflectionBindableBase
  {
    public RdCall<Unit, string> GetTriggerCTShortcut { get; }

    public RdSignal<Unit> NavigateToTriggerCTShortcutRequested { get; }

    public void NavigateToTriggerCTShortcut() => NavigateToTriggerCTShortcutRequested.Fire(Unit.Instance);
  }
}
