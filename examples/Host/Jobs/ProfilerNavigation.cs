// Job 3 of profiler-ide: plays the IDE's code model over Roslyn (declared elements, syntax nodes, the type index, the editor's
// navigation) and a converted snapshot of the compiled program (its namespace tree and call tree), then locates a method of the
// solution in the snapshot and goes from snapshot functions back to the source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.StdApplicationUI.StatusBars;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.Features.NamespaceTree;
using JetBrains.DotTrace.Features.Remoting.Interfaces;
using JetBrains.DotTrace.Ide.Core.Common.Actions.Navigation;
using JetBrains.DotTrace.Ide.Core.Common.SnapshotComponents.Psi;
using JetBrains.DotTrace.DataStructures.CallTree.Actions;
using JetBrains.DotTrace.Ide.Rider.ShellComponents;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.ReSharper.Feature.Services.Navigation;
using JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Psi.Tree;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Host.Jobs
{
  public static class ProfilerNavigation
  {
    public const string Source = @"namespace App
{
  public class Program
  {
    public static void Main() { Run(1); Run(""a""); System.Func<int, int> twice = x => x * 2; twice(Count); }
    static void Run(int x) { }
    static void Run(string s) { Print(s); }
    static void Print(string s) { }
    static int Count => 2;
  }
}";

    // What the profiler recorded of the program: its functions, with the compiler's names.
    public static readonly string[] SnapshotFunctions =
      { "App.Program.Main", "App.Program.Run", "App.Program.Run", "App.Program.get_Count", "App.Program.Print", "App.Program+<>c.<Main>b__0_0", "System.Console.WriteLine" };

    /// <summary>Locates the members at the given carets in the snapshot, then goes to source from each snapshot function.</summary>
    public static void Run(ComponentContainer shell, HostSolution solution, string folder)
    {
      // The code model reads its text from this path, and the file name shown in the editor output
      // comes from it, so Source has to be written to disk first.
      var sourcePath = Path.Combine(folder, "Program.cs");
      File.WriteAllText(sourcePath, Source);
      var codeModel = new RoslynCodeModel(sourcePath);
      // The code model is registered as a component of the solution, so the solution holds both
      // the type index and the editor navigation that the navigation code uses.
      solution.Register(codeModel);
      var callTree = new CallTree();
      // The snapshot container has the solution as its parent and lives as long as the solution.
      // The call tree, status bar and main window are registered as instances.
      // ToSourceCodeNavigationService is registered as a type, so the container creates it.
      var snapshot = new ComponentContainer(solution.Lifetime, solution)
        .Register(new SnapshotNamespaceTree(SnapshotFunctions)).Register(callTree).Register(new StatusBar())
        .Register(new MainWindow()).Register(new[] { typeof(ToSourceCodeNavigationService) });
      // The tracker gets a constant provider that holds a successful build of the snapshot
      // container, so the actions below treat that container as the active snapshot.
      shell.GetComponent<IActiveSnapshotComponentTracker>().SetContainer(DataProviders.CreateConst(ContainerBuildResult.Success(snapshot)));

      // Each caret string occurs once in Source: the Print method, the lambda body, the Count
      // property and the Run(int) overload. The lambda is compiled to <>c.<Main>b__0_0 and the
      // property to get_Count, and Run has two functions in the snapshot.
      foreach (var caret in new[] { "Print(string", "x * 2", "Count =>", "Run(int" })
      {
        // NodeAt gives the parent of the token at the caret. At "Print(string" that is the method
        // declaration. At "x * 2" it is only the identifier node inside the lambda.
        var context = new DictionaryDataContext().With(ProjectModelDataConstants.SOLUTION, (ISolution) solution)
          .With(ContextNavigationUtil.SELECTED_TREE_NODE, codeModel.NodeAt(Source.IndexOf(caret, StringComparison.Ordinal)));
        // Selected is cleared so that a caret the action does not resolve prints "nothing" rather
        // than the previous caret's selection.
        callTree.Selected = null;
        var menus = shell.GetComponent<JetPopupMenus>();
        // A menu counts as shown by this action only if Shown refers to a different object after
        // Execute than before.
        var shown = menus.Shown;
        new LocateInSnapshotAction().Execute(context, null);
        var menu = menus.Shown != shown ? menus.Shown : null;
        // Function ids are one-based positions in SnapshotFunctions. For example, id 2 prints
        // "App.Program.Run".
        Console.Write($"Locate in snapshot at '{caret}': call tree selects {(callTree.Selected is { } fuid ? SnapshotFunctions[fuid.Id - 1] + " " + fuid : "nothing")}");
        // A menu with a single item is reported only through the selection above, and nothing is
        // picked from it.
        if (menu != null && menu.ItemKeys.Count > 1)
        {
          // The user picks the first function the menu offers.
          Console.Write($"; menu offers {menu.ItemKeys.Count} functions, the first picked");
          // Firing ItemClicked with the first key stands in for the user's click, and the call
          // tree's new selection is printed after it.
          menu.ItemClicked.Fire(menu.ItemKeys[0]);
          Console.Write($": call tree selects {callTree.Selected}");
        }
        Console.WriteLine();
      }

      // Enter on each function of the snapshot's call tree.
      var jumpToSource = shell.GetComponent<RiderDoubleClickAndEnterLogic>();
      // The ids run from 1 to 7, one for each entry of SnapshotFunctions.
      for (var id = 1UL; id <= (ulong) SnapshotFunctions.Length; id++)
      {
        var selection = new CurrentSelection(new FunctionUIDm(id));
        // Availability is printed before Execute, on the same line as what Execute prints.
        Console.Write($"{jumpToSource.GetActionText()} from {SnapshotFunctions[id - 1]} (available: {jumpToSource.Available(selection)}): ");
        var menus = shell.GetComponent<JetPopupMenus>();
        var shown = menus.Shown;
        jumpToSource.Execute(new DictionaryDataContext().With(CallTreeSelectionEx.Selection, selection));
        // A new popup means no source was found, for example for System.Console.WriteLine, which
        // has no type in the source. Otherwise ExecuteCandidates has already written the editor
        // result on this line.
        Console.WriteLine(menus.Shown != shown ? "popup: no source found" : "");
      }
    }

    /// <summary>The converted snapshot's call tree: remembers the function it selects.</summary>
    public sealed class CallTree : ICallTreeCommandsExecutor
    {
      /// <summary>
      /// Null means the call tree has no selection.
      /// </summary>
      public FunctionUIDm? Selected { get; set; }

      /// <summary>
      /// Navigate only records the function. Nothing else in the call tree changes.
      /// </summary>
      public void Navigate(FunctionUIDm fuid) => Selected = fuid;
    }

    private sealed class StatusBar : IStatusBar
    {
      public void ClearText() { }

      /// <summary>
      /// The text is written without a line break, so it joins the current output line.
      /// </summary>
      public void SetText(string text, bool important) => Console.Write($"status bar '{text}'");
    }

    private sealed class MainWindow : IMainWindowPopupWindowContext
    {
      /// <summary>
      /// The factory ignores its argument and always returns "main window".
      /// </summary>
      public PopupWindowContextSource Source { get; } = new(_ => "main window");
    }
  }

  /// <summary>The IDE's code model of one C# file, over Roslyn: its declared elements, syntax nodes, type index and editor.</summary>
  public sealed class RoslynCodeModel : ISymbolScope, IDeclaredElementNavigationService
  {
    /// <summary>
    /// The tree, the compilation and its semantic model are built once in the constructor. Every
    /// node and element of this model queries them.
    /// </summary>
    private readonly SyntaxTree myTree;
    private readonly SemanticModel myModel;
    private readonly CSharpCompilation myCompilation;

    public RoslynCodeModel(string path)
    {
      // The path is passed so that the tree's FilePath is set, which ExecuteCandidates prints.
      myTree = CSharpSyntaxTree.ParseText(File.ReadAllText(path), path: path);
      // The only reference is the assembly that contains object, so symbols resolve only against
      // the source and the core library.
      myCompilation = CSharpCompilation.Create("App", new[] { myTree }, new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) });
      myModel = myCompilation.GetSemanticModel(myTree);
    }

    /// <summary>
    /// FindToken returns the token at the offset, and its parent is the innermost node around it.
    /// Offset -1, from a caret string missing in Source, is not handled.
    /// </summary>
    public ITreeNode NodeAt(int offset) => ToNode(myTree.GetRoot().FindToken(offset).Parent!)!;

    /// <summary>
    /// The kind of the syntax node picks the wrapper. Methods, constructors, operators and
    /// accessors all become function declarations. Only a null input, such as the root's parent,
    /// gives null.
    /// </summary>
    private Node? ToNode(SyntaxNode? syntax) => syntax switch
    {
      null => null,
      BaseMethodDeclarationSyntax or AccessorDeclarationSyntax => new FunctionDeclaration(this, syntax),
      PropertyDeclarationSyntax => new PropertyDeclaration(this, syntax),
      LambdaExpressionSyntax => new LambdaExpression(this, syntax),
      _ => new Node(this, syntax)
    };

    /// <summary>
    /// The anonymous-function case has to come before the general method case, because lambdas are
    /// method symbols too. Fields, locals, parameters and namespaces map to null.
    /// </summary>
    private static IDeclaredElement? ToElement(ISymbol? symbol) => symbol switch
    {
      IMethodSymbol { MethodKind: MethodKind.AnonymousFunction } lambda => new Lambda(lambda),
      IMethodSymbol method => new Function(method),
      IPropertySymbol property => new Property(property),
      INamedTypeSymbol type => new TypeElement(type),
      _ => null
    };

    /// <summary>
    /// Nested types are joined with "+", as in "App.Program+C". MetadataName keeps the generic
    /// arity suffix, such as "`1", so the result matches the runtime name.
    /// </summary>
    private static string ClrName(INamedTypeSymbol type) =>
      type.ContainingType != null ? ClrName(type.ContainingType) + "+" + type.MetadataName
      : type.ContainingNamespace.IsGlobalNamespace ? type.MetadataName : type.ContainingNamespace.ToDisplayString() + "." + type.MetadataName;

    /// <summary>
    /// At most one type is returned, and only if it is declared in source. "System.Console"
    /// resolves from the core library but has no source location, so the result is empty.
    /// </summary>
    public IEnumerable<ITypeElement> GetTypeElementsByCLRName(string clrName) =>
      myCompilation.GetTypeByMetadataName(clrName) is { } type && type.Locations.Any(l => l.IsInSource) ? new[] { new TypeElement(type) } : Array.Empty<ITypeElement>();

    /// <summary>
    /// Every candidate has to be an Element of this model, or the Cast fails.
    /// </summary>
    public void ExecuteCandidates(IEnumerable<IDeclaredElement> candidates, PopupWindowContextSource windowContext, bool transferFocus)
    {
      var places = candidates.Cast<Element>().Select(c => $"{c.Symbol.ToDisplayString()} at {Path.GetFileName(myTree.FilePath)}:{c.Symbol.Locations[0].GetLineSpan().StartLinePosition.Line + 1}").ToList();
      // One candidate opens directly. Several, or none, are printed as an offered list.
      Console.Write(places.Count == 1 ? $"editor opens {places[0]}" : $"editor offers [{string.Join("; ", places)}]");
    }

    /// <summary>
    /// Wrappers are created fresh on every call, so two calls for the same syntax give different
    /// objects.
    /// </summary>
    private class Node : ITreeNode
    {
      protected readonly RoslynCodeModel Model;
      protected readonly SyntaxNode Syntax;

      public Node(RoslynCodeModel model, SyntaxNode syntax)
      {
        Model = model;
        Syntax = syntax;
      }

      /// <summary>
      /// The parent is rebuilt on each access, and the root's parent is null.
      /// </summary>
      public ITreeNode? Parent => Model.ToNode(Syntax.Parent);
      /// <summary>
      /// ToNode never returns null for a non-null child, so the null-forgiving cast holds.
      /// </summary>
      public IReadOnlyList<ITreeNode> Children() => Syntax.ChildNodes().Select(n => (ITreeNode) Model.ToNode(n)!).ToList();
      public PsiLanguageType Language => CSharpLanguage.Instance;
      public string GetText() => Syntax.ToString();
      /// <summary>
      /// SpanStart leaves out leading trivia, so the offset is where the node's first token starts.
      /// </summary>
      public TreeOffset GetTreeStartOffset() => new(Syntax.SpanStart);
      /// <summary>
      /// A lambda has its method symbol read through GetSymbolInfo. Other nodes use
      /// GetDeclaredSymbol, which gives null for anything that is not a declaration, so their
      /// DeclaredElement is null.
      /// </summary>
      public IDeclaredElement? DeclaredElement =>
        ToElement(Syntax is LambdaExpressionSyntax ? Model.myModel.GetSymbolInfo(Syntax).Symbol : Model.myModel.GetDeclaredSymbol(Syntax));
    }

    /// <summary>
    /// These classes add only marker interfaces, so type tests on a node can tell function,
    /// property and lambda nodes apart.
    /// </summary>
    private sealed class FunctionDeclaration(RoslynCodeModel model, SyntaxNode syntax) : Node(model, syntax), IFunctionDeclaration;
    private sealed class PropertyDeclaration(RoslynCodeModel model, SyntaxNode syntax) : Node(model, syntax), JetBrains.ReSharper.Psi.CSharp.Tree.IPropertyDeclaration;
    private sealed class LambdaExpression(RoslynCodeModel model, SyntaxNode syntax) : Node(model, syntax), JetBrains.ReSharper.Psi.CSharp.Tree.ILambdaExpression;

    private abstract class Element(ISymbol symbol) : IDeclaredElement
    {
      public ISymbol Symbol { get; } = symbol;
      /// <summary>
      /// MetadataName gives compiler names, such as "get_Count" for the getter and "Main" for Main,
      /// which match the last part of the snapshot's names.
      /// </summary>
      public string ShortName => Symbol.MetadataName;
      /// <summary>
      /// The enclosing type is wrapped anew on each call.
      /// </summary>
      public ITypeElement GetContainingType() => new TypeElement(Symbol.ContainingType);
      public override string ToString() => Symbol.ToDisplayString();
    }

    private sealed class TypeElement(INamedTypeSymbol type) : Element(type), ITypeElement
    {
      /// <summary>
      /// For Program this gives "App.Program".
      /// </summary>
      public string ClrName => RoslynCodeModel.ClrName(type);
      /// <summary>
      /// Members that ToElement maps to null, such as fields, are dropped by OfType. The getter
      /// get_Count is kept as a Function, next to the Count property.
      /// </summary>
      public IEnumerable<ITypeMember> GetMembers() => type.GetMembers().Select(ToElement).OfType<ITypeMember>();
    }

    private sealed class Function(IMethodSymbol method) : Element(method), IFunction
    {
      public bool IsAbstract => method.IsAbstract;
    }

    private sealed class Property(IPropertySymbol property) : Element(property), IProperty;

    private sealed class Lambda(IMethodSymbol lambda) : Element(lambda), IAnonymousMethod
    {
      /// <summary>
      /// For a lambda inside a property accessor, the accessor's associated property is returned
      /// instead of the accessor. For the lambda in Main, Main itself is returned.
      /// </summary>
      public ITypeMember GetContainingTypeMember() =>
        (ITypeMember) RoslynCodeModel.ToElement(lambda.ContainingSymbol is IMethodSymbol { AssociatedSymbol: IPropertySymbol p } ? p : lambda.ContainingSymbol)!;
    }
  }
}
