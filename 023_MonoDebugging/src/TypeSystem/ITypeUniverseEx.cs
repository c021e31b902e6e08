namespace Mono.Debugging.TypeSystem
{
  /// <summary>
  /// Helpers over <see cref="ITypeUniverse"/>; the type object reference imports it statically.
  /// </summary>
  public static class ITypeUniverseEx
  {
  }
}
