using System.Text.RegularExpressions;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// Names the C# and VB compilers give to what they generate: closures, lambdas, state machines and
  /// backing fields carry '&lt;' or '$' in names no source code can declare.
  /// </summary>
  public static class DotNetCompilerNamingUtil
  {
    private static readonly Regex ourHoistedLocal = new Regex(@"^<([^>]*)>5__(\d+)$");
    private static readonly Regex ourHoistedLocalMcs = new Regex(@"^<([^>]+)>__\d+$");
    private static readonly Regex ourPrimaryCtorField = new Regex(@"^<([^>]+)>P$");

    /// <summary>Display classes, state machines and anonymous types, e.g. &lt;&gt;c__DisplayClass0_0 or &lt;Run&gt;d__1.</summary>
    public static bool IsGeneratedTypeName(string name) =>
      name != null && (name.StartsWith("<") || name.StartsWith("VB$") || name.Contains("<>"));

    /// <summary>Lambda bodies, local functions and other members whose name starts with '&lt;', e.g. &lt;Main&gt;b__0_0.</summary>
    public static bool IsCompilerGeneratedMemberName(string name) =>
      name != null && (name.StartsWith("<") || name.StartsWith("_Lambda$"));

    /// <summary>A state machine's field that holds a parameter keeps the parameter's own name.</summary>
    public static bool CanBeCapturedArgumentName(string name) =>
      !string.IsNullOrEmpty(name) && !IsCompilerGeneratedMemberName(name) && !name.Contains("$");

    /// <summary>The field behind a captured primary constructor parameter, e.g. &lt;name&gt;P.</summary>
    public static bool IsPrimaryCtorField(string name) => TryExtractPrimaryCtorFieldName(name, out _);

    public static bool TryExtractPrimaryCtorFieldName(string name, out string parameterName)
    {
      var match = name == null ? null : ourPrimaryCtorField.Match(name);
      parameterName = match is { Success: true } ? match.Groups[1].Value : null;
      return parameterName != null;
    }

    /// <summary>The closure's or state machine's copy of 'this': &lt;&gt;4__this.</summary>
    public static bool IsHoistedThisReferenceFieldName(this string name) => name == "<>4__this";

    /// <summary>A nested closure's field that holds its enclosing closure: CS$&lt;&gt;8__locals1.</summary>
    public static bool IsClosureReferenceFieldName(this string name) =>
      name != null && (name.StartsWith("CS$<>8__locals") || name.StartsWith("<>8__locals"));

    /// <summary>A local that holds a closure instance: CS$&lt;&gt;8__locals0.</summary>
    public static bool IsClosureReferenceLocalName(this string name) =>
      name != null && name.StartsWith("CS$<>8__locals");

    /// <summary>Locals the compiler makes for itself (CS$..., &lt;&gt;s__1), not the user's.</summary>
    public static bool IsGeneratedTemporaryLocalName(this string name) =>
      name != null && (name.StartsWith("CS$") || name.StartsWith("<>") || name.StartsWith("VB$"));

    /// <summary>A hoisted local of the mono compiler: &lt;name&gt;__0.</summary>
    public static bool GetHoistedLocalFieldInfoMcsStyle(this string fieldName, out string localName)
    {
      var match = fieldName == null ? null : ourHoistedLocalMcs.Match(fieldName);
      localName = match is { Success: true } ? match.Groups[1].Value : string.Empty;
      return match is { Success: true };
    }

    /// <summary>A hoisted local of Roslyn: &lt;name&gt;5__N, N being the one-based slot of its scope.</summary>
    public static bool GetHoistedLocalFieldInfo(this string fieldName, out string localName, out int scopeLocalIndex)
    {
      var match = fieldName == null ? null : ourHoistedLocal.Match(fieldName);
      var success = match is { Success: true };
      localName = success ? match.Groups[1].Value : string.Empty;
      scopeLocalIndex = success ? int.Parse(match.Groups[2].Value) : 0;
      return success;
    }
  }
}
