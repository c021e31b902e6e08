// Stands in for the host platform's shorthand instantiation modes of older components.

namespace JetBrains.Application.Parts;

public static class InstantiationEx
{
  public const Instantiation LegacyDefault = Instantiation.LegacyDefault;
  public const Instantiation LegacyDemandAnyThreadSafe = Instantiation.DemandAnyThreadSafe;
  // A component that other components don't see: the stand-in's container creates it as a legacy one.
  public const Instantiation PrivateScope = Instantiation.LegacyDefault;
}
