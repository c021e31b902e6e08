/*
 * Prepares the source of the class holding the current execution point for data-flow analysis and
 * compiles it with Roslyn into an in-memory assembly. PrepareClassDeclarationsForDFA parses the
 * current class declaration, rewrites it with tracker calls and trims it. It then puts it back
 * among the trimmed partial declarations at its original index and records where the execution
 * point lands in the rewritten text; top-level statements take a separate path that yields a
 * single declaration. CompileClass turns the prepared declarations into syntax trees and hands
 * them to CompileClassWithRetrying, which emits them together with a stub tracker class and the
 * collected references. When the first emit fails with selected diagnostic codes,
 * DFACompilationFixer rewrites the affected trees and one more emit is tried, otherwise a
 * DFACompilationException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Rider.Backend.Features.Debugger.DFA;
using JetBrains.Rider.Model;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Symbols;
using Microsoft.CodeAnalysis.Emit;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using Mono.Debugging.Threading;
using StaticDFAInformation = Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors.StaticDFAInformation;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA;

/// <summary>
/// Registered as a debugger session component; its only state is the logger and the references
/// provider, so each call works from its own arguments.
/// </summary>
[DebuggerSessionComponent]
public class DFARoslynTypeCompiler : IDFATypeCompiler
{
  readonly ILogger myLogger;
  /// <summary>
  /// Supplies the debugger's own references, which ReadReferenceAssemblies extends with assemblies
  /// found from metadata.
  /// </summary>
  readonly IRoslynReferencesProvider myReferencesProvider;

  public DFARoslynTypeCompiler(ILogger logger, IRoslynReferencesProvider referencesProvider)
  {
    myLogger = logger;
    myReferencesProvider = referencesProvider;
  }

  /// <summary>
  /// Returns the prepared declarations together with the rewriter's last node id, the current node
  /// ids and the execution point remapped into the rewritten text, while the static analysis
  /// results come out through staticDFAResult.
  /// </summary>
  public TypeRepresentationInfoForDFA PrepareClassDeclarationsForDFA(Lifetime lifetime,
    NewDFAInfoDto typeRepresentationInfoForDfa, IStackFrame frame, IEvaluationOptions options,
    IMetadataTypeInfo semanticType, DfaCollectedAssembliesResult collectedAssembliesResult,
    ICollection<string> assemblyVisibleToNames, out StaticDFAInformation staticDFAResult)
  {
    // Single() throws unless exactly one current declaration info is present; its index among all
    // infos is where the rewritten text is reinserted later.
    var currentClassDeclarationInfoDFA =
      typeRepresentationInfoForDfa.ClassDeclarationInfos.OfType<DfaCurrentClassDeclarationInfoDto>().Single();
    var index = typeRepresentationInfoForDfa.ClassDeclarationInfos.IndexOf(currentClassDeclarationInfoDFA);
    var text = currentClassDeclarationInfoDFA.Text;
    var execLine = currentClassDeclarationInfoDFA.ExecLine;
    var execColumn = currentClassDeclarationInfoDFA.ExecColumn;
    var startAnalysisInScope = currentClassDeclarationInfoDFA.StartAnalysisInScopeLine;
    var endAnalysisInScope = currentClassDeclarationInfoDFA.EndAnalysisInScopeLine;
    // Passed as false to the rewriter in both the class path and the top-level path.
    var processOnlyCurrentStatement = false;
    var isColorizedUI = typeRepresentationInfoForDfa.IsColorizedUI;
    // Every parse below uses these options, so preprocessor regions are resolved with the given
    // symbols in both the current and the partial declarations.
    var roslynOptions =
      DebuggerCSharpExpressionCompilerUtils.CSharpParseOptions.WithPreprocessorSymbols(typeRepresentationInfoForDfa
        .PreprocessorSymbols);

    // Rewrites the current class from the execution point, trims it from startAnalysisInScope, and
    // reports the span of the node the rewriter annotated as "currentNode" in the trimmed tree.
    SyntaxTree WithCSharpTrackerReWriter(out int lastNodeId, out int[] currentNodeIds,
      out StaticDFAInformation dfaResult, out FileLinePositionSpan remappedSpan)
    {
      var code = text;
      var tree = SyntaxFactory.ParseSyntaxTree(code, roslynOptions);
      var startAnalysisInInitialScopeLine = currentClassDeclarationInfoDFA.StartAnalysisInInitialScopeLine;
      var rootNode = WithTrackerReWriter.Visit(frame.DebuggerSession.QueuedTasks, lifetime, tree, execLine, execColumn,
        startAnalysisInScope, endAnalysisInScope, processOnlyCurrentStatement, isColorizedUI, out lastNodeId,
        out currentNodeIds, out dfaResult);
      // The rewriter sees the parsed text only, so the static results get
      // StartAnalysisInInitialScopeLine added as a line offset; the top-level path applies no such
      // offset.
      dfaResult.AddLineOffset(startAnalysisInInitialScopeLine);
      // Checked between the costly stages so an ended lifetime stops the work before trimming
      // starts.
      lifetime.ThrowIfNotAlive();

      var trimmedCurrentClass =
        ClassTrimmerVisitor.Visit2(frame.DebuggerSession.QueuedTasks, lifetime, startAnalysisInScope, rootNode);
      
      lifetime.ThrowIfNotAlive();

      // Trimming changes the layout, so the execution point is found again through the annotation;
      // Single() throws if it is missing or repeated.
      remappedSpan = trimmedCurrentClass.GetAnnotatedNodesAndTokens("currentNode").Single().GetLocation().NotNull()
        .GetLineSpan();

      return trimmedCurrentClass.SyntaxTree;
    }

    // Top-level code has no partial declarations, so the result holds one trimmed text at index 0,
    // the top-level flag set and a start line of 0.
    TypeRepresentationInfoForDFA WithCSharpTrackerReWriterWhenInTopLevelStatement(
      out StaticDFAInformation staticDFAResult)
    {
      var code = text;
      var tree = SyntaxFactory.ParseSyntaxTree(code, roslynOptions);

      var rootNode = WithTrackerReWriter.Visit(frame.DebuggerSession.QueuedTasks, lifetime, tree, execLine, execColumn,
        startAnalysisInScope, endAnalysisInScope, processOnlyCurrentStatement, isColorizedUI, out var lastNodeId,
        out var currentNodeIds, out staticDFAResult);

      var trimmedCurrentClass =
        TopLevelCodeTrimmerVisitor.Visit(execLine, rootNode);
      
      var linePosition = trimmedCurrentClass.GetAnnotatedNodesAndTokens("currentNode").Single().GetLocation().NotNull()
        .GetLineSpan().StartLinePosition;
      return new TypeRepresentationInfoForDFA(new List<string> { trimmedCurrentClass.ToFullString() }, index: 0,
        typeRepresentationInfoForDfa.PreprocessorSymbols, lastNodeId, true, 0, currentNodeIds,
        linePosition.Line,
        linePosition.Character, trimmedCurrentClass.SyntaxTree);
    }

    // Parses and trims each partial declaration in list order; the current declaration is left out
    // because only partial infos are selected.
    ICollection<string> TrimPartialClassDeclarations()
    {
      return typeRepresentationInfoForDfa.ClassDeclarationInfos.OfType<DfaPartialClassDeclarationInfoDto>().Select(x =>
      {
        var tree = SyntaxFactory.ParseSyntaxTree(x.Text, roslynOptions);
        // Partial declarations are trimmed with int.MaxValue as the start line, unlike the current
        // class, which uses startAnalysisInScope.
        return ClassTrimmerVisitor.Visit2(frame.DebuggerSession.QueuedTasks, lifetime, int.MaxValue, (CSharpSyntaxNode)tree.GetRoot())
          .ToFullString();
      }).ToList();
    }

    // The top-level path returns early and never looks at partial declarations.
    if (typeRepresentationInfoForDfa.IsTopLevelStatement)
    {
      return WithCSharpTrackerReWriterWhenInTopLevelStatement(out staticDFAResult);
    }

    // Inserting the rewritten class at its original index restores the order, for example infos
    // [partial A, current, partial B] give [A, B], and the insert at 1 yields [A, current, B].
    var preparedClassDeclarations = TrimPartialClassDeclarations().ToList();
    var fixedText = WithCSharpTrackerReWriter(out var lastNodeId, out var currentNodeIds,
      out staticDFAResult,
      out var remappedSpan);

    // The incoming execLine and execColumn refer to the untrimmed text, so the position sent on is
    // taken from the remapped span.
    var execLineForSecondTime = remappedSpan.StartLinePosition.Line;
    var execColumnForSecondTime = remappedSpan.StartLinePosition.Character;

    preparedClassDeclarations.Insert(index, fixedText.GetRoot().ToFullString());

    return new TypeRepresentationInfoForDFA(preparedClassDeclarations, index,
      typeRepresentationInfoForDfa.PreprocessorSymbols, lastNodeId, false,
      currentClassDeclarationInfoDFA.StartAnalysisInInitialScopeLine, currentNodeIds,
      execLineForSecondTime, execColumnForSecondTime, fixedText);
  }

  /// <summary>
  /// Builds one syntax tree per prepared declaration and compiles them; the returned bytes are the
  /// emitted assembly and pdbStream holds its symbols.
  /// </summary>
  public byte[] CompileClass(IMetadataTypeInfo currentSemanticType, IStackFrame frame, IEvaluationOptions options,
    TypeRepresentationInfoForDFA typeRepresentationInfoForDfa, int execColumn, DfaCollectedAssembliesResult references,
    Lifetime lifetime, bool needToProhibitStringHandlers, out MemoryStream pdbStream,
    out Location remappedCurrentPoint)
  {
    var parseOptions =
      DebuggerCSharpExpressionCompilerUtils.CSharpParseOptions.WithPreprocessorSymbols(typeRepresentationInfoForDfa
        .PreprocessorSymbols);
    // The current declaration reuses the stored annotated tree instead of reparsing its text,
    // because reparsing would drop the annotations used to relocate the execution point.
    var trees = typeRepresentationInfoForDfa.PreparedClassDeclarations.Select((declaration, i) =>
      i == typeRepresentationInfoForDfa.CurrentClassDeclarationIndex
        ? SyntaxFactory.SyntaxTree(typeRepresentationInfoForDfa.AnnotatedSyntaxTree.GetRoot(), parseOptions)
        : SyntaxFactory.ParseSyntaxTree(declaration, parseOptions)).ToList();

    return CompileClassWithRetrying(frame, options, trees, currentSemanticType, references, lifetime,
      typeRepresentationInfoForDfa, needToProhibitStringHandlers, out pdbStream, out remappedCurrentPoint);
  }

  /// <summary>
  /// Creates the compilation with fixed options: debug optimization, the DFA binder flags, unsafe
  /// code, ignored accessibility for the listed assemblies, suppressed return-expected and
  /// unassigned-variable diagnostics, and an extra type equality comparer.
  /// </summary>
  CSharpCompilation GetCompilationForDfa(IEnumerable<PortableExecutableReference> metadataReferencesForRoslyn,
    IMetadataTypeInfo semanticType, IEnumerable<SyntaxTree> trees, ICollection<string> ignoreInternalAccessToAssemblies = null,
    bool isTopLevelStatementsCompilation = false)
  {
    void LogReferences()
    {
      // The reference list is only enumerated and formatted when trace logging is on.
      if (!ILoggerEx.IsTraceEnabled(myLogger)) return;
      var builder = new StringBuilder("Roslyn references:\n");
      foreach (var reference in metadataReferencesForRoslyn)
        builder.AppendLine("\t{0}", reference.Display);
      builder.AppendLine();
      ILoggerEx.Trace(myLogger, builder.ToString());
    }

    LogReferences();
    var options =
      DebuggerCSharpExpressionCompilerUtils.CompilationOptions.WithOptimizationLevel(OptimizationLevel.Debug);

    options = options.WithTopLevelBinderFlags(DFARoslynTypeCompilerUtils.DfaBinderFlags).WithAllowUnsafe(true);
    if (ignoreInternalAccessToAssemblies != null)
    {
      // This assembly name has to match the one given to CSharpCompilation.Create below.
      options = options.WithIgnoreAccessibilityOptions(ignoreInternalAccessToAssemblies.ToImmutableArray(), "___GeneratedEvaluationAssembly___RoslynDFACompiler");
    }

    if (isTopLevelStatementsCompilation)
    {
      // Top-level statements only compile into an executable output kind, since the compiler
      // synthesizes the entry point.
      options = options.WithOutputKind(OutputKind.ConsoleApplication);
    }

    var additionalEqualityComparer = new DFAAdditionTypeSymbolsEqualComparer();
    options = options.WithIgnoreReturnExpectedDiagnostics(true).WithIgnoreUnassignedVariables(true).
      WithAdditionalTypeEqualityComparer(additionalEqualityComparer);
    var compilation = CSharpCompilation.Create("___GeneratedEvaluationAssembly___RoslynDFACompiler",
      trees.Concat(DebuggerCSharpExpressionCompilerUtils.IgnoresAccessChecks),
      metadataReferencesForRoslyn,
      options);
    // Looks up every type with the semantic type's full name and links the first and last matches
    // in the comparer; with a single match both arguments are the same symbol, and with none
    // First() throws.
    void AddEqualityCheckOnCompilation()
    {
      var namedTypeSymbols =
        compilation.GetTypesByMetadataName(semanticType.FullyQualifiedName).Select(x => (TypeSymbol)x).ToArray();
      additionalEqualityComparer.Set(namedTypeSymbols.First(), namedTypeSymbols.Last());
    }

    // This runs after Create because it needs the compilation's symbols; the comparer instance is
    // already inside the options, so setting it now still affects binding.
    AddEqualityCheckOnCompilation();
    return compilation;
  }

  /// <summary>
  /// Searches the existing directories of the given references' files, each directory once, and
  /// returns a reference to the first matching assembly file, or null when none matches.
  /// </summary>
  [CanBeNull]
  static PortableExecutableReference FindNotYetLoadedReference(AssemblyNameInfo assemblyName,
    IEnumerable<MetadataReferenceForRoslyn> allAssemblies)
  {
    foreach (var directory in allAssemblies.SelectNotNull(x =>
               {
                 var path = x.Reference?.FilePath;
                 if (path == null) return null;
                 var dir = (FileSystemPath.TryParse(path)).Directory;
                 return dir.ExistsDirectory ? dir : null;
               }).Distinct().ToArray())
    {
      var res = directory.FindAssemblyFile(assemblyName);
      if (res != null)
      {
        return MetadataReference.CreateFromFile(res.FullPath);
      }
    }

    return null;
  }

  /// <summary>
  /// Starts from the debugger's prepared references, keeping PDB references and excluding broken
  /// modules, then adds assemblies named by metadata that are missing, looked up next to the known
  /// references.
  /// </summary>
  List<PortableExecutableReference> ReadReferenceAssemblies(IStackFrame frame, IEvaluationOptions options,
    DfaCollectedAssembliesResult referencesFromMetadata)
  {
    var allReferencesToHandle = DebuggerCSharpExpressionCompilerUtils
      .PrepareReferences(frame, options, myReferencesProvider, myLogger,
        neededToRetainPdbReferences: true, needToExcludeBrokenModules: true).ToList();
    var metadataReferencesForRoslyn = allReferencesToHandle.Select(x => x.Reference).ToList();
    foreach (var metadataAssembly in referencesFromMetadata.Assemblies)
    {
      // Matching is by simple name only, so a loaded assembly of another version counts as
      // present; null entries are skipped.
      if (!allReferencesToHandle.Any(x => x.Identity?.Name == metadataAssembly?.AssemblyName?.Name) &&
          metadataAssembly != null)
      {
        var neededPath2 = FindNotYetLoadedReference(
          metadataAssembly.AssemblyName, allReferencesToHandle
        );
        if (neededPath2 == null)
        {
          // A missing file is only logged; compilation goes on without it and may then fail on
          // unresolved types.
          ILoggerEx.Warn(myLogger, "Can't read file on the disk");
        }
        else
        {
          metadataReferencesForRoslyn.Add(neededPath2);
        }
      }
    }

    // Does the same for assemblies known only by name, with the same lookup and the same warning.
    foreach (var assemblyNameInfo in referencesFromMetadata.AssemblyNameInfo)
    {
      if (!allReferencesToHandle.Any(x => x.Identity?.Name == assemblyNameInfo.Name))
      {
        var neededPath = FindNotYetLoadedReference(assemblyNameInfo, allReferencesToHandle);
        if (neededPath == null)
        {
          ILoggerEx.Warn(myLogger, "Can't read file on the disk");
        }
        else
        {
          metadataReferencesForRoslyn.Add(neededPath);
        }
      }
    }

    return metadataReferencesForRoslyn;
  }

  /// <summary>
  /// Emits the trees once, and on failure lets the fixer rewrite the trees in place and emits
  /// again; changedLocation stays null unless the current declaration's tree was replaced.
  /// </summary>
  byte[] CompileClassWithRetrying(IStackFrame frame, IEvaluationOptions options, IList<SyntaxTree> trees,
    IMetadataTypeInfo currentSemanticType, DfaCollectedAssembliesResult referencesFromMetadata, Lifetime lifetime,
    TypeRepresentationInfoForDFA infoForDfa, bool needToProhibitStringHandlers, out MemoryStream pdbStream,
    out Location changedLocation)
  {
    changedLocation = null;
    var cancellationToken = lifetime.ToCancellationToken();

    // The current assembly's name is required because it heads the list of assemblies whose
    // accessibility is ignored.
    var currentAssemblyName = currentSemanticType.Assembly?.AssemblyName?.Name ??
                              throw new NullReferenceException("Not null assembly name is expected here");
    var allReferences = ReadReferenceAssemblies(frame, options, referencesFromMetadata);

    // Each call creates fresh lifetime-bound streams and copies the trees, so the stub tracker
    // class is never added to the caller's list; the stub methods return their value or a
    // constant, giving the rewritten tracker calls something to bind to.
    EmitResult CompileCSharpWithCommonMetadata(out MemoryStream peStream, out MemoryStream pdbStream2)
    {
      peStream = new MemoryStream().WithLifetime(lifetime);
      pdbStream2 = new MemoryStream().WithLifetime(lifetime);

      var trees2 = trees.ToList();
      trees2.Add(SyntaxFactory.ParseSyntaxTree(
        """
        public static class ___GeneratedEvaluationAssembly___Tracker {
            public class SwitchExpressionException : System.Exception {}
        
            public static void GrayOut(int[] nodeIds, int sl, int sc, int el, int ec){}
            public static void GrayOutRestOfLoop(int[] nodeIds, int loopId, int[] sl, int[] sc, int[] el, int[] ec, bool isBreakInLoop, bool needToSkipFollowingEndLoop){}
            public static T GrayOut<T>(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec, T value) => value;
        		public static System.Exception ThrowSwitchExpressionException(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec, object o) => throw new SwitchExpressionException(); 
        		public static bool GrayOut(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => true;
            public static T GrayOutIfNotNull<T>(int[] nodeIds, int sl, int sc, int el, int ec, T value) => value;
            public static T GrayOutIfFalseNew<T>(T value, int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => value;
            public static T GrayOutIfTrueNew<T>(T value, int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => value;
            public static T AddHintNew<T>(T value, int[] nodeIds, int sl, int sc, int el, int ec) => value;
            public static T StartWalkingNodeNew<T>(int nodeId, T value) => value;
            public static bool StartWalkingNodeNew(int nodeId) => true;
            public static bool IsLoopConditionNew(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs) => value; // we pass one value, not array
            public static bool IsLoopPostConditionNew(bool value, int[] nodeIds, int loopNodeId) => value;
            public static void IsEndOfLoop(int loopNodeId) {}
            public static void BeforeLoopWithPostCondition(int[] nodeIds, int loopNodeId, int placeAfterConditionLine, int placeAfterConditionColumn){}
            public static void BeforeOnlyFirstIterationTrackableLoop(int[] nodeIds, int loopNodeId){}
            public static bool IsBeforeLoopIteration(int[] nodeIds, int loopNodeId, int placeAfterConditionLine, int placeAfterConditionColumn, bool isBeforeLoopPredCondition) => true;
            public static bool GrayOutRestOfLoopReturnIfTrueNew(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs, bool isBreakInLoop, bool needToSkipFollowingEndLoop) => value;
            public static bool GrayOutRestOfLoopReturnIfFalseNew(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs, bool isBreakInLoop, bool needToSkipFollowingEndLoop) => value;
            public static T ShowPredictedStatement<T>(int[] nodeIds, int sl, int sc, int el, int ec, T value) => value;
            public static bool ShowPredictedStatementIfTrue(int[] nodeIds, int sl, int sc, int el, int ec, bool value) => value;
            public static bool ShowPredictedStatementIfFalse(int[] nodeIds, int sl, int sc, int el, int ec, bool value) => value;
            public static T StartEndWrap<T>(int[] nodeIds, int startWrap, T value, int endWrap) => value;
            public static int StartWrapCall(int[] nodeIds, int wrappedExpressionNodeId) => 1;
            public static T WrapExpression<T>(int[] nodeIds, int wrappedExpressionNodeId, T value) => value;
            public static int EndWrapCall(int[] nodeIds, int wrappedExpressionNodeId, int sl, int sc, int el, int ec) => 1;
        }
        """));

      // The current assembly and its InternalsVisibleTo assemblies get accessibility ignored, so
      // rewritten code can reach their non-public members.
      var assemblyVisibleToNames = infoForDfa.InternalsVisibleToAssemblies.Prepend(currentAssemblyName).ToArray();
      var compilationCSharp =
        GetCompilationForDfa(allReferences, currentSemanticType, trees2, assemblyVisibleToNames,
          infoForDfa.IsTopLevelStatement);

      // Marking DefaultInterpolatedStringHandler as missing makes Roslyn compile interpolated
      // strings without the handler pattern.
      if (needToProhibitStringHandlers)
        compilationCSharp.MakeTypeMissing(WellKnownType.System_Runtime_CompilerServices_DefaultInterpolatedStringHandler);

      return compilationCSharp.Emit(peStream, pdbStream2, cancellationToken: cancellationToken);
    }

    // Pumps queued session tasks around the long compile steps so other debugger work is not
    // blocked.
    QueuedTasksEx.TryPump(frame.DebuggerSession.QueuedTasks, lifetime);
    var result = CompileCSharpWithCommonMetadata(out var peStream, out pdbStream);
    result.LogCompilationResult(myLogger, $"First DFA compilation");
    if (result.Success)
    {
      // The tree that compiled is stored back, so a later CompileClass reuses it instead of the
      // earlier annotated tree.
      infoForDfa.AnnotatedSyntaxTree = trees[infoForDfa.CurrentClassDeclarationIndex];
      peStream.Seek(0, SeekOrigin.Begin);
      return peStream.ToArray();
    }

    QueuedTasksEx.TryPump(frame.DebuggerSession.QueuedTasks, lifetime);

    var needToRecompile = false;
    var allDiagnostics = result.Diagnostics;
    // Only diagnostics with these compiler codes are passed to the fixer, grouped per source tree
    // so each tree is rewritten at most once per pass.
    foreach (var (sourceTree, group) in allDiagnostics.Where(x => x.Code is 29 or 165 or 234 or 246 or 1503).ToArray()
               .GroupBy(x => x.Location.SourceTree))
    {
      var needToRecompile2 = DFACompilationFixer.TryFix(@group.ToArray(), infoForDfa, out var newNode);
      LogEx.WhenTrace(myLogger)?.Log(
        $"We encountered some exceptions that can be fixed after syntax tree rewriting. Can we anything after rewriting? {(needToRecompile2 ? "Yes" : "No")}!");
      if (needToRecompile2)
      {
        // The new tree goes back at the same index, which keeps CurrentClassDeclarationIndex
        // pointing at the current declaration.
        var index = trees.IndexOf(sourceTree);
        trees.Remove(sourceTree);
        sourceTree?.Options.NotNull();
        var newTree = newNode.SyntaxTree;
        // When the rewritten tree is the current declaration, the execution point moves and is
        // read from the fixer's annotation.
        if (index == infoForDfa.CurrentClassDeclarationIndex)
        {
          // relocate
          changedLocation = newTree.GetRoot().GetAnnotatedNodesAndTokens("DFACompilationFixerСurrentNode").Single()
            .GetLocation();
        }

        trees.Insert(index, newTree);
        needToRecompile = true;
      }
    }

    // The external-class fix runs even when no per-tree fix applied, and its result is ORed in, so
    // either fix path triggers the second compile.
    needToRecompile |= ILoggerEx.CatchAsAlgorithmError(myLogger,
      () => DFACompilationFixer.FixExternalClassExceptionIfNeeded(allDiagnostics, trees));
    QueuedTasksEx.TryPump(frame.DebuggerSession.QueuedTasks, lifetime);


    // Only one retry is made; a second failure falls through to the exception.
    if (needToRecompile)
    {
      result = CompileCSharpWithCommonMetadata(out var peStream2, out pdbStream);
      result.LogCompilationResult(myLogger, $"Second DFA compilation");
      if (result.Success)
      {
        infoForDfa.AnnotatedSyntaxTree = trees[infoForDfa.CurrentClassDeclarationIndex];
        peStream2.Seek(0, SeekOrigin.Begin);
        return peStream2.ToArray();
      }
    }

    // The exception carries the diagnostics of the first compilation and the trees as they stand
    // after any rewriting.
    throw new DFACompilationException(allDiagnostics, trees);
  }
}
