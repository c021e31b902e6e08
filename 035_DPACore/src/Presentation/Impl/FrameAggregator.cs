using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// The user-code frames of the active (not suppressed) issues: per frame the issues through it, per solution
  /// document the frames in it, kept up to date as issues come and go.
  /// </summary>
  [UsedImplicitly]
  public class FrameAggregator
  {
    public ConcurrentDictionary<StackFrameId, FrameInfo> StackFrameToIssues { get; } = new ConcurrentDictionary<StackFrameId, FrameInfo>();

    public ConcurrentDictionary<FileSystemPath, CollectionEvents<StackFrameId>> DocumentsToStackFrames { get; } =
      new ConcurrentDictionary<FileSystemPath, CollectionEvents<StackFrameId>>();

    /// <summary>
    /// The known frames of the ids; unknown ids are left out.
    /// </summary>
    public IEnumerable<FrameInfo> Frames(IEnumerable<StackFrameId> frameIds) =>
      frameIds.Select(id => StackFrameToIssues.TryGetValue(id, out var frame) ? frame : null).Where(frame => frame != null);

    /// <summary>
    /// The active issues through the frames of the ids, each frame's read under its lock.
    /// </summary>
    public IEnumerable<Issue> Issues(IEnumerable<StackFrameId> frameIds) =>
      Frames(frameIds).SelectMany(frame =>
      {
        lock (frame.Issues) return frame.Issues.ToArray();
      });

    public FrameAggregator(Lifetime lifetime, ICodebaseFilterService codebaseFilterService, PdbFileNameToSolutionFile solutionFiles)
    {
      codebaseFilterService.ActiveIssues.AddRemove.Advise(lifetime, args =>
      {
        var issue = args.Value.Value;
        var frames = issue.StackTrace.StackFrames;
        for (var i = 0; i < frames.Length; i++)
        {
          var frame = frames[i];
          if (!frame.IsUserCode || frame.SequencePoint.Document == null)
            continue;
          var info = StackFrameToIssues.GetOrAdd(frame.Id, _ => new FrameInfo(frame, i > 0 ? frames[i - 1].Method : null));
          var path = solutionFiles.Resolve(frame.SequencePoint.Document.Url);
          lock (info.Issues)
          {
            if (args.Action == AddRemove.Add)
              info.Issues.Add(issue);
            else
              info.Issues.RemoveAll(known => known.IssueId == issue.IssueId);
            if (info.Issues.Count > 0)
            {
              if (!path.IsEmpty && DocumentsToStackFrames.GetOrAdd(path, p => new CollectionEvents<StackFrameId>($"frames in document: {p}")) is var documentFrames
                  && !documentFrames.ToArray().Contains(frame.Id))
                documentFrames.Add(frame.Id);
              continue;
            }
            StackFrameToIssues.TryRemove(frame.Id, out _);
            if (!path.IsEmpty && DocumentsToStackFrames.TryGetValue(path, out var remaining))
              remaining.Remove(frame.Id);
          }
        }
      });
    }
  }
}
