/*
 * Runs the tracker rewriter and the two trimmers on small sources. WithTrackerReWriter.Visit
 * rewrites the tree for a position inside Analysed and reports node ids and the data-flow result.
 * ClassTrimmerVisitor.Visit2 then works on that rewritten tree: the other members' bodies become
 * throw null, and the result must still parse without errors.
 */
using System.Linq;
using JetBrains.Lifetimes;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors;
using Mono.Debugging.Threading;

namespace Mono.Debugging.Tests
{
  public class DfaRewritingTests
  {
    const string Source = @"class C
{
  int Other() { return 1; }
  int Analysed(int n)
  {
    var s = 0;
    while (n > 0)
    {
      s += n;
      n--;
    }
    return s;
  }
  int P => 2;
}";

    static readonly QueuedTasks Tasks = new QueuedTasks(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger("dfa"));

    [Fact]
    public void TrackerHooksTheScopeAndTheTrimmerKeepsOnlyTheAnalysedBody()
    {
      var tree = SyntaxFactory.ParseSyntaxTree(Source);
      var rewritten = WithTrackerReWriter.Visit(Tasks, Lifetime.Eternal, tree, execLine: 8, execColumn: 6,
        startAnalysisInScope: 4, endAnalysisInScope: 12, processOnlyCurrentStatement: false, isColorizedUI: true,
        out var lastNodeId, out var currentNodeIds, out var dfa);

      Assert.Equal(5, lastNodeId); // var s, while, s += n, n--, return
      Assert.Equal(new[] { 2, 3 }, currentNodeIds); // the loop and the statement in it
      Assert.Equal(2, dfa.LoopsWeStayIn.Single().LoopNodeId);
      Assert.Equal(9, dfa.HighlightPredictedExecutionStatement.StartLine); // n--
      // The tracking calls go on existing lines, so line positions in the rewritten text still
      // match Source.
      Assert.Equal(Source.Split('\n').Length, rewritten.ToFullString().Split('\n').Length);

      var trimmed = ClassTrimmerVisitor.Visit2(Tasks, Lifetime.Eternal, 4, rewritten);
      var current = trimmed.GetAnnotatedNodesAndTokens(WithTrackerReWriter.CurrentNodeAnnotationKind).Single();
      Assert.Equal("s += n;", current.ToString());
      var text = trimmed.ToFullString();
      Assert.Contains("int Other() { throw null; }", text);
      Assert.Contains("int P => throw null;", text);
      // The tracker call with the current node id 3 sits right before the statement, on the same
      // line.
      Assert.Contains("___GeneratedEvaluationAssembly___Tracker.StartWalkingNodeNew(3); s += n;", text);
      Assert.DoesNotContain(CSharpSyntaxTree.ParseText(text).GetDiagnostics(), x => x.Severity == DiagnosticSeverity.Error);
    }

    [Fact]
    public void TopLevelTrimmerDropsTheDeclarationsBesideTheStatements()
    {
      var root = (CSharpSyntaxNode)SyntaxFactory.ParseSyntaxTree("using System;\nConsole.WriteLine(1);\nclass A { }\n").GetRoot();
      // Given 1, the top-level trimmer keeps the using and the statement and drops the class
      // declaration after them.
      Assert.Equal("using System;\nConsole.WriteLine(1);\n", TopLevelCodeTrimmerVisitor.Visit(1, root).ToFullString());
    }
  }
}
