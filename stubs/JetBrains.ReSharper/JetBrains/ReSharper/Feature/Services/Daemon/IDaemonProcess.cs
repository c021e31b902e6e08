// Stands in for the IDE's background analysis run over one document.

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public interface IDaemonProcess
{
}
