using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;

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
  
    /// <summary>The debugger parses the debuggee's source with the newest language version.</summary>
    public static readonly CSharpParseOptions CSharpParseOptions =
      new CSharpParseOptions(LanguageVersion.Preview, DocumentationMode.None, SourceCodeKind.Regular);

    public static readonly CSharpCompilationOptions CompilationOptions =
      new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true);

    /// <summary>
    /// Declares the attribute that tells the runtime to let the generated assembly reach the debuggee's
    /// non-public members.
    /// </summary>
    public static readonly IReadOnlyList<SyntaxTree> IgnoresAccessChecks = new[]
    {
      SyntaxFactory.ParseSyntaxTree("""
        namespace System.Runtime.CompilerServices
        {
          [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
          internal sealed class IgnoresAccessChecksToAttribute : System.Attribute
          {
            public IgnoresAccessChecksToAttribute(string assemblyName) { AssemblyName = assemblyName; }
            public string AssemblyName { get; }
          }
        }
        """, CSharpParseOptions)
    };

    /// <summary>
    /// The frame's references for a compilation. A broken module (no readable file) is left out when asked; a
    /// reference keeps its file path, so the symbols beside it stay reachable when <paramref name="neededToRetainPdbReferences"/>.
    /// </summary>
    public static IEnumerable<MetadataReferenceForRoslyn> PrepareReferences(IStackFrame frame, IEvaluationOptions options,
      IRoslynReferencesProvider referencesProvider, ILogger logger, bool neededToRetainPdbReferences, bool needToExcludeBrokenModules)
    {
      foreach (var reference in referencesProvider.GetReferences(frame))
      {
        if (needToExcludeBrokenModules && (reference.Reference == null ||
                                           reference.Reference.FilePath != null && !File.Exists(reference.Reference.FilePath)))
        {
          JetBrains.Diagnostics.LogEx.Warn(logger, $"Broken module left out of the references: {reference.Identity}");
          continue;
        }
        yield return reference;
      }
    }
  }
}
