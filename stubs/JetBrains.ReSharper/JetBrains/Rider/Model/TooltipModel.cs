// Stands in for the IDE's protocol model of a tooltip the frontend shows.

namespace JetBrains.Rider.Model;

public abstract class TooltipModel
{
}
