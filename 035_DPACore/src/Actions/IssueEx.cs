using System.Collections.Generic;
using System.Text;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using JetBrains.Annotations;

namespace DPA.Core.Actions
{
  public static class IssueEx
  {
    /// <summary>
    /// One line per frame: the method, and for user code its document place (1-based line and column), taken from the
    /// range the document was edited to when the frame has one. withFileNames writes the document's path, else its name.
    /// </summary>
    public static StringBuilder AppendIssueStackFrames(this StringBuilder builder, IEnumerable<StackFrame> frames,
      [CanBeNull] ModifiedRangeStorage rangeStorage, bool withFileNames)
    {
      foreach (var frame in frames)
      {
        builder.Append("  at ").Append(frame.UserMethod.NameParts.Fqn);
        var sequencePoint = frame.SequencePoint;
        if (sequencePoint?.Document != null && sequencePoint.DocumentPositions?.Length > 0)
        {
          var url = sequencePoint.Document.Url;
          var (line, column) = (sequencePoint.DocumentPositions[0].StartLine, sequencePoint.DocumentPositions[0].StartColumn);
          if (rangeStorage != null && rangeStorage.TryGetValue(frame.Id, out var modified))
            (line, column) = ((int)modified.Coords.Line + 1, (int)modified.Coords.Column + 1);
          builder.Append(" in ").Append(withFileNames ? url : System.IO.Path.GetFileName(url)).Append(':').Append(line).Append(':').Append(column);
        }
        builder.AppendLine();
      }
      return builder;
    }
  }
}
