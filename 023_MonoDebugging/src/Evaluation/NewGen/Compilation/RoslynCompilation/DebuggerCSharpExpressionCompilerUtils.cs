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
    /// <summary>
    /// Compiles an expression, against the assemblies at <paramref name="referencePaths"/> (those that exist), into a static method
    /// <paramref name="typeName"/>.<paramref name="methodName"/> taking <paramref name="parameters"/> and returning the expression's own type.
    /// </summary>
    public static ICompilationResult CompileExpressionMethod(string typeName, string methodName, string parameters, IEnumerable<string> referencePaths, string exp)
    {
      var references = referencePaths.Where(File.Exists).Distinct().Select(path => (MetadataReference) MetadataReference.CreateFromFile(path)).ToArray();
      // Bound first returning object, to learn the expression's own type; then the same tree returns that type.
      var compilation = CompileSource($"static class {typeName} {{ static object {methodName}({parameters}) {{ return ({exp}\n); }} }}", references);
      var errors = compilation.GetDiagnostics().Where(diagnostic => diagnostic.Severity == DiagnosticSeverity.Error).ToList();
      if (errors.Count > 0)
        return new FailedResult(string.Join("; ", errors.Select(error => error.GetMessage())));
      var tree = compilation.SyntaxTrees[0];
      var returned = tree.GetRoot().DescendantNodes().OfType<Microsoft.CodeAnalysis.CSharp.Syntax.ReturnStatementSyntax>().First().Expression;
      var type = compilation.GetSemanticModel(tree).GetTypeInfo(returned).Type;
      if (type == null || type.SpecialType == SpecialType.System_Void)
        return new FailedResult("The expression has no value");
      var returnType = returned.FirstAncestorOrSelf<Microsoft.CodeAnalysis.CSharp.Syntax.MethodDeclarationSyntax>().ReturnType;
      compilation = compilation.ReplaceSyntaxTree(tree, tree.GetRoot().ReplaceNode(returnType,
        SyntaxFactory.ParseTypeName(type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat)).WithTriviaFrom(returnType)).SyntaxTree);
      var image = new MemoryStream();
      var emitted = compilation.Emit(image);
      if (!emitted.Success)
        return new FailedResult(string.Join("; ", emitted.Diagnostics.Where(diagnostic => diagnostic.Severity == DiagnosticSeverity.Error).Select(error => error.GetMessage())));
      return new SuccessResult(image.ToArray(), typeName, methodName, Array.Empty<string>());
    }

    private static CSharpCompilation CompileSource(string source, MetadataReference[] references) =>
      CSharpCompilation.Create("DebuggerExpression" + Guid.NewGuid().ToString("N"), new[] { CSharpSyntaxTree.ParseText(source) }, references,
        CompilationOptions);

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
