// Stands in for the IDE's run of one analysis stage over a document.

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public interface IDaemonStageProcess
{
  IDaemonProcess DaemonProcess { get; }
}
