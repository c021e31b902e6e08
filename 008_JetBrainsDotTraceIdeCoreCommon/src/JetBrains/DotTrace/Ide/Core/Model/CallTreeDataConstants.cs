/*
 * Declares typed data-context keys for call tree views. Each key pairs a value type with its own
 * "DotTrace."-prefixed name, so an action reads back the same value the view stored.
 */
using JetBrains.Application.DataContext;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.Ide.Core.API;
using JetBrains.DotTrace.Ide.Core.Component;

namespace JetBrains.DotTrace.Ide.Core.Model
{
  /// <summary>
  /// What a call tree view puts into the data context of the IDE's actions.
  /// </summary>
  public static class CallTreeDataConstants
  {
    public static readonly DataConstant<ICallTreeFacade> CallTreeModelFacade = new DataConstant<ICallTreeFacade>("DotTrace.CallTreeModelFacade");
    public static readonly DataConstant<FunctionUIDm[]> CallTreePathForMerging = new DataConstant<FunctionUIDm[]>("DotTrace.CallTreePathForMerging");
    public static readonly DataConstant<bool> IsBacktrace = new DataConstant<bool>("DotTrace.IsBacktrace");
    /// <summary>
    /// Holds the selected function id wrapped in StructWrapper rather than as the bare struct
    /// value.
    /// </summary>
    public static readonly DataConstant<StructWrapper<FunctionUIDm>> SelectedFuid = new DataConstant<StructWrapper<FunctionUIDm>>("DotTrace.SelectedFuid");
    /// <summary>
    /// Can be null: NodeFoldingModifier.ForNode gives null for a prefix node, so actions reading
    /// this key must expect null.
    /// </summary>
    public static readonly DataConstant<NodeFoldingModifier> SelectedNodeFoldingModifier = new DataConstant<NodeFoldingModifier>("DotTrace.SelectedNodeFoldingModifier");
    public static readonly DataConstant<string> SignatureToCopy = new DataConstant<string>("DotTrace.SignatureToCopy");
    public static readonly DataConstant<ICallTreeNodeViewModel> TreeSelectedNode = new DataConstant<ICallTreeNodeViewModel>("DotTrace.TreeSelectedNode");
    public static readonly DataConstant<bool> IsPrefixNode = new DataConstant<bool>("DotTrace.IsPrefixNode");
  }
}
