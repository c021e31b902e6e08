// Stands in for the IDE's protocol description of data the frontend hands to an action.

namespace JetBrains.Rider.Model;

public class RdDataConstant
{
}
