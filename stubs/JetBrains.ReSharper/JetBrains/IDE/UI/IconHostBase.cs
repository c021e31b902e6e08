// Stands in for the IDE's icon service of the frontend.
using JetBrains.Application.Threading;
using JetBrains.Rd;
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;

namespace JetBrains.IDE.UI;

public class IconHostBase
{
  public IconHostBase()
  {
  }

  /// <summary>For icon hosts of their own, which turn icons into models on the IDE's protocol.</summary>
  protected IconHostBase(IShellLocks shellLocks, IProtocol protocol)
  {
  }

  public virtual IconModel Transform(IconId icon) => icon == null ? null : new IconModel(icon.Name);
}
