/*
 * Named container of value entities shown as an expandable group node. Its key presentation uses
 * the name with the Group origin kind, its value presentation is empty, and its children are
 * returned exactly as passed in.
 */
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.Values
{
  public class SimpleEntityGroup : IValueGroup
  {
    private readonly string myName;
    private readonly IEnumerable<IValueEntity> myChildren;
    /// <summary>
    /// The sequence is stored, not materialized, so a lazy enumerable is enumerated again on each
    /// GetChildren call. IsTop defaults to false.
    /// </summary>
    public SimpleEntityGroup(string name, IEnumerable<IValueEntity> children, bool isTop = false)
    {
      myName = name;
      myChildren = children;
      IsTop = isTop;
    }

    public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default)
    {
      return new ValueKeyPresentation(myName, ValueOriginKind.Group, ValueFlags.None, null, null);
    }

    public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default)
    {
      return SimplePresentation.EmptyPresentation;
    }
    
    public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default)
    {
      return myChildren;
    }

    public string SimpleName => myName;
    public bool IsTop { get; }
  }
}
