// Stands in for the memory profiler libraries' general options key.
using JetBrains.Application.Settings;

namespace JetBrains.dotMemory.Core.Settings;

public class OptionsGeneralSettingsKey
{
  [SettingsEntry(false, null, "Show unmanaged memory")]
  public bool ShowUnmanagedMemory;
}
