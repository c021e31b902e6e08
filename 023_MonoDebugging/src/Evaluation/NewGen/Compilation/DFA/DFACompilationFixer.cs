/*
 * Repairs a C# syntax tree so a DFA evaluation can compile. TryFix takes the diagnostics with
 * codes 234 or 246, walks the one tree they all point into, drops each using directive that the
 * IsInside check matches with one of them, and tags the first token at the remapped line and
 * column. FixExternalClassExceptionIfNeeded separately adds a tree declaring IsExternalInit when
 * error 518 names that type.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util.Logging;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Mono.Debugging.Backend.DFA;
namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA;

public class DFACompilationFixer : CSharpSyntaxRewriter
{
    /// <summary>
    /// Only the 234/246 diagnostics; each using directive is checked against these.
    /// </summary>
    private readonly ICollection<Diagnostic> myD246_234;
    private readonly JetBrains.Util.ILogger myLogger;
    public const string AnnotationKey = "DFACompilationFixerСurrentNode";
    public const string AnnotationValue = "DFACompilationFixerСurrentNode";
    public const int Error246 = 246;
    public const int Error234 = 234;
    public const int Error29 = 29;
    public const int Error1503 = 1503;
    public const int Error165 = 165;
    private const int Error518 = 518;
    /// <summary>
    /// Set once any using directive is removed; TryFix returns it.
    /// </summary>
    private bool myIsFixed;
    private readonly TypeRepresentationInfoForDFA myInfoForDfa;
    /// <summary>
    /// Latches after the first match, so at most one token receives the annotation.
    /// </summary>
    private bool myNodeOrTokenFound;

    public static bool TryFix(ICollection<Diagnostic> d, TypeRepresentationInfoForDFA infoForDfa, out SyntaxNode root)
    {
        var tFixer = new DFACompilationFixer(
            d.Where(x => x.Code is Error234 or Error246).ToArray(),
            infoForDfa,
            Logger.GetLogger<DFACompilationFixer>()
        );

        // Single throws unless every diagnostic shares exactly one source tree.
        var tree = d.GroupBy(x => x.Location.SourceTree).Single().Key;
        root = tFixer.Visit(tree?.GetRoot()) ?? throw new System.NullReferenceException("Not null source tree is expected here");
        return tFixer.myIsFixed;
    }
    
    /// <summary>
    /// Passing false skips structured trivia, so only real syntax is rewritten.
    /// </summary>
    public DFACompilationFixer(ICollection<Diagnostic> d246_234, TypeRepresentationInfoForDFA infoForDfa, JetBrains.Util.ILogger logger) : base(false)
    {
        myD246_234 = d246_234;
        myInfoForDfa = infoForDfa;
        myLogger = logger;
    }

    public override SyntaxNode? VisitUsingDirective(UsingDirectiveSyntax node)
    {
        if (!myD246_234.Any(x => x.Location.IsInside(node.Location)))
            return base.VisitUsingDirective(node);
        myIsFixed = true;
        // Returning null removes the directive from the rewritten compilation unit.
        return null;
    }

    public override SyntaxToken VisitToken(SyntaxToken token)
    {
        // Line and character are zero-based, so RemappedLine and RemappedColumn must be too.
        var pos = token.GetLocation().GetLineSpan().StartLinePosition;
        if (!myNodeOrTokenFound 
            && pos.Line == myInfoForDfa.RemappedLine 
            && pos.Character == myInfoForDfa.RemappedColumn)
        {
            var tWasFound = myNodeOrTokenFound;
            myNodeOrTokenFound = true;
            var tVisitToken = base.VisitToken(token);
            // The annotation lets the same token be found in the rewritten tree by AnnotationKey.
            return tWasFound ? tVisitToken : tVisitToken.WithAdditionalAnnotations(new SyntaxAnnotation(AnnotationKey, AnnotationValue));
        }

        return base.VisitToken(token);
    }
    
    public static bool FixExternalClassExceptionIfNeeded(IEnumerable<Diagnostic> diagnostics, IList<SyntaxTree> trees)
    {
        bool IsExternalInitClassMissingDiagnostic(Diagnostic d) => 
            d.Code == Error518 
            && d.Arguments.Count == 1 
            && d.Arguments.Single() is string s 
            && s == "System.Runtime.CompilerServices.IsExternalInit";

        if (!diagnostics.Any(IsExternalInitClassMissingDiagnostic))
            return false;

        // The caller's list is changed in place.
        trees.Add(DFARoslynTypeCompilerUtils.GetExternalInitClassSyntaxTree());
        return true;
    }
}
