// Stands in for the IDE's protocol model of where a popup shows.

namespace JetBrains.Rider.Model.Popups;

public class RdPopupWindowContextBase
{
}
