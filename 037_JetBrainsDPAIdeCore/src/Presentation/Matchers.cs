using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  /// <summary>
  /// What an issue list shows: the issue types toggled on, and the search text, which is either words matched against the
  /// issue's method, type and payload text, or a stack-frame search naming sequence points one of the issue's frames must
  /// be at.
  /// </summary>
  public sealed class Matchers
  {
    private const string SequencePointPrefix = "frames:";

    private readonly Func<Issue, bool> myTextMatcher;

    private Matchers(Func<Issue, bool> issueTypeMatcher, Func<Issue, bool> stackFrameMatcher, Func<Issue, bool> textMatcher)
    {
      IssueTypeMatcher = issueTypeMatcher;
      StackFrameMatcher = stackFrameMatcher;
      myTextMatcher = textMatcher;
    }

    /// <summary>
    /// Null while every type is toggled on.
    /// </summary>
    public Func<Issue, bool> IssueTypeMatcher { get; }

    /// <summary>
    /// Null unless the search text is a stack-frame search.
    /// </summary>
    public Func<Issue, bool> StackFrameMatcher { get; }

    public bool Match(Issue issue) =>
      (IssueTypeMatcher == null || IssueTypeMatcher(issue)) &&
      (StackFrameMatcher == null || StackFrameMatcher(issue)) &&
      (myTextMatcher == null || myTextMatcher(issue));

    public static Matchers Create(string text, IReadOnlyDictionary<IssueType, bool> enabledTypes, IIssuePayloadFilterMatcher payloadMatcher)
    {
      Func<Issue, bool> typeMatcher = enabledTypes.Values.All(enabled => enabled)
        ? null
        : issue => enabledTypes.TryGetValue(issue.Type, out var enabled) && enabled;
      text = text?.Trim() ?? string.Empty;
      if (IsSequencePointSearchString(text))
      {
        var ids = new HashSet<SequencePointId>(text.Substring(SequencePointPrefix.Length)
          .Split(',', StringSplitOptions.RemoveEmptyEntries).Where(id => long.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
          .Select(id => new SequencePointId(long.Parse(id, CultureInfo.InvariantCulture))));
        return new Matchers(typeMatcher,
          issue => issue.StackTrace.StackFrames.Any(frame => frame?.SequencePoint != null && ids.Contains(frame.SequencePoint.Id)), null);
      }

      if (text.Length == 0)
        return new Matchers(typeMatcher, null, null);
      bool Contains(string value) => value != null && value.Contains(text, StringComparison.OrdinalIgnoreCase);
      return new Matchers(typeMatcher, null, issue =>
        issue.StackTrace.StackFrames.Any(frame => frame != null && Contains(frame.UserMethod.NameParts.Fqn)) ||
        payloadMatcher.Matches(issue.Payload, Contains));
    }

    public static string GenerateSequencePointSearchString(IEnumerable<SequencePointId> sequencePointIds) =>
      SequencePointPrefix + string.Join(",", sequencePointIds.Select(id => id.ToString()));

    public static bool IsSequencePointSearchString(string text) =>
      text != null && text.StartsWith(SequencePointPrefix, StringComparison.Ordinal);
  }
}
