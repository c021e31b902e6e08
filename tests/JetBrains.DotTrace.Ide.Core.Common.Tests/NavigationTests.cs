/*
 * Tests both directions of navigation between source methods and the active snapshot's call tree.
 * The test class registers itself as several services: it provides feature parts, resolves type
 * names, records method and function navigations, and ignores status-bar text. OpenSnapshot makes
 * a container with a namespace tree of function names the active snapshot. LocateInSnapshotAction
 * then maps the method at the caret to a function id, and the double-click logic maps a selected
 * id back to a method through ISymbolScope. mySelected and myOpened keep the results.
 */
using System.Collections.Generic;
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
using JetBrains.DotTrace.DataStructures.CallTree.Actions;
using JetBrains.DotTrace.Features.NamespaceTree;
using JetBrains.DotTrace.Features.Remoting.Interfaces;
using JetBrains.DotTrace.Ide.Core.Common.Actions.Navigation;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Navigation;
using JetBrains.DotTrace.Ide.Core.Common.SnapshotComponents.Psi;
using JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Navigation;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.ReSharper.Feature.Services.Navigation;
using JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

// Job 3: from a method at the caret to its function in the active snapshot's call tree, and from a snapshot function to its method.
[Collection("Shell.Instance")]
public class NavigationTests : System.IDisposable, IFeaturePartsContainer, ISymbolScope, IDeclaredElementNavigationService, ICallTreeCommandsExecutor, IStatusBar, IMainWindowPopupWindowContext
{
  private readonly ProfilerIde myIde = new();
  private readonly HostSolution mySolution;
  private readonly FakeType myProgram = new();
  /// <summary>
  /// Stays null until the call tree is asked to navigate, so a null here means no function was
  /// selected.
  /// </summary>
  private FunctionUIDm? mySelected;
  /// <summary>
  /// Collects every candidate handed to the navigation service, in order.
  /// </summary>
  private readonly List<IDeclaredElement> myOpened = new();

  public NavigationTests()
  {
    // The test object and the two provider types are registered before Start, so the started shell
    // can resolve them.
    myIde.Shell.Register(this).Register(new[] { typeof(NavigateToSnapshotProvider), typeof(SnapshotContextSearch) });
    myIde.Start();
    // Sets the global shell, which is why the class is in the Shell.Instance collection.
    ReSharper.Resources.Shell.Shell.Instance = myIde.Shell;
    mySolution = myIde.OpenSolution();
    mySolution.Register(new[] { typeof(FunctionViewer) });
  }

  private void OpenSnapshot(params string[] functions)
  {
    // The snapshot container sits under the solution's lifetime. The test object is registered
    // there too, so call-tree navigation from the snapshot reaches Navigate below.
    var snapshot = new ComponentContainer(mySolution.Lifetime, mySolution).Register(new SnapshotNamespaceTree(functions)).Register(this)
      .Register(new[] { typeof(ToSourceCodeNavigationService) });
    // From here the tracker reports a built snapshot, which lets LocateInSnapshotAction turn on.
    myIde.Shell.GetComponent<IActiveSnapshotComponentTracker>().SetContainer(DataProviders.CreateConst(ContainerBuildResult.Success(snapshot)));

  }

  /// <summary>
  /// Builds a caret context with the solution and a declaration of the method as the selected tree
  /// node.
  /// </summary>
  private IDataContext Caret(FakeMethod method) => new DictionaryDataContext().With(ProjectModelDataConstants.SOLUTION, (ISolution) mySolution)
    .With(ContextNavigationUtil.SELECTED_TREE_NODE, new FakeDeclaration(method));

