/*
 * Plugs RiderRoslynDaemonProcess into the Roslyn daemon stage by overriding the factory method, so
 * each stage process this factory creates handles Enc diagnostics the way that class does.
 */
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Roslyn.Host.Integration.Analyzers.Daemon;

namespace JetBrains.Rider.Roslyn.Host.Daemon
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  [ZoneMarker(typeof(PsiFeaturesImplZone), typeof(DaemonEngineZone))]
  [HighlightingSource(HighlightingTypes = new[] {typeof(RiderRoslynDaemonProcess)})]
  public class RiderRoslynDaemonProcessFactory : RoslynDaemonProcessFactory
  {
    public override IDaemonStageProcess GetDaemonStageProcess(IDaemonProcess process, IContextBoundSettingsStore settings,
      DaemonProcessKind processKind, RoslynDaemonStage roslynDaemonStage)
    {
      // Arguments are reordered: the constructor takes the process kind before the settings store.
      return new RiderRoslynDaemonProcess(process, processKind, settings, roslynDaemonStage);
    }
  }
}
