// Stands in for the IDE's popup place at the centre of the main window.

namespace JetBrains.RdBackend.Common.Features.Services;

public sealed class RiderMainWindowCenteredPopupWindowContextStub
{
  public static readonly RiderMainWindowCenteredPopupWindowContextStub Instance = new();
}
