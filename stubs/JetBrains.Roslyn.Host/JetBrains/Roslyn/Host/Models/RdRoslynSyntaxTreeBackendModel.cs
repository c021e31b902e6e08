// Stands in for the worker's syntax tree viewer model: the IDE asks for a file's tree and the worker sends its nodes.
using System.Collections.Generic;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Roslyn.Host.Models;

public class RdRoslynSyntaxTreeBackendModel : RdReflectionBindableBase
{
  public RdCall<string, bool> UpdateRoslynSyntaxTree { get; }

  public RdCall<List<int>, bool> LoadChildrenOfNode { get; }

  public RdSignal<RdNodeAndFilePathsBackend> GetSyntaxNodeData { get; }

  public RdSignal<RdRoslynSyntaxTreeEventBackend> SyntaxTreeUpdates { get; }

  public RdSignal<RdSyntaxTreeNodeDataBackend> ReceiveSyntaxTreeData { get; }

  public RdSignal<string> FileHasChanged { get; }

  public RdProperty<bool> IsActive { get; }
}
