// Stands in for the IDE's icon service of the frontend.

namespace JetBrains.IDE.UI;

public interface IIconHost
{
  JetBrains.Rider.Model.IconModel? Transform(JetBrains.UI.Icons.IconId? icon);
}
