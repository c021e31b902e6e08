// Stands in for the profiler libraries' factory of settings files.
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.Util.Shell;

public interface ISettingsFactory
{
  /// <summary>The settings file at the path, open for the lifetime; the same path gives the same settings.</summary>
  LiveSettingsFile OpenLiveSettingsFile(FileSystemPath path, Lifetime lifetime);
}
