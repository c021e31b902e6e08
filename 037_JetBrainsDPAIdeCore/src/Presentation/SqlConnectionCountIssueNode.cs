/*
 * Presents an issue counting SQL connections opened with one connection string, as a grid row, a
 * highlighted details text, a stack-trace tab title and a plain-text summary. The constructor
 * copies the connection string and the TotalCount of the last and the max occurrence once. The
 * members below format those values together with session, method and type data from the base
 * node. Rows of this kind are ordered by the last count.
 */
using System.Collections.Generic;
using System.Text;
using DPA.Core.Actions;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Platform.DPA.Ide.Rider.Model.UIAutomation;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.TextControl;
using JetBrains.Util.dataStructures;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.Presentation {
  public class SqlConnectionCountIssueNode : GridIssueNode {
    private long LastCount { get; }
    private long MaxCount { get; }

    [NotNull] public string ConnectionString { get; }

    public SqlConnectionCountIssueNode(Issue<SqlConnectionStringIssuePayload, TotalCountOccurrencePayload> issue) :
      base(issue) {
      ConnectionString = issue.ConcretePayload.ConnectionString;
      // Both counts are read once here, so the node does not follow later changes to the issue's
      // occurrences.
      LastCount = issue.LastConcreteOccurrence.Payload.TotalCount;
      MaxCount = issue.MaxConcreteOccurrence.Payload.TotalCount;
    }

    public override long MaxMetric => MaxCount;

    /// <summary>
    /// Strings.Choice picks the word form that agrees with LastCount, so the tab title is the
    /// number followed by the matching form of "connection".
    /// </summary>
    public override string StackTraceTabName =>
      $"{LastCount} {Strings.Choice(Strings.Connection_Plural, LastCount)}";


    /// <summary>
    /// Same layout as the command-based summary, but the third line is the connection string
    /// instead of SQL text; the middle line is the CustomInfo text built by GetDetailsInfo.
    /// </summary>
    public override StringBuilder AppendSummary(StringBuilder stringBuilder) {
      stringBuilder.AppendLine(IssueType.PresentName() + ": " + IssueType.PresentDescription());
      stringBuilder.AppendLine(GetDetailsInfo().CustomInfo);
      stringBuilder.AppendLine(ConnectionString);

      return stringBuilder;
    }

    /// <summary>
    /// Builds the text and its highlighting list in one pass, so every fragment is paired with the
    /// style it was appended with. Counts get WARNING, the session headers get VALUE, and labels
    /// and line breaks get UNKNOWN.
    /// </summary>
    public override IssueDetailsInfo GetDetailsInfo() {
      List<IssueInfoHiglighting> highlightings = new List<IssueInfoHiglighting>();
      StringBuilder sb = new StringBuilder();

      Append($"{Strings.IssueNode_Details_LastObserved}: {LastSessionInfo.StartTimestampLocal:g} {LastSessionInfo.Name}\n",
        IssueInfoHighlightingId.VALUE);
      Append("  " + Strings.IssueNode_Details_ConnectionsCount + ": ", IssueInfoHighlightingId.UNKNOWN);
      Append(UnitPresenter.Connections(LastCount), IssueInfoHighlightingId.WARNING);
      Append("\n", IssueInfoHighlightingId.UNKNOWN);

      // The max block is added only when the max occurrence came from a session other than the
      // last one. If both share a session Id, the details show just one block.
      if (LastSessionInfo.Id != MaxSessionInfo.Id) {
        Append($"{Strings.IssueNode_Details_MaxObserved}: {MaxSessionInfo.StartTimestampLocal:g} {MaxSessionInfo.Name}\n",
          IssueInfoHighlightingId.VALUE);
        Append("  " + Strings.IssueNode_Details_ConnectionsCount + ": ", IssueInfoHighlightingId.UNKNOWN);
        Append(UnitPresenter.Connections(MaxCount), IssueInfoHighlightingId.WARNING);
        Append("\n", IssueInfoHighlightingId.UNKNOWN);
      }

      return new IssueDetailsInfo(sb.ToString(), highlightings);

      // A local helper that passes the shared builder and list to AppendHighlighting on every
      // call, so the text and its highlightings grow in the same order.
      void Append(string text, IssueInfoHighlightingId issueInfoHighlightingId = IssueInfoHighlightingId.UNKNOWN) {
        AppendHighlighting(text, issueInfoHighlightingId, sb, highlightings);
      }
    }

    /// <summary>
    /// A row reads, for example, "5 connections (max 12) by Ns.Type.Method (connection: ...)". The
    /// parentheses and labels use the package-source color, the method name uses the method-call
    /// color, and the counts, type prefix and connection string keep the default color.
    /// </summary>
    public override BeControl GetGridRow(IconHostBase iconHostBase) {
      List<RichStringModel> strings = new List<RichStringModel> {
        new RichStringModel(UnitPresenter.Connections(LastCount)),
        new RichStringModel(" (" + Strings.IssueNode_Max, new ThemeColorId(ColorIds.REPackageSource)),
        new RichStringModel(UnitPresenter.Connections(MaxCount, false), new ThemeColorId(ColorIds.REPackageSource)),
        new RichStringModel(") " + Strings.IssueNode_By + " ", new ThemeColorId(ColorIds.REPackageSource)),
        new RichStringModel(MethodNameParts.NamespaceAndType + "."),
        new RichStringModel(MethodNameParts.Name, new ThemeColorId(ColorIds.REDebugMethodCall)),
        new RichStringModel(" (" + Strings.Connection + ": ", new ThemeColorId(ColorIds.REPackageSource)),
        new RichStringModel(ConnectionString),
        new RichStringModel(")", new ThemeColorId(ColorIds.REPackageSource))
      };

      IconModel iconModel = iconHostBase.Transform(IssueType.IconId());

      BeRichText beRichText = new RichTextModel(strings).GetBeRichText(iconModel);
      return beRichText.WithMargin(IssuesToolWindowBase.CreateMargin());
    }

    /// <summary>
    /// The cast requires other to be a connection-count node. The tool window comparer calls
    /// CompareTo only for nodes of equal issue type, and GetIssueNode creates this class only for
    /// SqlConnectionCount, so the cast holds there.
    /// </summary>
    public override int CompareTo(GridIssueNode other) => LastCount.CompareTo(((SqlConnectionCountIssueNode)other).LastCount);
  }
}