  [Fact]
  public void LocatingAMethodSelectsItsSnapshotFunctionAndGoingToSourceOpensTheFunctionsMethod()
  {
    OpenSnapshot("App.Program.Main", "App.Program.Print", "App.Program.get_Count");
    var print = myProgram.Add(new FakeMethod("Print", myProgram));
    var main = myProgram.Add(new FakeMethod("Main", myProgram));

    new LocateInSnapshotAction().Execute(Caret(print), null);
    // Print is the second of the three names, and it gets id 2.
    Assert.Equal(2UL, mySelected?.Id);

    // Selecting id 1 leads back to the first name, Main, which resolves through the type's members
    // to the method object added above.
    myIde.Shell.GetComponent<Rider.ShellComponents.RiderDoubleClickAndEnterLogic>()
      .Execute(new DictionaryDataContext().With(CallTreeSelectionEx.Selection, new CurrentSelection(new FunctionUIDm(1))));
    Assert.Same(main, myOpened.Single());
  }

  [Fact]
  public void WithoutAnActiveSnapshotTheActionIsOffAndAnAbstractMethodGetsAMessageInsteadOfANavigation()
  {
    var print = Caret(myProgram.Add(new FakeMethod("Print", myProgram)));
    // Without an active snapshot, Update returns false even though a method is at the caret.
    Assert.False(new LocateInSnapshotAction().Update(print, null, null));
    OpenSnapshot("App.Program.Print", "App.Program.Run");
    Assert.True(new LocateInSnapshotAction().Update(print, null, null));

    // The snapshot lists App.Program.Run, but for the abstract Run the action shows a popup with a
    // no-items banner instead of navigating.
    new LocateInSnapshotAction().Execute(Caret(myProgram.Add(new FakeMethod("Run", myProgram, isAbstract: true))), null);

    Assert.NotNull(myIde.Shell.GetComponent<JetPopupMenus>().Shown?.NoItemsBanner);
    Assert.Null(mySelected);
  }

  public void Dispose() => myIde.Dispose();

  IEnumerable<T> IFeaturePartsContainer.GetFeatureParts<T>() => myIde.Shell.GetComponents<T>();
  /// <summary>
  /// Only the name App.Program resolves, to myProgram. Every other name gives no types.
  /// </summary>
  IEnumerable<ITypeElement> ISymbolScope.GetTypeElementsByCLRName(string clrName) => clrName == myProgram.ClrName ? new[] { myProgram } : new ITypeElement[0];
  /// <summary>
  /// Records the candidates instead of opening them.
  /// </summary>
  void IDeclaredElementNavigationService.ExecuteCandidates(IEnumerable<IDeclaredElement> candidates, PopupWindowContextSource windowContext, bool transferFocus) => myOpened.AddRange(candidates);
  void ICallTreeCommandsExecutor.Navigate(FunctionUIDm fuid) => mySelected = fuid;
  void IStatusBar.ClearText() { }
  void IStatusBar.SetText(string text, bool important) { }
  PopupWindowContextSource IMainWindowPopupWindowContext.Source => null;

  /// <summary>
  /// A type whose members are kept in the order they were added. Add returns its argument so a test
  /// can keep the method it added.
  /// </summary>
  private sealed class FakeType : ITypeElement
  {
    private readonly List<ITypeMember> myMembers = new();
    public string ShortName => "Program";
    public string ClrName => "App.Program";
    public IEnumerable<ITypeMember> GetMembers() => myMembers;
    public T Add<T>(T member) where T : ITypeMember { myMembers.Add(member); return member; }
  }

  private sealed class FakeMethod(string name, ITypeElement type, bool isAbstract = false) : IFunction
  {
    public string ShortName => name;
    public bool IsAbstract => isAbstract;
    public ITypeElement GetContainingType() => type;
  }

  /// <summary>
  /// A declaration with no parent or children, in C#, whose text is the element's short name and
  /// which starts at offset 0.
  /// </summary>
  private sealed class FakeDeclaration(IDeclaredElement element) : IFunctionDeclaration
  {
    public IDeclaredElement DeclaredElement => element;
    public ITreeNode Parent => null;
    public IReadOnlyList<ITreeNode> Children() => new ITreeNode[0];
    public PsiLanguageType Language => ReSharper.Psi.CSharp.CSharpLanguage.Instance;
    public string GetText() => element.ShortName;
    public TreeOffset GetTreeStartOffset() => new(0);
  }
}
