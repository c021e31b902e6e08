// Stands in for the worker library's factory of its analysis stage runs; the IDE may supply its own.
using JetBrains.Application.Settings;
using JetBrains.ReSharper.Feature.Services.Daemon;

namespace JetBrains.Roslyn.Host.Integration.Analyzers.Daemon;

public abstract class RoslynDaemonProcessFactory
{
  public abstract IDaemonStageProcess GetDaemonStageProcess(IDaemonProcess process, IContextBoundSettingsStore settings, DaemonProcessKind processKind, RoslynDaemonStage roslynDaemonStage);
}
