/*
 * Rewrites a class so that only one member keeps its code. Visit2 pumps queued tasks and then
 * walks the root once. Each body-bearing member goes through Trim, which keeps the member whole
 * when its lines include the start line and otherwise swaps its block or arrow body for a shared
 * throwing one. The lifetime is checked at each member, so a cancelled walk throws partway through
 * instead of finishing.
 */
using JetBrains.Lifetimes;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Mono.Debugging.Threading;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors
{
  /// <summary>
  /// Trims a class declaration for execution prediction: the member whose declaration holds the analysis start line
  /// keeps its body; every other body (methods, constructors, operators, accessors, expression bodies) becomes
  /// <c>throw null</c>, since the compiled code calls the debuggee's own members and needs only their signatures.
  /// </summary>
  public class ClassTrimmerVisitor : CSharpSyntaxRewriter
  {
    readonly Lifetime myLifetime;
    readonly int myStartAnalysisLine;

    ClassTrimmerVisitor(Lifetime lifetime, int startAnalysisLine)
    {
      myLifetime = lifetime;
      myStartAnalysisLine = startAnalysisLine;
    }

    /// <summary>The trimmed root; int.MaxValue as the start line keeps no body.</summary>
    public static CSharpSyntaxNode Visit2(IQueuedTasks queuedTasks, Lifetime lifetime, int startAnalysisInScope,
      CSharpSyntaxNode root)
    {
      // Runs pending queued work before the walk starts.
      queuedTasks.TryPump(lifetime);
      return (CSharpSyntaxNode)new ClassTrimmerVisitor(lifetime, startAnalysisInScope).Visit(root);
    }

    /// <summary>
    /// These templates are shared; WithTriviaFrom gives each copy the leading and trailing
    /// whitespace and comments of the body it replaces.
    /// </summary>
    static readonly BlockSyntax ourThrowingBody = (BlockSyntax)SyntaxFactory.ParseStatement("{ throw null; }");

    static readonly ArrowExpressionClauseSyntax ourThrowingExpressionBody =
      SyntaxFactory.ArrowExpressionClause(
        SyntaxFactory.Token(SyntaxKind.EqualsGreaterThanToken).WithTrailingTrivia(SyntaxFactory.Space), SyntaxFactory.ParseExpression("throw null"));

    bool HoldsAnalysisStart(SyntaxNode node)
    {
      var span = node.SyntaxTree.GetLineSpan(node.Span);
      return span.StartLinePosition.Line <= myStartAnalysisLine && myStartAnalysisLine <= span.EndLinePosition.Line;
    }

    SyntaxNode Trim(SyntaxNode node, BlockSyntax body, ArrowExpressionClauseSyntax expressionBody)
    {
      myLifetime.ThrowIfNotAlive();
      // A kept member is returned without visiting inside it, so its accessors and nested members
      // stay as written.
      if (HoldsAnalysisStart(node)) return node;
      var result = node;
      // The block body wins when present; a member with neither body, such as an abstract or
      // extern one or a bodiless auto-property accessor, comes back unchanged.
      if (body != null) result = result.ReplaceNode(body, ourThrowingBody.WithTriviaFrom(body));
      else if (expressionBody != null) result = result.ReplaceNode(expressionBody, ourThrowingExpressionBody.WithTriviaFrom(expressionBody));
      return result;
    }

    public override SyntaxNode VisitMethodDeclaration(MethodDeclarationSyntax node) => Trim(node, node.Body, node.ExpressionBody);
    public override SyntaxNode VisitConstructorDeclaration(ConstructorDeclarationSyntax node) => Trim(node, node.Body, node.ExpressionBody);
    public override SyntaxNode VisitDestructorDeclaration(DestructorDeclarationSyntax node) => Trim(node, node.Body, node.ExpressionBody);
    public override SyntaxNode VisitOperatorDeclaration(OperatorDeclarationSyntax node) => Trim(node, node.Body, node.ExpressionBody);
    public override SyntaxNode VisitConversionOperatorDeclaration(ConversionOperatorDeclarationSyntax node) => Trim(node, node.Body, node.ExpressionBody);
    public override SyntaxNode VisitAccessorDeclaration(AccessorDeclarationSyntax node) => Trim(node, node.Body, node.ExpressionBody);

    /// <summary>
    /// A property with an accessor list goes to the base rewriter, which visits each accessor on
    /// its own, so only the accessor holding the start line keeps its body.
    /// </summary>
    public override SyntaxNode VisitPropertyDeclaration(PropertyDeclarationSyntax node) =>
      node.ExpressionBody != null ? Trim(node, null, node.ExpressionBody) : base.VisitPropertyDeclaration(node);

    public override SyntaxNode VisitIndexerDeclaration(IndexerDeclarationSyntax node) =>
      node.ExpressionBody != null ? Trim(node, null, node.ExpressionBody) : base.VisitIndexerDeclaration(node);
  }
}
