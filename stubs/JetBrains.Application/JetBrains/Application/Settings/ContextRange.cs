// Stands in for the host platform's range of contexts a settings store is bound to.
namespace JetBrains.Application.Settings;

public class ContextRange
{
  public static readonly ContextRange ApplicationWide = new();
}
