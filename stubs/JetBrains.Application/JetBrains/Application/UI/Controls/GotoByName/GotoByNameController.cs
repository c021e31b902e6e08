// Stands in for the host platform's controller of a go-to-by-name popup (IDE UI: a plain stand-in), alive for the popup's lifetime.
using JetBrains.Lifetimes;

namespace JetBrains.Application.UI.Controls.GotoByName;

public class GotoByNameController
{
  public GotoByNameController(Lifetime lifetime) => Lifetime = lifetime;

  public Lifetime Lifetime { get; }
}
