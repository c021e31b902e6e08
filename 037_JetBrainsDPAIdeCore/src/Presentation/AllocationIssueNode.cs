/*
 * Presents one memory-allocation issue as a row in the issues grid, along with its stack-trace tab
 * title, summary text and highlighted details text. The constructor reads the allocated type name
 * and the total amounts of the last and largest occurrences once, and every later member builds
 * its output from those cached values. The grid sorts these nodes by the last observed amount.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DPA.Core;
using DPA.Core.Actions;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation;
using DPA.Core.Resources;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  public class AllocationIssueNode : GridIssueNode
  {
    /// <summary>
    /// Total amount from the issue's last concrete occurrence. It is fixed at construction, shown
    /// in megabytes and used as the sort key in CompareTo.
    /// </summary>
    private long LastTotalAmount { get; }
    /// <summary>
    /// Total amount from the occurrence the issue reports as its maximum. It can come from a
    /// different session than the last one.
    /// </summary>
    private long MaxTotalAmount { get; }

    [NotNull]
    public string AllocatedTypeFqn { get; }

    [NotNull]
    private string AllocatedTypeName { get; }

    public AllocationIssueNode([NotNull] Issue<AllocationIssuePayload, AllocationOccurrencePayload> issue) :
      base(issue)
    {
      // The check runs before any property is assigned, so a payload without a type name never
      // produces a node.
      if (issue.ConcretePayload.AllocatedTypeName == null)
        throw new ArgumentNullException(nameof(AllocatedTypeFqn));

      AllocatedTypeFqn = issue.ConcretePayload.AllocatedTypeName;

      // The raw name is kept in AllocatedTypeFqn. This converted form is the one every display
      // string uses.
      AllocatedTypeName = IssueTypeNameConverter.Convert(issue.ConcretePayload.AllocatedTypeName, false);

      LastTotalAmount = issue.LastConcreteOccurrence.Payload.TotalAmount;
      MaxTotalAmount = issue.MaxConcreteOccurrence.Payload.TotalAmount;
    }

    /// <summary>
    /// The grid's generic metric for this node is the largest observed allocation, not the latest
    /// one.
    /// </summary>
    public override long MaxMetric => MaxTotalAmount;

    public override string StackTraceTabName =>
      string.Format(Strings.IssueNode_MemoryAllocation_StackTraceTabName_Template, UnitPresenter.Megabytes(LastTotalAmount), AllocatedTypeName);

    public override BeControl GetGridRow(IconHostBase iconHostBase)
    {
      // The row reads as: last amount, then the max amount in parentheses, then the method's
      // namespace and type, the method name, and the allocated type in parentheses. The
      // parentheses and labels use the secondary package-source colour, and the method name uses
      // the method-call colour, so the two amounts and the type name stand out.
      var richTextModel = new RichTextModel(
        new List<RichStringModel>
          {
            new RichStringModel(UnitPresenter.Megabytes(LastTotalAmount)),
            new RichStringModel(" (" + Strings.IssueNode_Max, new ThemeColorId(ColorIds.REPackageSource)),
            new RichStringModel(UnitPresenter.Megabytes(MaxTotalAmount),
              new ThemeColorId(ColorIds.REPackageSource)),
            new RichStringModel(") " + Strings.IssueNode_By + " ", new ThemeColorId(ColorIds.REPackageSource)),
            new RichStringModel(MethodNameParts.NamespaceAndType + "."),
            new RichStringModel(MethodNameParts.Name, new ThemeColorId(ColorIds.REDebugMethodCall)),
            new RichStringModel(" (" + Strings.IssueNode_MemoryAllocation_AllocatedType + ": ",
              new ThemeColorId(ColorIds.REPackageSource)),
            new RichStringModel(AllocatedTypeName),
            new RichStringModel(")", new ThemeColorId(ColorIds.REPackageSource)),
          });

      var iconModel = iconHostBase.Transform(IssueType.IconId());
      return richTextModel.GetBeRichText(iconModel).WithMargin(IssuesToolWindowBase.CreateMargin());
    }

    private string AllocatedTypeCaption
    {
      get
      {
        // Only AllocationClosure issues get the closure caption; every other issue type falls back
        // to the plain allocated-type caption.
        if (IssueType != IssueType.AllocationClosure)
          return Strings.IssueNode_Details_AllocatedType;
        return Strings.IssueNode_Details_AllocatedClosureType;
      }
    }

    public override StringBuilder AppendSummary(StringBuilder stringBuilder)
    {
      // The summary is one "name: description" line followed by the details text. The highlighting
      // ranges that GetDetailsInfo computes are dropped here.
      stringBuilder.AppendLine(IssueType.PresentName() + ": " + IssueType.PresentDescription());
      return stringBuilder
        .Append(GetDetailsInfo().CustomInfo);
    }

    public override IssueDetailsInfo GetDetailsInfo()
    {
      var sb = new StringBuilder();
      var highlightings = new List<IssueInfoHiglighting>();

      // Every fragment goes through AppendHighlighting with the same builder and list. This keeps
      // each highlighting range aligned with the text already written; text with no id gets
      // UNKNOWN.
      void Append(string text, IssueInfoHighlightingId issueInfoHighlightingId = IssueInfoHighlightingId.UNKNOWN)
      {
        AppendHighlighting(text, issueInfoHighlightingId, sb, highlightings);
      }

      Append(AllocatedTypeCaption, IssueInfoHighlightingId.UNKNOWN);
      Append(": ");
      Append(AllocatedTypeName, IssueInfoHighlightingId.ERROR);
      Append("\n");

      Append($"{Strings.IssueNode_Details_LastObserved}: {LastSessionInfo.StartTimestampLocal:g} {LastSessionInfo.Name}\n", IssueInfoHighlightingId.VALUE);
      Append("  " + Strings.IssueNode_Details_AllocatedSize + ": ");
      Append(UnitPresenter.Megabytes(LastTotalAmount), IssueInfoHighlightingId.WARNING);
      Append("\n");
      // The max block is written only when the max occurrence came from a different session Id. If
      // both came from the same session, the details show that session once, with the last amount.
      if (LastSessionInfo.Id != MaxSessionInfo.Id)
      {
        Append($"{Strings.IssueNode_Details_MaxObserved}: {MaxSessionInfo.StartTimestampLocal:g} {MaxSessionInfo.Name}\n", IssueInfoHighlightingId.VALUE);
        Append("  " + Strings.IssueNode_Details_AllocatedSize + ": ");
        Append(UnitPresenter.Megabytes(MaxTotalAmount), IssueInfoHighlightingId.WARNING);
        Append("\n");
      }

      return new IssueDetailsInfo(sb.ToString(), highlightings);
    }

    public override int CompareTo(GridIssueNode other)
    {
      // Orders ascending by last amount. The cast means comparing against a GridIssueNode of
      // another subtype throws InvalidCastException.
      return LastTotalAmount.CompareTo(((AllocationIssueNode) other).LastTotalAmount);
    }
  }
}
