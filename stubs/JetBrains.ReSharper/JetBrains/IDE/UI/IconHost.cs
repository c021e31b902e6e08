// Stands in for the IDE's icon host of a UI process: the frontend draws the icons, so it keeps nothing.
namespace JetBrains.IDE.UI;

public sealed class IconHost : IIconHost
{
}
