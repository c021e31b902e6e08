// Stands in for the host platform's settings store.
using JetBrains.Application.Settings.Implementation;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

public interface ISettingsStore
{
  IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange range);

  IContextBoundSettingsStore BindToContextTransient(ContextRange range);

  IContextBoundSettingsStore BindToMountPointsTransient(ImmutableContextBoundMountPoints mountPoints);

  SettingsSchema Schema => new();
}
