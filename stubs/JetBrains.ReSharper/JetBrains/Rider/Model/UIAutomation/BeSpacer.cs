// Stands in for the IDE's protocol model of an empty control that takes up the room left in a grid.
namespace JetBrains.Rider.Model.UIAutomation;

public class BeSpacer : BeControl
{
}
