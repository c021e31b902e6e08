// Stands in for the host platform's resource manager used while no culture is set up: it has no resources.

namespace JetBrains.Application.I18n;

public sealed class ErrorJetResourceManager : JetResourceManager
{
  public static readonly JetResourceManager Instance = new ErrorJetResourceManager();

  private ErrorJetResourceManager() : base(null, null)
  {
  }
}
