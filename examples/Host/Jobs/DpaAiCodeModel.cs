// Plays the IDE's C# code model for the dpa-ai job over Roslyn: the solution's .cs files as project files with syntax trees
// (every token and trivia a leaf, so offsets are the document's), their declarations, closures and resolved references.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Application.Changes;
using JetBrains.DocumentModel;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Psi.CSharp.DeclaredElements;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.Resolve;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Host.Jobs
{
  public sealed class DpaAiCodeModel
  {
    /// <summary>
    /// Each syntax node Build turned into an element, keyed by that node; tokens and trivia are not
    /// recorded, only their parent nodes.
    /// </summary>
    private readonly Dictionary<SyntaxNode, TreeElement> myNodes = new();
    /// <summary>
    /// One semantic model per tree, shared by every node of that tree through Node.Semantic.
    /// </summary>
    private readonly Dictionary<SyntaxTree, SemanticModel> myModels = new();

    /// <summary>Parses every .cs file of the folder into one compilation and gives each its tree.</summary>
    public DpaAiCodeModel(string folder)
    {
      // Sorting the full paths fixes the file order whatever order the directory listing returns,
      // so the first match in a later search is the same on each run.
      Files = Directory.GetFiles(folder, "*.cs", SearchOption.AllDirectories).OrderBy(p => p).Select(p => new SourceFile(Path.GetFullPath(p))).ToList();
      // The text comes from each file's document and the tree carries the full path, so Roslyn
      // locations report the same path as the source file.
      var trees = Files.ToDictionary(f => f, f => CSharpSyntaxTree.ParseText(f.Document.GetText(), path: f.Location.FullPath));
      // The only references are the assemblies of object and Enumerable, plus System.Runtime.dll
      // when the runtime folder has it; names from any other assembly stay unresolved.
      var compilation = Compilation = CSharpCompilation.Create("Solution", trees.Values,
        new[] { typeof(object), typeof(Enumerable) }.Select(t => MetadataReference.CreateFromFile(t.Assembly.Location))
          .Concat(Directory.GetFiles(Path.GetDirectoryName(typeof(object).Assembly.Location)!, "System.Runtime.dll").Select(p => MetadataReference.CreateFromFile(p))));
      foreach (var (file, tree) in trees)
      {
        // Node.Semantic looks this entry up by tree, so every tree needs its model here.
        myModels[tree] = compilation.GetSemanticModel(tree);
        // SourceFile on the root is what GetSourceFile() finds from any node below, which
        // GetNameRange needs for its document.
        var root = new FileElement(CSharpLanguage.Instance, null) { SourceFile = file };
        // The compilation unit gets no element of its own: its children, end-of-file token
        // included, hang directly under the file root.
        foreach (var child in tree.GetRoot().ChildNodesAndTokens()) root.AddChild(Build(child));
        file.PsiStorage.PrimaryFile = root;
      }
    }

    public IReadOnlyList<SourceFile> Files { get; }

    /// <summary>The folder's code as Roslyn compiled it.</summary>
    public CSharpCompilation Compilation { get; }

    /// <summary>The type's runtime name: namespace, containing types joined by '+', metadata names.</summary>
    public static string ClrName(INamedTypeSymbol type) => type.ContainingType != null ? ClrName(type.ContainingType) + "+" + type.MetadataName
      : type.ContainingNamespace.IsGlobalNamespace ? type.MetadataName : type.ContainingNamespace.ToDisplayString() + "." + type.MetadataName;

    /// <summary>
    /// Recursively mirrors a node or token; a token becomes a composite holding one leaf per
    /// leading trivia, then the token text, then one leaf per trailing trivia, so the leaves
    /// concatenate back to the full text. Example: " x\n" gives leaves " ", "x", "\n".
    /// </summary>
    private TreeElement Build(SyntaxNodeOrToken item)
    {
      if (item.IsToken)
      {
        var token = item.AsToken();
        var leaf = new CompositeElement(CSharpLanguage.Instance);
        foreach (var trivia in token.LeadingTrivia) leaf.AddChild(new LeafElement(CSharpLanguage.Instance, trivia.ToFullString()));
        var tokenLeaf = new LeafElement(CSharpLanguage.Instance, token.Text);
        leaf.AddChild(tokenLeaf);
        foreach (var trivia in token.TrailingTrivia) leaf.AddChild(new LeafElement(CSharpLanguage.Instance, trivia.ToFullString()));
        return leaf;
      }
      var syntax = item.AsNode()!;
      // Constructors and other method-like declarations fall under BaseMethodDeclarationSyntax and
      // become plain Declarations; every identifier or generic name becomes a reference, whether
      // or not it resolves.
      TreeElement node = syntax switch
      {
        BaseTypeDeclarationSyntax => new TypeDeclaration(this, syntax),
        BaseMethodDeclarationSyntax or BasePropertyDeclarationSyntax or VariableDeclaratorSyntax or ParameterSyntax => new Declaration(this, syntax),
        LocalFunctionStatementSyntax => new LocalFunctionDeclaration(this, syntax),
        AnonymousFunctionExpressionSyntax => new Closure(this, syntax),
        BlockSyntax => new Scope(this, syntax),
        ThisExpressionSyntax => new ThisExpression(this, syntax),
        BaseExpressionSyntax => new BaseExpression(this, syntax),
        IdentifierNameSyntax or GenericNameSyntax => new ReferenceExpression(this, syntax),
        _ => new Node(this, syntax)
      };
      myNodes[syntax] = node;
      // The cast holds because every class the switch can create derives from Node, a
      // CompositeElement.
      foreach (var child in syntax.ChildNodesAndTokens()) ((CompositeElement)node).AddChild(Build(child));
      return node;
    }

    /// <summary>
    /// The local-function case must come before the general method case, since local functions are
    /// method symbols too. Namespaces, labels and other symbols give null, and each call makes a
    /// new wrapper.
    /// </summary>
    private IDeclaredElement? ToElement(ISymbol? symbol) => symbol switch
    {
      ILocalSymbol local => new LocalVariable(this, local),
      IParameterSymbol parameter => new Parameter(this, parameter),
      IMethodSymbol { MethodKind: MethodKind.LocalFunction } function => new LocalFunction(this, function),
      IMethodSymbol method => new Method(this, method),
      INamedTypeSymbol type => new TypeElement(this, type),
      IFieldSymbol or IPropertySymbol or IEventSymbol => new Member(this, symbol),
      _ => null
    };

    /// <summary>
    /// Partial types yield several syntax references; syntax without a built element, and elements
    /// that are not declarations, are dropped.
    /// </summary>
    private IList<IDeclaration> DeclarationsOf(ISymbol symbol) =>
      symbol.DeclaringSyntaxReferences.Select(r => myNodes.GetValueOrDefault(r.GetSyntax())).OfType<IDeclaration>().ToList();

    /// <summary>A .cs file of the solution: its project file, source file and document.</summary>
    public sealed class SourceFile : IPsiSourceFileWithLocation, IProjectFile
    {
      /// <summary>
      /// Ties one path to its document, location and PSI storage, which the constructor fills with
      /// the built tree.
      /// </summary>
      public SourceFile(string path)
      {
        Document = new FileDocument(path);
        Location = VirtualFileSystemPath.Parse(path, InteractionContext.Local);
        PsiStorage = new PsiSourceFileStorage(this);
      }

      public VirtualFileSystemPath Location { get; }
      /// <summary>
      /// The file belongs to no project and no PSI module.
      /// </summary>
      public IProject? GetProject() => null;
      public IPsiModule? PsiModule => null;
      public IDocument Document { get; }
      public string Name => Path.GetFileName(Location.FullPath);
      public string DisplayName => Name;
      public bool IsValid() => true;
      public string GetPersistentID() => Location.FullPath;
      public ProjectFileType LanguageType => null!;
      public PsiLanguageType PrimaryPsiLanguage => CSharpLanguage.Instance;
      public IPsiSourceFileProperties? Properties => null;
      public IModuleReferenceResolveContext? ResolveContext => null;
      public IPsiSourceFileStorage PsiStorage { get; }
      public ModificationStamp? InMemoryModificationStamp => null;
      public ModificationStamp? ExternalModificationStamp => null;
      /// <summary>
      /// Read from disk on each access.
      /// </summary>
      public System.DateTime LastWriteTimeUtc => File.GetLastWriteTimeUtc(Location.FullPath);
    }

    /// <summary>
    /// Base of the elements built for syntax nodes; has no references unless a subclass overrides
    /// GetReferences.
    /// </summary>
    private class Node(DpaAiCodeModel model, SyntaxNode syntax) : CompositeElement(CSharpLanguage.Instance), ICSharpTreeNode
    {
      protected readonly DpaAiCodeModel Model = model;
      protected readonly SyntaxNode Syntax = syntax;
      protected SemanticModel Semantic => Model.myModels[Syntax.SyntaxTree];
      public virtual IEnumerable<IReference> GetReferences() => [];
    }

    private sealed class TypeDeclaration(DpaAiCodeModel model, SyntaxNode syntax) : Declaration(model, syntax), IClassLikeDeclaration
    {
      public ITreeNode? Body => null;
    }

    private class Declaration(DpaAiCodeModel model, SyntaxNode syntax) : Node(model, syntax), ICSharpDeclaration
    {
      /// <summary>
      /// Resolved again on each access; a variable declarator yields a field or a local depending
      /// on where it stands.
      /// </summary>
      public IDeclaredElement? DeclaredElement => Model.ToElement(Semantic.GetDeclaredSymbol(Syntax));

      public DocumentRange GetNameRange()
      {
        // Kinds not listed, such as indexers, operators or events, fall back to the first token,
        // which can be a modifier or an attribute bracket.
        var name = Syntax switch
        {
          MethodDeclarationSyntax m => m.Identifier, BaseTypeDeclarationSyntax t => t.Identifier, VariableDeclaratorSyntax v => v.Identifier,
          ParameterSyntax p => p.Identifier, ConstructorDeclarationSyntax c => c.Identifier, PropertyDeclarationSyntax p => p.Identifier, _ => Syntax.GetFirstToken()
        };
        // Spans exclude trivia and the leaves reproduce the text, so these are offsets into the
        // document.
        return new DocumentRange(this.GetSourceFile()!.Document, name.SpanStart, name.Span.End);
      }
    }

    private sealed class LocalFunctionDeclaration(DpaAiCodeModel model, SyntaxNode syntax) : Node(model, syntax), ILocalFunctionDeclaration, ILocalScope
    {
      public IDeclaredElement? DeclaredElement => Model.ToElement(Semantic.GetDeclaredSymbol(Syntax));
    }

    private sealed class Closure(DpaAiCodeModel model, SyntaxNode syntax) : Node(model, syntax), ICSharpClosure, ILocalScope;
    private sealed class Scope(DpaAiCodeModel model, SyntaxNode syntax) : Node(model, syntax), ILocalScope;
    private sealed class ThisExpression(DpaAiCodeModel model, SyntaxNode syntax) : Node(model, syntax), IThisExpression;
    private sealed class BaseExpression(DpaAiCodeModel model, SyntaxNode syntax) : Node(model, syntax), IBaseExpression;

    private sealed class ReferenceExpression(DpaAiCodeModel model, SyntaxNode syntax) : Node(model, syntax), IReferenceExpression, IReference
    {
      /// <summary>
      /// True only for the name after the dot: in a.b, b is qualified and a is not; a conditional
      /// ?.b is a member binding, so it is not.
      /// </summary>
      public bool IsQualified => Syntax.Parent is MemberAccessExpressionSyntax access && access.Name == Syntax;
      public IReference Reference => this;
      public override IEnumerable<IReference> GetReferences() => [this];
      /// <summary>
      /// Symbol is null when Roslyn finds only candidates or nothing, which resolves to a null
      /// element.
      /// </summary>
      public ResolveResultWithInfo Resolve() => new(Model.ToElement(Semantic.GetSymbolInfo(Syntax).Symbol));
    }

    /// <summary>
    /// Wraps a Roslyn symbol; name, staticness and declarations all come from it.
    /// </summary>
    private abstract class Element(DpaAiCodeModel model, ISymbol symbol) : IDeclaredElement
    {
      protected readonly DpaAiCodeModel Model = model;
      public ISymbol Symbol { get; } = symbol;
      public string ShortName => Symbol.Name;
      public IList<IDeclaration> GetDeclarations() => Model.DeclarationsOf(Symbol);
      public bool IsStatic => Symbol.IsStatic;
      public ITypeElement GetContainingType() => new TypeElement(Model, Symbol.ContainingType);
      public override string ToString() => Symbol.ToDisplayString();
    }

    private sealed class TypeElement(DpaAiCodeModel model, INamedTypeSymbol type) : Element(model, type), ITypeElement
    {
      /// <summary>
      /// Example: Inner nested in Outer&lt;T&gt; of namespace A.B gives "A.B.Outer`1+Inner", since
      /// metadata names carry the generic arity.
      /// </summary>
      public string ClrName => DpaAiCodeModel.ClrName(type);
      /// <summary>
      /// Members whose wrapper is not an ITypeMember, including those ToElement maps to null, are
      /// dropped.
      /// </summary>
      public IEnumerable<ITypeMember> GetMembers() => type.GetMembers().Select(Model.ToElement).OfType<ITypeMember>();
    }

    private sealed class Method(DpaAiCodeModel model, IMethodSymbol method) : Element(model, method), IMethod
    {
      public bool IsAbstract => method.IsAbstract;
    }

    private sealed class Member(DpaAiCodeModel model, ISymbol member) : Element(model, member), ITypeMember;

    private sealed class LocalFunction(DpaAiCodeModel model, IMethodSymbol function) : Element(model, function), ILocalFunction;

    private sealed class LocalVariable(DpaAiCodeModel model, ILocalSymbol local) : Element(model, local), ICSharpLocalVariable
    {
      public bool IsConstant => local.IsConst;
      /// <summary>
      /// Any ref kind other than None, including in and ref readonly, counts as REF.
      /// </summary>
      public ReferenceKind ReferenceKind => local.RefKind == RefKind.None ? ReferenceKind.VALUE : ReferenceKind.REF;
    }

    private sealed class Parameter(DpaAiCodeModel model, IParameterSymbol parameter) : Element(model, parameter), IParameter
    {
      /// <summary>
      /// Roslyn declares a primary constructor on the type declaration itself, so for class C(int
      /// x) the owner of x becomes a PrimaryConstructor; any other owner goes through ToElement and
      /// is null when its wrapper is not a parameters owner.
      /// </summary>
      public IParametersOwner? ContainingParametersOwner => parameter.ContainingSymbol switch
      {
        IMethodSymbol { MethodKind: MethodKind.Constructor } ctor when ctor.DeclaringSyntaxReferences.Any(r => r.GetSyntax() is TypeDeclarationSyntax) => new PrimaryConstructor(Model, ctor),
        var owner => Model.ToElement(owner) as IParametersOwner
      };
      /// <summary>
      /// out maps to OUTPUT; ref, in and ref readonly all map to REFERENCE.
      /// </summary>
      public ParameterKind Kind => parameter.RefKind switch { RefKind.None => ParameterKind.VALUE, RefKind.Out => ParameterKind.OUTPUT, _ => ParameterKind.REFERENCE };
    }

    private sealed class PrimaryConstructor(DpaAiCodeModel model, IMethodSymbol ctor) : Element(model, ctor), IPrimaryConstructor;
  }
}
