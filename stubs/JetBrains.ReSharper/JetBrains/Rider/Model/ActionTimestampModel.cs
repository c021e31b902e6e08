// Stands in for the IDE's protocol description of the frontend's state when an action was invoked.
namespace JetBrains.Rider.Model;

public class ActionTimestampModel
{
}
