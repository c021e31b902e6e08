using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The frontend's syntax tree viewer: it asks for a file's tree and for a node's children and data, and gets
  /// the tree as events.
  /// </summary>
  public class RoslynSyntaxTreeFrontendModel : RdReflectionBindableBase
  {
    public RdCall<string, Unit> UpdateRoslynSyntaxTree { get; }

    public RdCall<List<int>, Unit> LoadChildrenOfNode { get; }

    public RdSignal<RdNodeAndFilePathsFrontend> GetSyntaxNodeData { get; }

    public RdSignal<RdRoslynSyntaxTreeEventFrontend> SyntaxTreeUpdates { get; }

    public RdSignal<RdSyntaxTreeNodeDataFrontend> ReceiveSyntaxTreeData { get; }

    public RdSignal<string> FileHasChanged { get; }

    public RdProperty<bool> IsActive { get; }
  }
}
