/*
 * Supplies data rules to Rider backend actions that target a dotCover workspace. A request may
 * come as a data constant or as an action timestamp. Either one yields the focused workspace id
 * and a lazily computed list of the coverage-tree nodes selected in that workspace. The node list
 * is read from the solution's dotCover model. If any link on the way is missing, the list is
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.Platform.RdFramework.Actions.Backend;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Actions.AsyncActions.DataRules.Providers;
using JetBrains.RdBackend.Common.Features.ProjectModel;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Workspaces;

#nullable disable

[ShellComponent(Instantiation.DemandAnyThreadSafe)]
internal class DotCoverWorkspaceDataRuleProvider : IRdDataRuleProvider, IRiderBackendActionTimestampDataRuleProvider
{
  /// <summary>
  /// Only the dotCover focused-workspace constant is handled; every other constant gets an empty
  /// rule set so other providers can answer it.
  /// </summary>
  public IEnumerable<IDataRule> GetDataRules(RdDataConstant constant)
  {
    if (constant is not RdDotCoverFocusedWorkspaceDataConstant focusedWorkspace)
      return EmptyList<IDataRule>.Instance;

    // I'm doing it this way to also preload the following data contants:
    // - FocusedWorkspaceId
    // - CoverageTreeSelectedNodes
    return DataRules.AddRule(DataRules.AddRule<WorkspaceId>("FocusedWorkspaceId", WorkspaceDataConstants.FocusedWorkspaceId,
      new WorkspaceId(focusedWorkspace.WorkspaceId)), "CoverageTreeSelectedNodes", CoverageTreeDataConstant.SELECTED_NODES,
      _ => GetSelectedCoverageTreeNodes(focusedWorkspace.WorkspaceId));
  }

  /// <summary>
  /// Same rules as the constant overload, but keyed by an action timestamp; any other timestamp
  /// type yields no rules.
  /// </summary>
  public IEnumerable<IDataRule> GetDataRules(ActionTimestampModel timestampModel)
  {
    if (timestampModel is not RdDotCoverFocusedWorkspaceActionTimestamp focusedWorkspace)
      return EmptyList<IDataRule>.Instance;

    // I'm doing it this way to also preload the following data contants:
    // - FocusedWorkspaceId
    // - CoverageTreeSelectedNodes
    return DataRules.AddRule(DataRules.AddRule<WorkspaceId>("FocusedWorkspaceId", WorkspaceDataConstants.FocusedWorkspaceId,
      new WorkspaceId(focusedWorkspace.WorkspaceId)), "CoverageTreeSelectedNodes", CoverageTreeDataConstant.SELECTED_NODES,
      _ => GetSelectedCoverageTreeNodes(focusedWorkspace.WorkspaceId));
  }

  /// <summary>
  /// Returns an empty list when there is no model, the workspace id is unknown, no snapshot is
  /// loaded, or no selection is set.
  /// </summary>
  private IEnumerable<CoverageNodeId> GetSelectedCoverageTreeNodes(string workspaceId)
  {
    var selectedNodes = TryGetDotCoverModel()?.Workspaces.GetValueSafe(workspaceId)?.Snapshot.Maybe.ValueOrDefault
      ?.CoverageTree.SelectedNodes.Maybe.ValueOrDefault;
    if (selectedNodes is null)
      return EmptyList<CoverageNodeId>.Instance;

    // Select is deferred, so the ids are wrapped only when the caller enumerates the result.
    return selectedNodes.Select(id => new CoverageNodeId(id));
  }

  /// <summary>
  /// Walks from the shell's solution manager to the current solution, then its SolutionModel, then
  /// the Rd solution, then the dotCover model. It returns null as soon as any step is missing, for
  /// example when no solution is open.
  /// </summary>
  private DotCoverModel TryGetDotCoverModel()
  {
    var solutionManager = (RiderSolutionManager)Shell.Instance.GetComponent<RiderSolutionManager>();
    var maybeSolution = solutionManager.CurrentSolution;
    if (maybeSolution is null)
      return null;
    
    var solutionModel = maybeSolution.TryGetComponent<SolutionModel>();
    if (solutionModel is null)
      return null;
    
    var rdSolution = solutionModel.TryGetCurrentSolution();
    if (rdSolution is null)
      return null;

    return rdSolution.GetDotCoverModel();
  }
}
