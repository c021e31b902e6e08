namespace Mono.Debugging.MetadataLite.API
{
  public static class MetadataMethodLiteEx
  {
    /// <summary>
    /// True when the derived method overrides the base one (a virtual that takes no new slot over a
    /// virtual); false when it hides it with 'new'.
    /// </summary>
    public static bool CanOverrideByFlags(this IMetadataMethodLite derived, IMetadataMethodLite baseMethod) =>
      derived.IsVirtual && !derived.IsNewSlot && baseMethod.IsVirtual;
  }
}
