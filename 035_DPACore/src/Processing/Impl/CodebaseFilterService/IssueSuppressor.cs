using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Model;
using JetBrains.Annotations;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// Reads a suppress-message attribute's check id ("DPA0009: description") as a node of the suppress tree, which
  /// must hold the issue's type, and its message id ("Command: UPDATE; Count: 10") as the key/value parameters that
  /// the issue type's suppressor matches against the issue.
  /// </summary>
  [UsedImplicitly]
  public class IssueSuppressor : IIssueSuppressor
  {
    private readonly IIssueTypeServiceLocator<IIssueTypeSuppressor> mySuppressors;

    public IssueSuppressor([NotNull] IIssueTypeServiceLocator<IIssueTypeSuppressor> suppressors) =>
      mySuppressors = suppressors ?? throw new ArgumentNullException(nameof(suppressors));

    public bool SuppressedByAttributeFilter(Issue issue, string checkId, string messageId)
    {
      var node = InspectionsSuppressTree.All.Find(checkId.Split(':')[0].Trim());
      return node != null && node.IssueTypes.Contains(issue.Type)
                          && mySuppressors[issue.Type].IsSuppressedByMessageIdFilter(issue, ParseMessageId(messageId));
    }

    private static IEnumerable<KeyValuePair<string, string>> ParseMessageId([CanBeNull] string messageId) =>
      (messageId ?? "").Split(';')
        .Select(parameter => parameter.Split(':', 2))
        .Where(pair => pair.Length == 2)
        .Select(pair => new KeyValuePair<string, string>(pair[0].Trim(), pair[1].Trim()));
  }
}
