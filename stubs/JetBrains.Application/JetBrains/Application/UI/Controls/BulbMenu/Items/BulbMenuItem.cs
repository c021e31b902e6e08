// Stands in for the host platform's item of a bulb menu.

namespace JetBrains.Application.UI.Controls.BulbMenu.Items;

public class BulbMenuItem
{
}
