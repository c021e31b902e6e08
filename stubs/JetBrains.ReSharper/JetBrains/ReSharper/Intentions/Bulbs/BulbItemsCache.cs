// Stands in for the IDE's cache of bulb items while the caret stays put.
namespace JetBrains.ReSharper.Intentions.Bulbs;

public class BulbItemsCache
{
}
