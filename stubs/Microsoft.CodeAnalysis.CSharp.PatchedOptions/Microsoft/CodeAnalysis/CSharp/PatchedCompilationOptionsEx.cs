// Stand-in for the patched C# compiler's extra compilation options: each leaves the options as they are.
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Microsoft.CodeAnalysis.CSharp
{
  public static class PatchedCompilationOptionsEx
  {
    /// <summary>The patched compiler lets the named assembly reach the listed assemblies' non-public members.</summary>
    public static CSharpCompilationOptions WithIgnoreAccessibilityOptions(this CSharpCompilationOptions options,
      ImmutableArray<string> assemblies, string compiledAssemblyName) => options;

    /// <summary>The patched compiler reports no missing return.</summary>
    public static CSharpCompilationOptions WithIgnoreReturnExpectedDiagnostics(this CSharpCompilationOptions options, bool ignore) => options;

    /// <summary>The patched compiler reports no use of an unassigned variable.</summary>
    public static CSharpCompilationOptions WithIgnoreUnassignedVariables(this CSharpCompilationOptions options, bool ignore) => options;

    /// <summary>The patched compiler takes the given types as equal when it compares types.</summary>
    public static CSharpCompilationOptions WithAdditionalTypeEqualityComparer<T>(this CSharpCompilationOptions options,
      IEqualityComparer<T> comparer) => options;
  }
}
