// Stands in for the coverage engine's navigation from a coverage tree node to its code.
using System.Threading.Tasks;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;

public interface ICoverageTreeNavigationService
{
  Task<bool> TryLocateCoverageNodeInCodeAsync(CoverageNodeId id, PopupWindowContextSource popupWindowContextSource);
}
