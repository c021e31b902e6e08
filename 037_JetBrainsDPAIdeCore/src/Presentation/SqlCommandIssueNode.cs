/*
 * Base for grid nodes of issues tied to an SQL command text. It keeps the raw text for display and
 * a single-line form for subclasses, and writes a plain-text summary.
 */
using System.Linq;
using System.Text;
using DPA.Core.Actions;
using DPA.Core.Model;
using JetBrains.Annotations;
using JetBrains.DPA.Ide.Core.Utlis;

namespace JetBrains.DPA.Ide.Core.Presentation {
  public abstract class SqlCommandIssueNode : GridIssueNode {
    [NotNull] public string CommandText { get; }

    [NotNull] protected string OneLineCommandText { get; }

    protected SqlCommandIssueNode(Issue issue, [NotNull] string commandText) : base(issue) {
      CommandText = commandText;
      // Each line is trimmed, which also removes the \r of CRLF endings, and the lines are joined
      // with single spaces, so "SELECT *\r\n  FROM t" becomes "SELECT * FROM t".
      OneLineCommandText = string.Join(" ", CommandText.Split('\n').Select(c => c.Trim()));
    }

    public override StringBuilder AppendSummary(StringBuilder stringBuilder) {
      stringBuilder.AppendLine(IssueType.PresentName() + ": " + IssueType.PresentDescription());
      stringBuilder.AppendLine(GetDetailsInfo().CustomInfo);
      stringBuilder.AppendLine(CommandText);

      return stringBuilder;
    }
  }
}
