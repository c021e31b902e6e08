// Stands in for the host platform's product configurations: this host runs in the ordinary, not the internal, mode.
namespace JetBrains.Application.Environment.RunsProducts;

public class ProductConfigurations
{
  public bool IsInternalMode() => false;
}
