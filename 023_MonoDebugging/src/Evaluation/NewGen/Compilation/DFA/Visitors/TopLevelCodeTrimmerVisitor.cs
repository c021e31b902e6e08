using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors
{
  /// <summary>
  /// Trims a file of top-level statements for execution prediction: the usings and the top-level statements stay,
  /// the type and namespace declarations beside them go (the compiled code uses the debuggee's own), unless one holds
  /// the execution line.
  /// </summary>
  public static class TopLevelCodeTrimmerVisitor
  {
    public static CSharpSyntaxNode Visit(int execLine, CSharpSyntaxNode root)
    {
      if (root is not CompilationUnitSyntax unit) return root;
      var dropped = unit.Members.Where(member => member is not GlobalStatementSyntax && !HoldsLine(member, execLine));
      return unit.RemoveNodes(dropped, SyntaxRemoveOptions.KeepNoTrivia) ?? unit;
    }

    static bool HoldsLine(SyntaxNode node, int line)
    {
      var span = node.SyntaxTree.GetLineSpan(node.Span);
      return span.StartLinePosition.Line <= line && line <= span.EndLinePosition.Line;
    }
  }
}
