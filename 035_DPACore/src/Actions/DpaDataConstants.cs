using System;
using System.Collections.Generic;
using DPA.Core.Model.Id;
using DPA.Core.Presentation.Impl;
using JetBrains.Application.DataContext;

namespace DPA.Core.Actions
{
  /// <summary>
  /// The values an issue grid hands to its actions: the selected nodes, the grid's callbacks and the range storage.
  /// </summary>
  public static class DpaDataConstants
  {
    public static readonly DataConstant<IEnumerable<IssueNode>> MultipleIssueNodes = new("DPA.MultipleIssueNodes");
    public static readonly DataConstant<IssueNode> SingleIssueNode = new("DPA.SingleIssueNode");
    public static readonly DataConstant<ModifiedRangeStorage> ModifiedRangeStorage = new("DPA.ModifiedRangeStorage");
    public static readonly DataConstant<Action> RequestFocusInSearch = new("DPA.RequestFocusInSearch");
    public static readonly DataConstant<Action<IssueId>> MarkAsFixed = new("DPA.MarkAsFixed");
  }
}
