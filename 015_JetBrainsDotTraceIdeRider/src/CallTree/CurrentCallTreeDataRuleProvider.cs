/*
 * Turns the single selected call-tree node id into data rules for the IDE data context. The
 * extension method reduces the id list to one id or null. GetDataRules then yields tree-wide rules
 * first, and node-specific rules only when the id resolves through the id map to a node view
 * model. Because GetDataRules is an iterator, none of this work, including the map lookup, runs
 * until a caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Common.Util;
using JetBrains.Diagnostics;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Shell.Actions;
using JetBrains.DotTrace.DataStructures.CallTree.Backend;
using JetBrains.DotTrace.Ide.Core;
using JetBrains.Annotations;
using JetBrains.DotTrace.Ide.Core.API;
using JetBrains.DotTrace.Ide.Core.Component;
using JetBrains.DotTrace.Ide.Core.Listeners;
using JetBrains.DotTrace.Ide.Core.Model;

namespace JetBrains.DotTrace.Ide.Rider.CallTree
{
  public static class DotTraceDataRulesEx
  {
    /// <summary>
    /// Null or empty input gives null, while a list holding more than one id makes Single throw
    /// InvalidOperationException rather than pick one of them.
    /// </summary>
    public static string ToSingleNodeId([CanBeNull] this IReadOnlyCollection<string> nodeIds)
    {
      return !nodeIds.IsNullOrEmpty() ? nodeIds.Single() : null;
    }
  }

  public class CurrentCallTreeDataRuleProvider
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CurrentCallTreeDataRuleProvider>();
    [NotNull] private readonly ICallTree myCallTree;
    /// <summary>
    /// Resolves node ids from GetDataRules to view models; when it has no entry for the id, only
    /// the tree-level rules are produced.
    /// </summary>
    private readonly IdMap<ICallTreeNodeViewModel> myIdMap;

    public CurrentCallTreeDataRuleProvider([NotNull] ICallTree callTree, IdMap<ICallTreeNodeViewModel> idMap)
    {
      myCallTree = callTree ?? throw new ArgumentNullException(nameof(callTree));
      myIdMap = idMap;
      ourLogger.Trace()?.Log($".ctor callTree@{callTree.GetHashCode()} map@{idMap.GetHashCode()}");
    }

    public IEnumerable<IDataRule> GetDataRules([CanBeNull] List<string> nodeIds)
    {
      var nodeId = nodeIds.ToSingleNodeId();
      ourLogger.Trace()?.Log($"GetDataRules callTree@{myCallTree.GetHashCode()} nodeId:{nodeId}");
      if (nodeId == null)
      {
        yield break;
      }

      // These three rules depend only on the tree, so they are yielded even when the id later
      // fails to resolve in the map.
      yield return CallTreeDataConstants.CallTreeModelFacade.CreateDataRule<ICallTreeFacade>(myCallTree);
      yield return CallTreeDataConstants.CallTreePathForMerging.CreateDataRule(myCallTree.RootPrefix);
      yield return CallTreeDataConstants.IsBacktrace.CreateDataRule(myCallTree.IsBacktrace);

      if (!myIdMap.TryGetNode(nodeId, out var modelNode))
      {
        yield break;
      }

      ourLogger.Trace()?.Log($"GetDataRules callTree@{myCallTree.GetHashCode()} nodeId:{nodeId} modelNode:{modelNode}");
      var fuid = modelNode.Fuid.ToNullable();
      // The function id is wrapped only when present; otherwise the rule carries null.
      yield return CallTreeDataConstants.SelectedFuid.CreateDataRule(fuid.HasValue ? (StructWrapper<FunctionUIDm>)fuid.Value : null);
      var foldingModifier = NodeFoldingModifier.ForNode(modelNode);
      // Some nodes have no folding modifier, and then both the folding rule and the
      // next-important-call provider rule are omitted.
      if (foldingModifier != null)
      {
        yield return CallTreeDataConstants.SelectedNodeFoldingModifier.CreateDataRule(foldingModifier);
        yield return FocusNextImportantCallDataConstants.Instance.CreateDataRule<IFocusNextImportantCallProvider>(foldingModifier);
      }

      yield return CallTreeDataConstants.SignatureToCopy.CreateDataRule(modelNode.NamePair.ToString());
      yield return CallTreeDataConstants.TreeSelectedNode.CreateDataRule(modelNode);
      yield return CallTreeDataConstants.IsPrefixNode.CreateDataRule(modelNode.IsPrefixNode);
    }
  }
}
