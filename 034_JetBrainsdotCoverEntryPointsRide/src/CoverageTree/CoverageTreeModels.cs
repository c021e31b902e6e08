/*
 * Declares the view-model contracts for a coverage tree. One exposes change signals, the current
 * selection, asynchronous loading of the root and of child nodes by id, navigation, and a wait for
 * pending updates. The other holds a search query with progress and completion signals.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.CoverageTree
{
    internal interface ICoverageTreeViewModel
    {
        ISimpleSignal CoverageTreeStructureChanged { get; }
        ISimpleSignal CoverageDetailsChanged { get; }
        IProperty<IEnumerable<CoverageNodeId>> SelectedNodes { get; }
        Task<RdDotCoverCoverageNode> GetRoot();
        Task<bool> HasChildren(CoverageNodeId nodeId);
        Task<List<RdDotCoverCoverageNode>> GetChildren(CoverageNodeId nodeId);
        void Navigate(CoverageNodeId nodeId);
        Task WaitForAsyncUpdateFinished(Lifetime lifetime);
    }

    public interface ICoverageTreeSearchViewModel
    {
        IProperty<string> SearchQuery { get; }
        IProperty<bool> SearchInProgress { get; }
        ISignal<bool> SearchIsFinished { get; }
    }
}
