// Stands in for the coverage engine's collector of the declarations of open documents; the C# syntax tree comes from Roslyn in place of the IDE's code model.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.DocumentModel;
using JetBrains.dotCover.Workspace.Contract.SourceCodeMapping;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace JetBrains.dotCover.EntryPoints.Legacy.PsiBasedSourceCodeInfo.Model.Interface;

[SolutionComponent]
public class PsiDeclarationsInfoCollector : IPsiDeclarationsInfoCollector
{
  public ISource<IDocument> DeclarationsInfoChanged { get; } = new Signal<IDocument>();

  /// <summary>
  /// Does nothing in this stub, and DeclarationsInfoChanged never fires here; each
  /// GetDeclarationsInfo call parses the document text afresh instead of the collector staying
  /// active for the usage lifetime.
  /// </summary>
  public void AddUsage(Lifetime lifetime)
  {
  }

  /// <summary>Methods, constructors, properties and their accessors, each under its type's full name.</summary>
  public IEnumerable<PsiDeclarationInfo> GetDeclarationsInfo(IDocument document)
  {
    var root = CSharpSyntaxTree.ParseText(document.Buffer.GetText()).GetRoot();
    foreach (var member in root.DescendantNodes().Where(n => n is BaseMethodDeclarationSyntax or BasePropertyDeclarationSyntax or AccessorDeclarationSyntax))
    {
      var type = member.Ancestors().OfType<BaseTypeDeclarationSyntax>().FirstOrDefault();
      if (type == null) continue;
      var typeName = string.Join(".", type.AncestorsAndSelf().Reverse().Select(Name).Where(n => n != null));
      var name = member is AccessorDeclarationSyntax ? member.Parent!.Parent!.ChildTokens().FirstOrDefault(t => t.IsKind(SyntaxKind.IdentifierToken)) : member.ChildTokens().FirstOrDefault(t => t.IsKind(SyntaxKind.IdentifierToken));
      var memberName = member is ConstructorDeclarationSyntax ? ".ctor" : name.ValueText;
      TextRange? nameRange = name.Span.IsEmpty ? null : new TextRange(name.SpanStart, name.Span.End);
      yield return new PsiDeclarationInfo(memberName, nameRange, member is AccessorDeclarationSyntax, new SourceCodeInfo(typeName, memberName));
    }
  }

  private static string? Name(SyntaxNode node) => node switch
  {
    BaseNamespaceDeclarationSyntax ns => ns.Name.ToString(),
    BaseTypeDeclarationSyntax type => type.Identifier.ValueText,
    _ => null
  };
}
