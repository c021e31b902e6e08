/*
 * Represents one ASP duration issue as a grid row and supplies its details text. The constructor
 * captures the payloads of the issue's last and maximum concrete occurrences. The row, tab name
 * and first details block read the last payload, while MaxMetric and the optional second block use
 * the maximum one. GetDetailsInfo builds plain text and a matching list of highlightings through
 * one local helper, and AppendSummary reuses that text.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using DPA.Core.Actions;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation.Impl;
using DPA.Core.Resources;
using DPA.Core.Util;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.DPA.Ide.Core.Utlis;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  public class AspDurationIssueNode : GridIssueNode
  {
    /// <summary>
    /// Written at the start of each details block, ahead of the call counts.
    /// </summary>
    private readonly string myExecutionSubject;
    private DurationOccurrencePayload LastPayload { get; }

    private DurationOccurrencePayload MaxPayload { get; }
    
    /// <summary>
    /// The occurrence payloads are read once here, and every later member uses these stored values.
    /// </summary>
    public AspDurationIssueNode(
      Issue<EmptyIssuePayload, DurationOccurrencePayload> issue, string executionSubject) : base(issue)
    {
      myExecutionSubject = executionSubject;
      LastPayload = issue.LastConcreteOccurrence.Payload;
      MaxPayload = issue.MaxConcreteOccurrence.Payload;
    }

    /// <summary>
    /// Measured in ticks from the maximum occurrence's longest duration; for example, 1.5 ms gives
    /// 15000 ticks.
    /// </summary>
    public override long MaxMetric => MaxPayload.MaxDuration.Ticks;

    /// <summary>
    /// Uses the last occurrence, so the tab can show a smaller value than the one MaxMetric is
    /// based on.
    /// </summary>
    public override string StackTraceTabName =>
      $"{LastPayload.MaxDuration.ToMsCeiling()} {Strings.MillisecondsShort}";

    /// <summary>
    /// Writes a header line with the issue name and description, followed by the same text the
    /// details view shows, and returns the same builder for chaining.
    /// </summary>
    public override StringBuilder AppendSummary(StringBuilder stringBuilder)
    {
      stringBuilder.AppendLine($"{IssueType.PresentName()}: {IssueType.PresentDescription()}");
      stringBuilder.AppendLine(GetDetailsInfo().CustomInfo);
      return stringBuilder;
    }

    public override IssueDetailsInfo GetDetailsInfo()
    {
      var sb = new StringBuilder();
      var highlightings = new List<IssueInfoHiglighting>();
      // Appends text to sb and records its highlighting id in highlightings through
      // AppendHighlighting. Plain text gets UNKNOWN, session headers get VALUE and measured
      // figures get WARNING.
      void Db(string text, IssueInfoHighlightingId issueInfoHighlightingId = IssueInfoHighlightingId.UNKNOWN) =>
        AppendHighlighting(text, issueInfoHighlightingId, sb, highlightings);

      // The first block, from the last occurrence, gives the session time and name, then the
      // count, the count over threshold and the threshold, then total, maximum and average
      // duration.
      Db($"{Strings.IssueNode_Details_LastObserved}: {LastSessionInfo.StartTimestampLocal:g} {LastSessionInfo.Name}\n",
         IssueInfoHighlightingId.VALUE);
      Db($"  {myExecutionSubject} ");
      Db(UnitPresenter.Times((long)LastPayload.Count, true), IssueInfoHighlightingId.WARNING);

      Db(", ");
      Db(UnitPresenter.Times((long)LastPayload.CountOverThreshold, true), IssueInfoHighlightingId.WARNING);

      Db(" " + Strings.IssueNode_Details_Above + " ");
      Db(UnitPresenter.Duration(LastPayload.ActualThreshold, true), IssueInfoHighlightingId.WARNING);
      Db(" " + Strings.IssueNode_Details_Threshold + "\n");

      Db("  " + Strings.IssueNode_Details_TotalExecutionTime + ": ");
      Db(UnitPresenter.Duration(LastPayload.TotalDuration, true), IssueInfoHighlightingId.WARNING);
      Db("\n");

      Db("  " + Strings.IssueNode_Details_MaxExecutionTime + ": ");
      Db(UnitPresenter.Duration(LastPayload.MaxDuration, true), IssueInfoHighlightingId.WARNING);
      Db("\n");

      Db("  " + Strings.IssueNode_Details_AvgExecutionTime + ": ");
      Db(UnitPresenter.Duration(LastPayload.AverageDuration, true), IssueInfoHighlightingId.WARNING);
      Db("\n");

      // The second block repeats the same layout and is written only when the maximum occurrence
      // came from a different session than the last one, so an issue seen in one session shows a
      // single block.
      if (LastSessionInfo.Id != MaxSessionInfo.Id)
      {
        Db($"{Strings.IssueNode_Details_MaxObserved}: {MaxSessionInfo.StartTimestampLocal:g} {MaxSessionInfo.Name}\n",
           IssueInfoHighlightingId.VALUE);
        Db($"  {myExecutionSubject} ");
        Db(UnitPresenter.Times((long)MaxPayload.Count, true), IssueInfoHighlightingId.WARNING);

        Db(", ");
        Db(UnitPresenter.Times((long)MaxPayload.CountOverThreshold, true), IssueInfoHighlightingId.WARNING);

        Db(" " + Strings.IssueNode_Details_Above + " ");
        Db(UnitPresenter.Duration(MaxPayload.ActualThreshold, true), IssueInfoHighlightingId.WARNING);
        Db(" " + Strings.IssueNode_Details_Threshold + "\n");

        Db("  " + Strings.IssueNode_Details_TotalExecutionTime + ": ");
        Db(UnitPresenter.Duration(MaxPayload.TotalDuration, true), IssueInfoHighlightingId.WARNING);
        Db("\n");

        Db("  " + Strings.IssueNode_Details_MaxExecutionTime + ": ");
        Db(UnitPresenter.Duration(MaxPayload.MaxDuration, true), IssueInfoHighlightingId.WARNING);
        Db("\n");

        Db("  " + Strings.IssueNode_Details_AvgExecutionTime + ": ");
        Db(UnitPresenter.Duration(MaxPayload.AverageDuration, true), IssueInfoHighlightingId.WARNING);
        Db("\n");
      }

      return new IssueDetailsInfo(sb.ToString(), highlightings);
    }

    public override BeControl GetGridRow(IconHostBase iconHostBase)
    {
      var richTextModels = new List<RichStringModel>();
      // The row reads as the last maximum duration, then "(max" with the overall maximum and ")
      // by" in the package-source colour, then namespace and type, with the method name in the
      // method-call colour.
      richTextModels.Add(new RichStringModel(UnitPresenter.Duration(LastPayload.MaxDuration, true)));
      richTextModels.Add(new RichStringModel(" (" + Strings.IssueNode_Max, new ThemeColorId(ColorIds.REPackageSource)));
      richTextModels.Add(new RichStringModel(UnitPresenter.Duration(MaxPayload.MaxDuration, true),
                                             new ThemeColorId(ColorIds.REPackageSource)));
      richTextModels.Add(new RichStringModel(") " + Strings.IssueNode_By + " ",
                                             new ThemeColorId(ColorIds.REPackageSource)));
      richTextModels.Add(new RichStringModel(MethodNameParts.NamespaceAndType + "."));
      richTextModels.Add(new RichStringModel(MethodNameParts.Name, new ThemeColorId(ColorIds.REDebugMethodCall)));
      var icon = iconHostBase.Transform(IssueType.IconId());
      return new RichTextModel(richTextModels).GetBeRichText(icon).WithMargin(IssuesToolWindowBase.CreateMargin());
    }

    public override int CompareTo(GridIssueNode other)
    {
      // Orders by the last occurrence's Metric; because of the cast, other must also be an
      // AspDurationIssueNode, or InvalidCastException is thrown.
      return LastPayload.Metric.CompareTo(((AspDurationIssueNode) other).LastPayload.Metric);
    }
  }
}
