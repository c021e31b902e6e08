/*
 * Makes the external-storage setting always false, whatever the settings store holds.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Shell.Remoting.ShellComponents;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class ForceNotUsingExternalStorage : UseExternalStorageSettingComponent
  {
    public ForceNotUsingExternalStorage(Lifetime lifetime, ISettingsStore settingsStore, IThreading threading)
      : base(lifetime, settingsStore, threading)
    {
      // This runs after the base constructor, so it replaces whatever sink the base set up with
      // one fed from a constant false provider, bound to this lifetime.
      UseExternalStorage = DataProviders.False.ToSink(lifetime);
    }
  }
}
