/*
 * Shows any value whose type implements System.Collections.IEnumerable as a table, pulling items
 * lazily from a children enumerator one row at a time. A cache stored in the user-data holder
 * under myCacheKey holds that enumerator, the element type and the rows fetched so far. GetCache
 * builds it on first use, and every other method goes through it. FetchDataIfNeeded extends the
 * rows up to a requested index, while LoadRow computes a row's cells only when a cell of that row
 * is first asked for. Counting rows drains the whole enumerator, so after GetRowsCount every row
 * sits in the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains;
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.Render.ChildrenRenderers;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

[DebuggerSessionComponent]
public class EnumerableTablePresenter<TValue> : TablePresenterBase<TValue, IObjectValueRole<TValue>> where TValue : class
{
  /// <summary>
  /// Passed to the column and cell helpers so they can log their own problems.
  /// </summary>
  private ILogger myLogger = Logging.Logger.GetLogger(typeof(EnumerableTablePresenter<>));
  private DebuggerTypeProxyChildrenRenderer<TValue> myProxyChildrenRenderer;
  /// <summary>
  /// One cache lives per holder, so a different holder enumerates the collection again from the
  /// start.
  /// </summary>
  private readonly Key<EnumerablePresenterCache> myCacheKey = new(nameof(EnumerableTablePresenter<TValue>));

  /// <summary>
  /// When a holder carries a string array under this key, LoadRow orders each row's cells by where
  /// their SimpleName appears in that array.
  /// </summary>
  public static Key<string[]> OrderMembersKey = new Key<string[]>("OrderMembersKey");

  protected override bool IsApplicable(IObjectValueRole<TValue> role, IPresentationOptions options)
  {
    // Generic collections match too, since IEnumerable<T> inherits the non-generic interface that
    // this recursive walk finds.
    return role.ReifiedType.MetadataType.GetBaseTypesAndInterfacesRecursively().Any(t => t.Is("System.Collections.IEnumerable"));
  }

  /// <summary>
  /// The first call fixes the children source and element type; later calls return that same object
  /// whatever role or options they pass.
  /// </summary>
  private EnumerablePresenterCache GetCache(IStackFrame stackFrame, IObjectValueRole<TValue> role, IUserDataHolder holder, IPresentationOptions options)
  {
    EnumerablePresenterCache? enumerableBrowserCache = holder.GetData(myCacheKey);
    if (enumerableBrowserCache != null)
      return enumerableBrowserCache;

    // Every child fetched through this cache uses these options, with array clustering and raw
    // DebuggerBrowsable nodes turned off.
    IPresentationOptions innerOptions = options.WithOverridden(x =>
    {
      x.ClusterArrays = false;
      x.RawNodeForDebuggerBrowsableValues = false;
    });

    IMetadataTypeLite enumerableTypeName = role.ReifiedType.MetadataType;
    // The enumerator is set up without cancellation; each fetch later checks its own caller's
    // token in FetchDataIfNeeded.
    CancellationToken token = CancellationToken.None;

    bool hasError;
    IMetadataTypeLite elementType = TablePresentersUtils.GetElementType(stackFrame, role, out _, out hasError);
    IEnumerator<IValueEntity> lazyChildrenEnumerator;
    if (hasError)
    {
      // As we haven't gotten a proper element type from .get_Item or .Current, let's at least get the cluster nodes, which include reconstructed types for primitive arrays, which in turn allows us to know the leaf item type.
      lazyChildrenEnumerator = myDebuggerTypeProxyChildrenRenderer.GetChildren2(role, enumerableTypeName, innerOptions, holder, token).GetEnumerator();
    }
    else
    {
      // With a known element type the content is enumerated directly, and type-proxy evaluation is
      // off, so rows are the items themselves.
      lazyChildrenEnumerator = myEnumerableChildrenRenderer
                               .GetEnumerableContentValueGroup(role, enumerableTypeName, innerOptions.WithOverridden(x => x.EvaluateDebuggerTypeProxy = false), holder, token)
                               .GetChildren(innerOptions, token).GetEnumerator();
    }

    // Nothing has been enumerated yet: Items starts empty and DataIsFullyLoaded starts false.
    EnumerablePresenterCache newCache = new(
      lazyChildrenEnumerator,
      elementType,
      new List<EnumerablePresenterCache.RoleAndValues>()
    );
    holder.PutData(myCacheKey, newCache);
    return newCache;
  }

  protected override IEnumerable<ColumnNameType> ColumnNames(IObjectValueRole<TValue> role, IUserDataHolder dataHolder, IPresentationOptions options, IStackFrame stackFrame, CancellationToken token)
  {
    EnumerablePresenterCache enumerableBrowserCache = GetCache(stackFrame, role, dataHolder, options);
    // Columns come from the cached element type alone, so every row shares one column set.
    return TablePresentersUtils.GetOneDimensionCollectionColumnNameType(enumerableBrowserCache.PresentedElementType, stackFrame, options, token, myLogger);
  }

  /// <summary>
  /// Requires that the row was already fetched into Items. For example, with order ["B","A"], a
  /// cell named B sorts before A because its index 0 is less than 1.
  /// </summary>
  void LoadRow(EnumerablePresenterCache presenterCache, IPresentationOptions options, int row, IStackFrame frame, IUserDataHolder userDataHolder, CancellationToken token)
  {
    IValue[] childrenAndSequenceIndexes = TablePresentersUtils.GetOneDimensionCollectionCellValues<TValue>((IValue)presenterCache.Items[row].RowData, presenterCache.PresentedElementType, frame, options, token, myValueServicesFacade, myLogger, userDataHolder, myDebuggerTypeProxyChildrenRenderer).ToArray();
    string[]? columns = userDataHolder.GetData(OrderMembersKey);
    if (columns != null)
      ArrayUtil.Sort(childrenAndSequenceIndexes, (a, b) => columns.IndexOf(a.SimpleName) - columns.IndexOf(b.SimpleName));

    // Filling ColumnData marks the row as loaded, since Cell only calls LoadRow while the list is
    // empty.
    presenterCache.Items[row].ColumnData.AddRange(childrenAndSequenceIndexes);
  }

  protected override IValue Cell(IObjectValueRole<TValue> role, IUserDataHolder userDataHolder, IStackFrame stackFrame, IPresentationOptions options,
    ITablePresenterOptions tablePresenterOptions,
    int row, int col, CancellationToken token)
  {
    // The non-safe call throws for an out-of-range row, so roleValue is never null here.
    var roleValue = EnsureRowLoaded(role, userDataHolder, stackFrame, options, row, token);
    if (roleValue.ColumnData.IsEmpty())
    {
      // Find the row in the cache.
      var presenterCache = GetCache(stackFrame, role, userDataHolder, options);
      // LoadRow fills the same RoleAndValues object that roleValue points to, so the columns are
      // visible through roleValue right after.
      LoadRow(presenterCache, options, row, stackFrame, userDataHolder, token);
    }

    // A col past the row's cell count fails in the list indexer.
    return roleValue.ColumnData.NotNull("roleValue.ColumnData")[col];
  }

  /// <summary>
  /// Fetches items up to index row when needed and returns that row. For example, with 3 cached
  /// items and row 5, it asks for 6; if the enumerator ends after one more, Count is 4, so safe
  /// mode returns null and otherwise CellsRowOutOfRangeException is thrown.
  /// </summary>
  EnumerablePresenterCache.RoleAndValues? EnsureRowLoaded(IObjectValueRole<TValue> role, IUserDataHolder userDataHolder, IStackFrame stackFrame, IPresentationOptions options,
    int row,
    CancellationToken token, bool safe = false)
  {
    var presenterCache = GetCache(stackFrame, role, userDataHolder, options);
    if (presenterCache.Items.Count <= row)
    {
      int desiredIndexRowCount = row + 1;

      FetchDataIfNeeded(desiredIndexRowCount, presenterCache, token);
      if (safe)
      {
        if (!CellsRowOutOfRangeException.IsValid((ICollection<EnumerablePresenterCache.RoleAndValues>)presenterCache.Items, row))
          return null;
      }
      else
      {
        CellsRowOutOfRangeException.ThrowIfNeeded((ICollection<EnumerablePresenterCache.RoleAndValues>)presenterCache.Items, row);
      }
    }

    return presenterCache.Items[row];
  }

  public override IValue Row(IObjectValueRole<TValue> role, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions, IStackFrame stackFrame, IPresentationOptions options, int row, CancellationToken token)
  {
    // The null-forgiving operator relies on the non-safe call throwing rather than returning null.
    var roleValue = EnsureRowLoaded(role, userDataHolder, stackFrame, options, row, token)!;
    return (IValue)roleValue.RowData;
  }

  public override DebuggerAdditionalCollectionInfoBase? GetAdditionalCollectionInfo(IUserDataHolder holder, IPresentationOptions options, CancellationToken token, IStackFrame stackFrame, IValueRole role)
  {
    return new DebuggerAdditionalCollectionInfo(
      TablePresentersUtils.GetElementType(stackFrame, (IValueRole<TValue>)role)
    );
  }

  int LoadAllRowsIfNeeded(IUserDataHolder holder, IPresentationOptions options, CancellationToken token, IStackFrame stackFrame, IObjectValueRole<TValue> role)
  {
    var cache = GetCache(stackFrame, role, holder, options);

    // Each pass asks for index i, which equals Items.Count once cached rows run out, so each pass
    // fetches at most one item until MoveNext returns false.
    for (int i = 0; i < int.MaxValue && !cache.DataIsFullyLoaded; i++)
    {
      EnsureRowLoaded(role, holder, stackFrame, options, i, token, safe: true);
    }

    return cache.Items.Count;
  }

  public override uint GetRowsCount(IObjectValueRole<TValue> valueRole, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions, IPresentationOptions options, IStackFrame frame, CancellationToken token)
  {
    return (uint)LoadAllRowsIfNeeded(userDataHolder, options, token, frame, valueRole);
  }


  /// <summary>
  /// Items grows only in FetchDataIfNeeded, and DataIsFullyLoaded turns true once the enumerator is
  /// exhausted.
  /// </summary>
  record EnumerablePresenterCache(IEnumerator<IValueEntity> LazyChildrenEnumerator, IMetadataTypeLite PresentedElementType, List<EnumerablePresenterCache.RoleAndValues> Items)
  {
    /// <summary>
    /// RowData is the enumerated entity; ColumnData stays empty until LoadRow fills it.
    /// </summary>
    internal record RoleAndValues(IValueEntity RowData, List<IValue> ColumnData);

    public bool DataIsFullyLoaded = false;
  }

  static void FetchDataIfNeeded(int ceiling, EnumerablePresenterCache cache, CancellationToken token)
  {
    // When Count equals ceiling, the loop below runs zero times, so that case also adds nothing.
    if (cache.DataIsFullyLoaded || cache.Items?.Count > ceiling)
    {
      return;
    }

    for (int i = cache.Items.Count; i < ceiling && !cache.DataIsFullyLoaded; i++)
    {
      // Items fetched before a cancellation stay in the cache, and a later call resumes from
      // Items.Count.
      token.ThrowIfCancellationRequested();

      bool hasNext;
      try
      {
        // This call will populate cache.LazyChildrenEnumerator.Current, but not the actual data behind the row, it appears
        hasNext = cache.LazyChildrenEnumerator.MoveNext();
      }
      catch (Exception e)
      {
        // Any failure while enumerating the debuggee value reaches callers as this single
        // exception type.
        throw new ExceptionOnObtainingCellsDataException(e);
      }

      if (!hasNext)
      {
        cache.DataIsFullyLoaded = true;
        return;
      }

      cache.Items.Add(new EnumerablePresenterCache.RoleAndValues(
        cache.LazyChildrenEnumerator.Current,
        new List<IValue>())
      );
    }
  }
}
