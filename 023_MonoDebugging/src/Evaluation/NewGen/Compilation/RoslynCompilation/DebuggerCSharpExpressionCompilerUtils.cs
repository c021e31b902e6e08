using System;
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation
{
  /// <summary>
  /// What the debugger's C# compilations share.
  /// </summary>
  public static class DebuggerCSharpExpressionCompilerUtils
  {
    /// <summary>The .NET Framework assembly that holds Linq; an expression using Linq in a domain that has not loaded it misses it.</summary>
    public static readonly AssemblyIdentity LinqLibraryAssemblyIdentity = new AssemblyIdentity("System.Core",
      new Version(4, 0, 0, 0), publicKeyOrToken: ImmutableArray.Create<byte>(0xb7, 0x7a, 0x5c, 0x56, 0x19, 0x34, 0xe0, 0x89));
  }
}
