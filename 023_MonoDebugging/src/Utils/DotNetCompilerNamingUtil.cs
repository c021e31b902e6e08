namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Names the C# and VB compilers give to what they generate: closures, lambdas, state machines and
  /// backing fields carry '&lt;' or '$' in names no source code can declare.
  /// </summary>
  public static class DotNetCompilerNamingUtil
  {
    /// <summary>Display classes, state machines and anonymous types, e.g. &lt;&gt;c__DisplayClass0_0 or &lt;Run&gt;d__1.</summary>
    public static bool IsGeneratedTypeName(string name) =>
      name != null && (name.StartsWith("<") || name.StartsWith("VB$") || name.Contains("<>"));

    /// <summary>Lambda bodies, local functions and other members whose name starts with '&lt;', e.g. &lt;Main&gt;b__0_0.</summary>
    public static bool IsCompilerGeneratedMemberName(string name) =>
      name != null && (name.StartsWith("<") || name.StartsWith("_Lambda$"));
  }
}
