/*
 * Instruments the analysed class for execution prediction. Visit finds the innermost non-block
 * statement at the execution point. A single rewriter walk then numbers the tracked block
 * statements in visit order, inserts the hook call before each one and tags loops with their id.
 * After the walk, the id dictionary, keyed by the original statements, yields the ids around the
 * current node and its enclosing loops, whose places are read from the tagged rewritten nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Threading;
using static Mono.Debugging.Evaluation.NewGen.Compilation.DFA.DFARoslynTypeCompilerUtils;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors
{
  /// <summary>
  /// Puts the tracker's hooks into the analysed class: every statement of a block that starts on a line of the analysis
  /// scope gets a node id, and a <c>StartWalkingNodeNew(id)</c> call before it on the same line (so lines stay as they
  /// were). The statement at the execution point is annotated "currentNode"; the loops around it and the statement
  /// after it make the static part of the prediction.
  /// </summary>
  public class WithTrackerReWriter : CSharpSyntaxRewriter
  {
    public const string CurrentNodeAnnotationKind = "currentNode";
    const string LoopAnnotationKind = "dfaLoop";

    readonly Lifetime myLifetime;
    readonly SyntaxTree myTree;
    readonly int myStartLine, myEndLine;
    readonly StatementSyntax myCurrent;
    readonly bool myProcessOnlyCurrentStatement;
    /// <summary>
    /// Keyed by the original statements, not the rewritten ones, so lookups made after the walk use
    /// nodes of the input tree.
    /// </summary>
    readonly Dictionary<StatementSyntax, int> myNodeIds = new();
    /// <summary>
    /// Pre-incremented in VisitBlock, so ids start at 1, and the value stays 0 when no statement is
    /// tracked.
    /// </summary>
    int myLastNodeId;

    WithTrackerReWriter(Lifetime lifetime, SyntaxTree tree, int startLine, int endLine, StatementSyntax current,
      bool processOnlyCurrentStatement)
    {
      myLifetime = lifetime;
      myTree = tree;
      myStartLine = startLine;
      myEndLine = endLine;
      myCurrent = current;
      myProcessOnlyCurrentStatement = processOnlyCurrentStatement;
    }

    /// <summary>The rewritten root. Lines are 0-based and relative to the tree's text; isColorizedUI does not change the code.</summary>
    public static CSharpSyntaxNode Visit(IQueuedTasks queuedTasks, Lifetime lifetime, SyntaxTree tree, int execLine,
      int execColumn, int startAnalysisInScope, int endAnalysisInScope, bool processOnlyCurrentStatement,
      bool isColorizedUI, out int lastNodeId, out int[] currentNodeIds, out StaticDFAInformation dfaResult)
    {
      queuedTasks.TryPump(lifetime);
      var root = (CSharpSyntaxNode)tree.GetRoot();
      var text = tree.GetText();
      if (execLine < 0 || execLine >= text.Lines.Count)
        throw new ArgumentOutOfRangeException(nameof(execLine), execLine, "The execution point is outside the analysed text");
      // A column past the line's end is clamped to it: a line starting at 100 with End 120 and
      // column 35 gives position 120.
      var position = Math.Min(text.Lines[execLine].Start + execColumn, text.Lines[execLine].End);
      // Blocks are skipped so that a position on a brace resolves to the statement owning the
      // block.
      var current = root.FindToken(position).Parent?.AncestorsAndSelf().OfType<StatementSyntax>()
                      .FirstOrDefault(x => x is not BlockSyntax)
                    ?? throw new ArgumentException($"No statement at the execution point {execLine}:{execColumn}");

      var rewriter = new WithTrackerReWriter(lifetime, tree, startAnalysisInScope, endAnalysisInScope, current,
        processOnlyCurrentStatement);
      var result = (CSharpSyntaxNode)rewriter.Visit(root);
      lastNodeId = rewriter.myLastNodeId;

      // Reversed so that the list runs outermost first: a for loop with id 3 holding an if with id
      // 4 holding the current statement with id 5 gives [3, 4, 5]. Untracked ancestors are
      // skipped.
      var enclosing = current.AncestorsAndSelf().OfType<StatementSyntax>().Reverse().ToList();
      currentNodeIds = enclosing.Where(rewriter.myNodeIds.ContainsKey).Select(x => rewriter.myNodeIds[x]).ToArray();
      // The current statement is excluded even when it is itself a loop.
      var loops = enclosing.Where(x => x != current && IsLoop(x) && rewriter.myNodeIds.ContainsKey(x))
        .Select(x => rewriter.LoopInformation(result, rewriter.myNodeIds[x], x)).ToList();
      var loopIds = loops.Select(x => x.LoopNodeId).ToArray();
      // Only the loops and the predicted statement are filled here; the grey-out maps and lists
      // start empty.
      dfaResult = new StaticDFAInformation(loops, new Dictionary<int, IReadOnlyCollection<DFAGraySpanInfo>>(),
        new Dictionary<int, IStaticDFAInformation.GrayOutDueToBreakInfo>(), new List<int>(), new List<DFAGraySpanInfo>(),
        NextStatement(current) is { } next ? rewriter.Predicted(next, loopIds) : null);
      return result;
    }

    static bool IsLoop(StatementSyntax statement) =>
      statement is WhileStatementSyntax or ForStatementSyntax or CommonForEachStatementSyntax or DoStatementSyntax;

    /// <summary>
    /// Null when the statement is last in its block or is not directly in a block, such as an
    /// unbraced if body.
    /// </summary>
    static StatementSyntax NextStatement(StatementSyntax statement) =>
      statement.Parent is BlockSyntax block && block.Statements.IndexOf(statement) is var index && index + 1 < block.Statements.Count
        ? block.Statements[index + 1]
        : null;

    DFAPredictedStatementInfo Predicted(StatementSyntax statement, int[] loopIds)
    {
      var span = myTree.GetLineSpan(statement.Span);
      return new DFAPredictedStatementInfo(span.StartLinePosition.Line, span.EndLinePosition.Line,
        span.StartLinePosition.Character, span.EndLinePosition.Character, loopIds);
    }

    /// <summary>A loop's place right after its condition, read in the rewritten code that runs.</summary>
    IStaticDFAInformation.StaticLoopInformation LoopInformation(CSharpSyntaxNode result, int loopId, StatementSyntax loop)
    {
      // Finds the rewritten loop by the id stored in its annotation; the loops passed here are
      // tracked, so VisitBlock has annotated them.
      var rewritten = result.GetAnnotatedNodes(LoopAnnotationKind).First(x => x.GetAnnotations(LoopAnnotationKind).Single().Data == loopId.ToString());
      // All four loop kinds have a close paren after their condition; for a do loop, it follows
      // the trailing while condition.
      var afterCondition = rewritten switch
      {
        WhileStatementSyntax x => x.CloseParenToken,
        ForStatementSyntax x => x.CloseParenToken,
        CommonForEachStatementSyntax x => x.CloseParenToken,
        DoStatementSyntax x => x.CloseParenToken,
        _ => rewritten.GetLastToken()
      };
      // Read from the rewritten text, so the column counts the hook call inserted earlier on the
      // same line.
      var place = afterCondition.GetLocation().GetLineSpan().EndLinePosition;
      // A do loop checks its condition after the body, so it is the only kind typed Others and the
      // only one passing true as the sixth argument.
      var loopType = loop is DoStatementSyntax ? IStaticDFAInformation.LoopType.Others : IStaticDFAInformation.LoopType.WithPredCondition;
      return new IStaticDFAInformation.StaticLoopInformation(loopId, loopType, place.Line, place.Character, false,
        loop is DoStatementSyntax, false);
    }

    bool IsTracked(StatementSyntax statement)
    {
      var line = myTree.GetLineSpan(statement.Span).StartLinePosition.Line;
      // Inclusive range on the statement's start line; with processOnlyCurrentStatement, only the
      // current statement is tracked.
      return line >= myStartLine && line <= myEndLine && (!myProcessOnlyCurrentStatement || statement == myCurrent);
    }

    public override SyntaxNode Visit(SyntaxNode node)
    {
      var result = base.Visit(node);
      return node != null && node == myCurrent ? result.WithAdditionalAnnotations(new SyntaxAnnotation(CurrentNodeAnnotationKind)) : result;
    }

    /// <summary>
    /// Only statements directly inside blocks get ids; embedded statements and switch-section
    /// statements do not.
    /// </summary>
    public override SyntaxNode VisitBlock(BlockSyntax node)
    {
      myLifetime.ThrowIfNotAlive();
      var statements = new List<StatementSyntax>();
      foreach (var statement in node.Statements)
      {
        if (!IsTracked(statement))
        {
          statements.Add((StatementSyntax)Visit(statement));
          continue;
        }
        // The id is taken before the statement is visited, so an enclosing statement always has a
        // smaller id than the statements inside it.
        var id = myNodeIds[statement] = ++myLastNodeId;
        var rewritten = (StatementSyntax)Visit(statement);
        if (IsLoop(statement))
          rewritten = rewritten.WithAdditionalAnnotations(new SyntaxAnnotation(LoopAnnotationKind, id.ToString()));
        // The statement's leading trivia moves onto the inserted call, and the statement follows
        // after one space, so "    x++;" becomes "    <call>(7); x++;" on the same line.
        statements.Add(SyntaxFactory.ParseStatement($"{TrackerClassName}.{Tracker_StartWalkingNodeNew}({id});")
          .WithLeadingTrivia(statement.GetLeadingTrivia()).WithTrailingTrivia(SyntaxFactory.Space));
        statements.Add(rewritten.WithLeadingTrivia());
      }
      return node.WithStatements(SyntaxFactory.List(statements));
    }
  }
}
