// Stands in for the host platform's place of an item in a bulb menu.

namespace JetBrains.Application.UI.Controls.BulbMenu.Anchors;

public interface IAnchor
{
}
