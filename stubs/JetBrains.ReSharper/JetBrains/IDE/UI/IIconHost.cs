// Stands in for the IDE's icon service of the frontend.

namespace JetBrains.IDE.UI;

public interface IIconHost
{
}
