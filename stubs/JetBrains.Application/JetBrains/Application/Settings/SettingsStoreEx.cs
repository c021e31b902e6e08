// Stands in for the host platform's shortcut that binds the settings store to the application-wide context.
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

public static class SettingsStoreEx
{
  public static IContextBoundSettingsStoreLive BindToContextLive(this ISettingsStore store, Lifetime lifetime) =>
    store.BindToContextLive(lifetime, ContextRange.ApplicationWide);
}
