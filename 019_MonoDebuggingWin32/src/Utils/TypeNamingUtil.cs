namespace Mono.Debugging.Win32.Utils
{
  /// <summary>One spelling for a type's name, whether it comes from the metadata or from a catchpoint the user set.</summary>
  public static class TypeNamingUtil
  {
    /// <summary>Nested types are joined with '+' (the metadata may use '/'); surrounding blanks are dropped.</summary>
    public static string NormalizeTypeName(string typeName) => typeName?.Trim().Replace('/', '+');
  }
}
