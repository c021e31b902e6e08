// Stands in for the coverage engine's snapshot, built from the per-line hits of a covered run: the coverage tree (assembly, namespace, type, method) with statement counts, quick search and navigation to code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.dotCover.Core.CoverageTree;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Filtering.Presenters.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.PresentationState.Model.Interface;
using JetBrains.dotCover.Workspace.Contract.CoverageAnalysis;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.SourceCodeMapping;
using JetBrains.dotCover.Workspace.Contract.CoverageTreeReverseCoverage;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.dotCover.Workspace;

public class CoverageSnapshot : ICoverageTreeStructureProvider, ICoverageDetailsProvider, ICoverageTreeQuickSearchPresenter, ICoverageNodesSelector,
  ICoverageTreeNavigationService, ISourceCodeToCoverageTreeMapper, ICoverageTreeReverseCoverageProvider, ISnapshotHighlightingState, ISnapshotPresentationState, IManualFilterFeaturePresenter, ITargetFrameworkFilterFeaturePresenter
{
  private readonly List<Node> myNodes = new();
  private string myQuery = "";

  /// <summary>
  /// Lines of assemblies matching an excluded mask (* and ? wildcards) are left out.
  /// </summary>
  public CoverageSnapshot(IEnumerable<LineHits> lines, IEnumerable<string> excludedAssemblyMasks)
  {
    var excluded = excludedAssemblyMasks.Select(m => new Regex("^" + Regex.Escape(m).Replace("\\*", ".*").Replace("\\?", ".") + "$")).ToList();
    var root = Add(null, "Root", "", CoverageNodeKind.Root);
    foreach (var line in lines.Where(l => !excluded.Any(r => r.IsMatch(l.Assembly))))
    {
      var dot = line.Type.LastIndexOf('.');
      var assembly = Child(root, line.Assembly, CoverageNodeKind.Assembly);
      var ns = dot < 0 ? assembly : Child(assembly, line.Type.Substring(0, dot), CoverageNodeKind.Namespace);
      var type = Child(ns, line.Type.Substring(dot + 1), CoverageNodeKind.Class);
      Child(type, line.Method, CoverageNodeKind.Method).Lines.Add(line);
    }
  }

  public IReadOnlyList<LineHits> Lines => myNodes[0].AllLines().ToList();

  /// <summary>
  /// The statements of a document: each of its lines with its method's node.
  /// </summary>
  public IEnumerable<(CoverageNodeId MethodNodeId, LineHits Line)> StatementsOf(IDocument document) =>
    myNodes.SelectMany(n => n.Lines.Where(l => l.IsIn(document)).Select(l => (n.Id, l)));

  /// <summary>
  /// Where the last navigation to code went: file and line.
  /// </summary>
  public string? LastNavigation { get; private set; }

  public ISimpleSignal StructureChanged { get; } = new SimpleSignal("StructureChanged");

  public ISimpleSignal DetailsChanged { get; } = new SimpleSignal("DetailsChanged");

  public ISource<CoverageNodeId> SelectCoverageNodeRequested { get; } = new Collections.Viewable.Signal<CoverageNodeId>();

  public IProperty<bool> HighlightingEnabled { get; } = new Property<bool>("HighlightingEnabled", true);

  public IProperty<bool> FlattenNamespaces { get; } = new Property<bool>("FlattenNamespaces", false);

  public ISimpleSignal ExcludedNodesChanged { get; } = new SimpleSignal("ExcludedNodesChanged");

  public bool HasManuallyExcludedNodes => false;

  public IProperty<string> Text { get; } = new Property<string>("Text", "All frameworks");

  public IProperty<string> Description { get; } = new Property<string>("Description", "");

  public IProperty<bool> Visible { get; } = new Property<bool>("Visible", false);

  public ICollectionEvents<TargetFrameworkId> AllItems { get; } = new ListEvents<TargetFrameworkId>("AllItems");

  public ICollectionEvents<TargetFrameworkId> SelectedItems { get; } = new ListEvents<TargetFrameworkId>("SelectedItems");

  public void ResetManuallyExcludedNodes()
  {
  }

  public Task<NodeInfo> GetRootNodeInfo() => Task.FromResult(Info(myNodes[0]));

  public Task<NodeInfo?> GetNodeInfo(CoverageNodeId id) => Task.FromResult(Find(id) is { } node ? Info(node) : null);

  public Task<NodeInfo[]> GetChildInfos(CoverageNodeId id) => Task.FromResult(Children(id).Select(Info).ToArray());

  public Task<CoverageNodeId[]> GetParentIds(CoverageNodeId id)
  {
    var parents = new List<CoverageNodeId>();
    for (var node = Find(id)?.Parent; node != null; node = node.Parent) parents.Add(node.Id);
    return Task.FromResult(parents.ToArray());
  }

  public Task<int> GetEstimatedNodesCount() => Task.FromResult(myNodes.Count);

  public Task WhenCurrentModificationFinished() => Task.CompletedTask;

  public Task<CoverageDetails> GetRootDetails() => Task.FromResult(Details(myNodes[0]));

  public Task<CoverageDetails[]> GetChildDetails(CoverageNodeId id) => Task.FromResult(Children(id).Select(Details).ToArray());

  public Task<bool> PrepareQuickSearch(string query)
  {
    myQuery = query ?? "";
    return Task.FromResult(myNodes.Any(n => NodeMatchesQuickSearch(n.Id)));
  }

  public Task<bool> RepeatQuickSearch() => PrepareQuickSearch(myQuery);

  public bool NodeMatchesQuickSearch(CoverageNodeId id) => myQuery.Length == 0 || Find(id)?.Name.Contains(myQuery, StringComparison.OrdinalIgnoreCase) == true;

  public bool NodeHasQuickSearchMatchingChildren(CoverageNodeId id) =>
    myQuery.Length == 0 || Find(id)?.Descendants().Any(n => NodeMatchesQuickSearch(n.Id)) == true;

  public IEnumerable<QuickSearchMatch> GetQuickSearchHighlightings(CoverageNodeId id, string presentableName)
  {
    if (myQuery.Length == 0) yield break;
    for (var i = presentableName.IndexOf(myQuery, StringComparison.OrdinalIgnoreCase); i >= 0;
         i = presentableName.IndexOf(myQuery, i + myQuery.Length, StringComparison.OrdinalIgnoreCase))
      yield return new QuickSearchMatch(i, myQuery.Length);
  }

  public Task<bool> TryLocateCoverageNodeInCodeAsync(CoverageNodeId id, PopupWindowContextSource popupWindowContextSource)
  {
    var line = Find(id)?.AllLines().OrderBy(l => l.Line).FirstOrDefault();
    if (line == null) return Task.FromResult(false);
    LastNavigation = $"{line.File}:{line.Line}";
    return Task.FromResult(true);
  }

  /// <summary>The method node under the declaration's type (full name, namespaces and type) with the declaration's name.</summary>
  public Task<CoverageNodeId?> TryFindCoverageNode(SourceCodeInfo sourceCodeInfo) => Task.FromResult(myNodes
    .Where(n => n.Kind == CoverageNodeKind.Method && n.Name == sourceCodeInfo.MemberName && n.Parent != null && TypeName(n.Parent) == sourceCodeInfo.TypeName)
    .Select(n => (CoverageNodeId?) n.Id).FirstOrDefault());

  /// <summary>The tests that ran any statement under the node, in the covering tests' session.</summary>
  public Task<IEnumerable<UnitTestSessionTestId>> GetTestsCoveringNode(CoverageNodeId nodeId)
  {
    var names = Find(nodeId)?.AllLines().SelectMany(l => l.TestHits.Keys).ToHashSet() ?? new HashSet<string>();
    var session = LineTestsCoverage.Session();
    return Task.FromResult<IEnumerable<UnitTestSessionTestId>>(session.Elements.Where(e => names.Contains(e.ShortName))
      .Select(e => new UnitTestSessionTestId(session.Id, e.Id)).ToList());
  }

  private static string TypeName(Node type) => type.Parent?.Kind == CoverageNodeKind.Namespace ? type.Parent.Name + "." + type.Name : type.Name;

  private IEnumerable<Node> Children(CoverageNodeId id) => Find(id)?.Children ?? Enumerable.Empty<Node>();

  private Node? Find(CoverageNodeId id) => id.Value >= 0 && id.Value < myNodes.Count ? myNodes[id.Value] : null;

  private static NodeInfo Info(Node node) => new(node.Id, node.Name, node.Kind, CoverageNodeModifier.None, node.Children.Count > 0);

  private static CoverageDetails Details(Node node)
  {
    var lines = node.AllLines().ToList();
    return new CoverageDetails(lines.Count, lines.Count(l => l.IsCovered));
  }

  private Node Child(Node parent, string name, CoverageNodeKind kind) =>
    parent.Children.FirstOrDefault(c => c.Name == name && c.Kind == kind) ?? Add(parent, name, parent.Name, kind);

  private Node Add(Node? parent, string name, string parentName, CoverageNodeKind kind)
  {
    var node = new Node(new CoverageNodeId(myNodes.Count), name, kind, parent);
    myNodes.Add(node);
    parent?.Children.Add(node);
    return node;
  }

  private sealed class Node
  {
    public Node(CoverageNodeId id, string name, CoverageNodeKind kind, Node? parent)
    {
      Id = id;
      Name = name;
      Kind = kind;
      Parent = parent;
    }

    public CoverageNodeId Id { get; }

    public string Name { get; }

    public CoverageNodeKind Kind { get; }

    public Node? Parent { get; }

    public List<Node> Children { get; } = new();

    public List<LineHits> Lines { get; } = new();

    public IEnumerable<Node> Descendants() => Children.SelectMany(c => new[] { c }.Concat(c.Descendants()));

    public IEnumerable<LineHits> AllLines() => Lines.Concat(Children.SelectMany(c => c.AllLines()));
  }
}
