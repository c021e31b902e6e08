// Stands in for the profiler libraries' choice of keeping snapshot data in an external storage; no such storage is set up here.
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.Shell.Remoting.ShellComponents;

public class UseExternalStorageSettingComponent
{
  public UseExternalStorageSettingComponent(Lifetime lifetime, ISettingsStore settingsStore, IThreading threading) =>
    UseExternalStorage = DataProviders.False.ToSink(lifetime);

  public IDataSink<bool> UseExternalStorage { get; protected set; }
}
