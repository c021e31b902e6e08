// Stands in for the IDE's project model view: the solution explorer's tree of items, each with the id the frontend knows it by.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class ProjectModelViewHost
{
  private readonly ConcurrentDictionary<object, int> myIds = new();
  private readonly Dictionary<object, List<object>> myChildren = new();
  private int myLastId;

  public int GetIdByItem(object item) => myIds.GetOrAdd(item, _ => Interlocked.Increment(ref myLastId));

  public bool HasItem(object item)
  {
    lock (myChildren) return myChildren.ContainsKey(item);
  }

  public void AddItem(object item, object parent)
  {
    lock (myChildren)
    {
      if (!myChildren.TryGetValue(parent, out var siblings)) myChildren[parent] = siblings = new List<object>();
      siblings.Add(item);
      myChildren.TryAdd(item, new List<object>());
    }
  }

  public IReadOnlyList<object> GetChildrenItems(object parent)
  {
    lock (myChildren) return myChildren.TryGetValue(parent, out var children) ? children.ToList() : new List<object>();
  }

  public void RemoveItemIfExists(object item)
  {
    lock (myChildren)
    {
      if (!myChildren.Remove(item, out var children)) return;
      foreach (var siblings in myChildren.Values) siblings.Remove(item);
      foreach (var child in children) RemoveItemIfExists(child);
    }
  }

  /// <summary>The frontend is told of changed items; the frontend's tree is not modelled here.</summary>
  public void UpdateItemIfExists(object item)
  {
  }

  /// <summary>Groups changes into one for the frontend until disposed.</summary>
  public IDisposable CreateBatchCookie() => new BatchCookie();

  private sealed class BatchCookie : IDisposable
  {
    public void Dispose()
    {
    }
  }
}
