/*
 * Holds a fixed tree of check ids. The root covers every issue type, its three groups cover
 * memory, database and web, and each leaf is one issue type. A node's IssueTypes flattens its
 * subtree, so a group's key covers all the leaves beneath it. Find maps a check id back to its
 * node.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Resources;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// The check ids a suppress-message attribute names: one for all issues, one per group of issue types and one per
  /// issue type. An attribute whose check id is a node's key suppresses the issue types under that node.
  /// </summary>
  public static class InspectionsSuppressTree
  {
    public abstract class Node
    {
      protected Node(string key, string description)
      {
        Key = key;
        Description = description;
      }

      public string Key { get; }
      public string Description { get; }
      public JetBrains.UI.Icons.IconId Icon => DPA.Core.resources.DpaCore.ThemedIcons.DpaCoreThemedIcons.ToolWindowIcon.Id;

      public abstract IEnumerable<IssueType> IssueTypes { get; }

      /// <summary>
      /// Searches depth-first, checking a node before its children. It returns this node on a
      /// match, else the first child subtree that yields one. An issue node that doesn't match
      /// gives null, as does a null or unknown key.
      /// </summary>
      public Node Find(string key) => key == Key ? this : (this as GroupNode)?.Children.Select(child => child.Find(key)).FirstOrDefault(node => node != null);
    }

    public class GroupNode : Node
    {
      public GroupNode(string key, string description, params Node[] children) : base(key, description) => Children = children;

      public string ActionText => string.Format(Strings.Suppress_IssueTypeActionText_Template, Description);
      public IReadOnlyList<Node> Children { get; }
      /// <summary>
      /// Recursive. For the root this yields all ten leaf issue types, each once, since each type
      /// sits in a single leaf.
      /// </summary>
      public override IEnumerable<IssueType> IssueTypes => Children.SelectMany(child => child.IssueTypes);
    }

    public class IssueNode : Node
    {
      public IssueNode(string key, IssueType issueType) : base(key, issueType.PresentName()) => IssueType = issueType;

      public IssueType IssueType { get; }
      public override IEnumerable<IssueType> IssueTypes => new[] { IssueType };
    }

    /// <summary>
    /// Each group's key comes just before its children's keys. For example, Find("DPA0005") returns
    /// the database group, whose IssueTypes are the four SQL issue types.
    /// </summary>
    public static readonly GroupNode All = new GroupNode("DPA0000", Strings.Suppress_Group_All,
      new GroupNode("DPA0001", Strings.Suppress_Group_Memory,
        new IssueNode("DPA0002", IssueType.AllocationClosure),
        new IssueNode("DPA0003", IssueType.AllocationLoh),
        new IssueNode("DPA0004", IssueType.AllocationTopSoh)),
      new GroupNode("DPA0005", Strings.Suppress_Group_Database,
        new IssueNode("DPA0006", IssueType.SqlCommandCount),
        new IssueNode("DPA0007", IssueType.SqlRecordCount),
        new IssueNode("DPA0008", IssueType.SqlConnectionCount),
        new IssueNode("DPA0009", IssueType.SqlCommandDuration)),
      new GroupNode("DPA0010", Strings.Suppress_Group_Web,
        new IssueNode("DPA0011", IssueType.AspControllerActionDuration),
        new IssueNode("DPA0012", IssueType.AspHandlerDuration),
        new IssueNode("DPA0013", IssueType.AspViewComponentDuration)));
  }
}
