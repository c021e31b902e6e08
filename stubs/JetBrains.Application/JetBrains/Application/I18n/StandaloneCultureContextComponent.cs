// Stands in for the host platform's culture context of a standalone program: set for the lifetime, unless one is set already.
using JetBrains.Lifetimes;

namespace JetBrains.Application.I18n;

public static class StandaloneCultureContextComponent
{
  public static void Ensure(Lifetime lifetime)
  {
    if (CultureContextComponent.Instance.Value != null) return;
    CultureContextComponent.Instance.Value = new CultureContextComponent();
    lifetime.OnTermination(() => CultureContextComponent.Instance.Value = null);
  }
}
