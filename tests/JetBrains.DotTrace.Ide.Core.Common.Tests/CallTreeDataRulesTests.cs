/*
 * Checks which data rules CurrentCallTreeDataRuleProvider offers for a selection of node ids.
 * Nodes are put into an IdMap that generates their string ids, and the provider resolves the
 * selected ids through that map and reads the tree's prefix and backtrace flag. Rules are compared
 * by name and order, and a few values are read by position, so the expected lists pin down the
 * rule order.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.DotTrace.DataStructures.CallTree.Backend;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.Ide.Rider.CallTree;
using JetBrains.IDE.UI.Extensions.Properties;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class CallTreeDataRulesTests
{
  /// <summary>
  /// Gives the provider only an empty root prefix and the backtrace flag. Roots is always empty.
  /// </summary>
  private sealed record Tree(FunctionUIDm[] RootPrefix, bool IsBacktrace) : ICallTree
  {
    public IReadOnlyList<ICallTreeNodeViewModel> Roots => new ICallTreeNodeViewModel[0];
  }

  /// <summary>
  /// A node with an optional function id (Nothing for a prefix node), the text used as its
  /// signature, and the prefix flag. Payload and Children are empty.
  /// </summary>
  private sealed record Node(Maybe<FunctionUIDm> Fuid, string NamePair, bool IsPrefixNode) : ICallTreeNodeViewModel
  {
    public TimePayload Payload => default;
    public IReadOnlyList<ICallTreeNodeViewModel> Children => new ICallTreeNodeViewModel[0];
  }

  /// <summary>
  /// Removes "DotTrace." from the rule names to keep the expected lists short. Replace removes
  /// every occurrence, not only a leading one.
  /// </summary>
  private static string[] Names(IEnumerable<IDataRule> rules) => rules.Select(r => r.Name.Replace("DotTrace.", "")).ToArray();

  [Fact]
  public void TheSelectedNodeGivesTheTreeAndNodeRulesAnUnknownIdOnlyTheTreeRulesAndNoSingleIdNothing()
  {
    var map = new IdMap<ICallTreeNodeViewModel>();
    var node = new Node(new FunctionUIDm(7), "App.Main", false);
    var prefix = new Node(Maybe<FunctionUIDm>.Nothing, "Thread", true);
    var provider = new CurrentCallTreeDataRuleProvider(new Tree(new FunctionUIDm[0], true), map);
    var nodeId = map.AddAndGenerateId(node);
    var prefixId = map.AddAndGenerateId(prefix);

    var rules = provider.GetDataRules(new List<string> { nodeId }).ToList();
    // A node with a function gets nine rules. The casts at indices 3 and 6 below depend on this
    // order.
    Assert.Equal(new[] { "CallTreeModelFacade", "CallTreePathForMerging", "IsBacktrace", "SelectedFuid", "SelectedNodeFoldingModifier",
                         "FocusNextImportantCall", "SignatureToCopy", "TreeSelectedNode", "IsPrefixNode" }, Names(rules));
    // Index 3, SelectedFuid, wraps the node's function id 7.
    Assert.Equal(7UL, ((DataRule<StructWrapper<FunctionUIDm>>) rules[3]).Value.Value.Id);
    // Index 6, SignatureToCopy, carries the node's NamePair text.
    Assert.Equal("App.Main", ((DataRule<string>) rules[6]).Value);
    // A node above the shown root has no function and folds nothing.
    Assert.Equal(new[] { "CallTreeModelFacade", "CallTreePathForMerging", "IsBacktrace", "SelectedFuid", "SignatureToCopy", "TreeSelectedNode", "IsPrefixNode" },
                 Names(provider.GetDataRules(new List<string> { prefixId })));
    // The prefix node still has a SelectedFuid rule, but its value is null because the node has no
    // function.
    Assert.Null(provider.GetDataRules(new List<string> { prefixId }).OfType<DataRule<StructWrapper<FunctionUIDm>>>().Single().Value);
    // An id missing from the map leaves three rules, since no node is found.
    Assert.Equal(3, provider.GetDataRules(new List<string> { "unknown" }).Count());
    // An empty selection and a null selection both give no rules.
    Assert.Empty(provider.GetDataRules(new List<string>()));
    Assert.Empty(provider.GetDataRules(null));
  }
}
