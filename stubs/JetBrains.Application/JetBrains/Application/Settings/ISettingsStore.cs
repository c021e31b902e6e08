// Stands in for the host platform's settings store, bound to a context before it is read.
using JetBrains.Application.Settings.Implementation;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

public interface ISettingsStore
{
  IContextBoundSettingsStore BindToContextTransient(ContextRange context);
  IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange context);
  IContextBoundSettingsStore BindToMountPointsTransient(ImmutableContextBoundMountPoints mountPoints);
}
