using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session;
using JetBrains.DataFlow;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// The sequence points a "show related issues" request last asked the issue lists to filter by.
  /// </summary>
  public class FilterByStackFrame
  {
    private readonly FrameAggregator myFrameAggregator;
    private readonly IToolWindowActivator myToolWindowActivator;

    public FilterByStackFrame(FrameAggregator frameAggregator = null, IToolWindowActivator toolWindowActivator = null)
    {
      myFrameAggregator = frameAggregator;
      myToolWindowActivator = toolWindowActivator;
    }

    public IProperty<SequencePointId[]> Applied { get; } = new Property<SequencePointId[]>("FilterByStackFrame.Applied");

    public void Apply(IEnumerable<SequencePointId> sequencePointIds) => Applied.Value = sequencePointIds.ToArray();

    /// <summary>
    /// Filters by the sequence points of the highlighted frames and opens the tool window's tab that lists their issues.
    /// </summary>
    public void Apply(IEnumerable<StackFrameId> frameIds, ToolWindowTab tab, ISolution solution)
    {
      Apply(Frames(frameIds).Select(frame => frame.SequencePoint.Id));
      myToolWindowActivator?.Activate(tab, solution);
    }

    /// <summary>
    /// The types of the active issues through the frames.
    /// </summary>
    public ISet<IssueType> IssueTypes(IEnumerable<StackFrameId> frameIds) =>
      (myFrameAggregator?.Issues(frameIds) ?? Enumerable.Empty<Issue>()).Select(issue => issue.Type).ToHashSet();

    private IEnumerable<FrameInfo> Frames(IEnumerable<StackFrameId> frameIds) => myFrameAggregator?.Frames(frameIds) ?? Enumerable.Empty<FrameInfo>();
  }
}
