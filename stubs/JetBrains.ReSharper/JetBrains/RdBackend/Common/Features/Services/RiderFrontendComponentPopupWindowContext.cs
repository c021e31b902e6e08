// Stands in for the IDE's place for a popup: next to a frontend component, by its id.
namespace JetBrains.RdBackend.Common.Features.Services;

public sealed class RiderFrontendComponentPopupWindowContext
{
  public RiderFrontendComponentPopupWindowContext(string componentAnchorId) => ComponentAnchorId = componentAnchorId;

  public string ComponentAnchorId { get; }
}
