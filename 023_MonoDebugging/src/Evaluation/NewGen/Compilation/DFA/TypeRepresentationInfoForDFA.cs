using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA;

/// <summary>
/// The class declarations prepared for execution prediction: their texts, which one holds the
/// stopped statement (with its annotated tree and remapped position), and the tracker node ids
/// the rewriting gave.
/// </summary>
public class TypeRepresentationInfoForDFA(
  IList<string> preparedClassDeclarations,
  int index,
  IEnumerable<string> preprocessorSymbols,
  int lastNodeId,
  bool isTopLevelStatement,
  int startAnalysisInInitialScopeLine,
  int[] currentNodeIds,
  int remappedLine,
  int remappedColumn,
  SyntaxTree annotatedSyntaxTree)
{
  public IList<string> PreparedClassDeclarations { get; } = preparedClassDeclarations;
  public int CurrentClassDeclarationIndex { get; } = index;
  public IEnumerable<string> PreprocessorSymbols { get; } = preprocessorSymbols;
  public int LastNodeId { get; } = lastNodeId;
  public bool IsTopLevelStatement { get; } = isTopLevelStatement;
  public int StartAnalysisInInitialScopeLine { get; } = startAnalysisInInitialScopeLine;
  public int[] CurrentNodeIds { get; } = currentNodeIds;
  public int RemappedLine { get; } = remappedLine;
  public int RemappedColumn { get; } = remappedColumn;
  public SyntaxTree AnnotatedSyntaxTree { get; set; } = annotatedSyntaxTree;

  /// <summary>Assemblies whose internals the compiled code may reach besides the analysed type's own.</summary>
  public ICollection<string> InternalsVisibleToAssemblies { get; set; } = new List<string>();
}
