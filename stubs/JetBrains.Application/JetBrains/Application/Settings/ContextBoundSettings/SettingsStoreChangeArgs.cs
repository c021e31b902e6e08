// Stands in for the host platform's notice of which settings entries a change touched.
using System.Collections.Generic;

namespace JetBrains.Application.Settings.ContextBoundSettings;

public class SettingsStoreChangeArgs
{
  public SettingsStoreChangeArgs(ICollection<SettingsEntry> changedEntries) => ChangedEntries = changedEntries;

  public ICollection<SettingsEntry> ChangedEntries { get; }
}
