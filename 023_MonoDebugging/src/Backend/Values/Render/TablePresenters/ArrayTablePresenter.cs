/*
 * Shows a one-dimensional debuggee array as a table in which each row is one element and the
 * columns come from the element type through shared helpers. Cell values are computed lazily, a
 * whole row at a time, and kept in a scratch record stored on the caller's user-data holder under
 * this presenter's key. Repeated Cell calls for the same row and holder therefore reuse earlier
 * results. Row values and the row count are read straight from the array role without this cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Diagnostics;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using JetBrains.Util;
using static Mono.Debugging.Backend.Values.Render.TablePresenters.TablePresentersUtils;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

[DebuggerSessionComponent]
public class ArrayTablePresenter<TValue> : TablePresenterBase<TValue, IArrayValueRole<TValue>>
  where TValue : class
{
  /// <summary>
  /// Holds one entry per array element; a null entry means that row's cells have not been computed
  /// yet.
  /// </summary>
  public record ComplexTypeCollectionScratch(IValueEntity[][] Values);
  private ILogger myLog = Logging.Logger.GetLogger(typeof(ArrayTablePresenter<>));
  private IValueServicesFacade<TValue> myValueServices;
  /// <summary>
  /// Key for storing the scratch on a holder, so each holder carries at most one scratch for this
  /// presenter.
  /// </summary>
  private readonly Key<ComplexTypeCollectionScratch> myCacheKey = new(nameof(ArrayTablePresenter<TValue>));

  /// <summary>
  /// Returns the scratch already on the holder, or creates one sized to the first dimension and
  /// stores it. For example, an array of length 5 gets 5 null row slots.
  /// </summary>
  public ComplexTypeCollectionScratch GetCachedData
    (IUserDataHolder holder, IArrayValueRole<TValue> role)
  {
    var complexTypeCollectionScratch = holder.GetData(myCacheKey);
    if (complexTypeCollectionScratch is not null)
      return complexTypeCollectionScratch;

    var data = new ComplexTypeCollectionScratch(new IValueEntity[role.Dimensions[0]][]);
    holder.PutData(myCacheKey, data);
    return data;
  }

  /// <summary>
  /// Only rank-1 arrays qualify; multi-dimensional arrays are not presented by this class.
  /// </summary>
  protected override bool IsApplicable(IArrayValueRole<TValue> role, IPresentationOptions options) =>
    role.Rank == 1;

  protected override IEnumerable<ColumnNameType> ColumnNames(IArrayValueRole<TValue> role, IUserDataHolder dataHolder,
    IPresentationOptions options, IStackFrame stackFrame, CancellationToken token)
  {
    return GetOneDimensionCollectionColumnNameType(role.ElementType, stackFrame, options, token, myLog);
  }
  private void LoadRow(IArrayValueRole<TValue> role, ComplexTypeCollectionScratch cache,
    IPresentationOptions options, int row, IStackFrame stackFrame,
    IUserDataHolder holder, CancellationToken token)
  {
    var arrayElementReference = role.GetElementReference(row);
    var elementMetadataType = role.ReifiedType.MetadataType.ElementType;
    // Computes every column value for this element in one pass and stores them as an array indexed
    // by column.
    cache.Values[row] = GetOneDimensionCollectionCellValues
        (arrayElementReference.ToValue(myValueServicesFacade), elementMetadataType, stackFrame, options,
          token, myValueServicesFacade, myLog, holder, myDebuggerTypeProxyChildrenRenderer)
      .ToArray();
  }

  protected override IValue Cell(IArrayValueRole<TValue> role, IUserDataHolder dataHolder,
    IStackFrame stackFrame, IPresentationOptions options,
    ITablePresenterOptions tablePresenterOptions, int row, int col, CancellationToken token)
  {
    var cache = GetCachedData(dataHolder, role);
    // Rejects a row at or past the cache length before the row slot is indexed.
    CellsRowOutOfRangeException.ThrowIfNeeded(cache.Values, row);
    if (cache.Values[row] is null)
    {
      // Fills the slot on first access; later calls for the same row skip this step.
      LoadRow(role, cache, options, row, stackFrame, dataHolder, token);
    }

    // Cached entries are typed as IValueEntity, so the cell is cast to IValue on return.
    return (IValue)cache.Values.NotNull("Expected to be initialized in LoadRow")[row][col];
  }

  public override IValue Row(IArrayValueRole<TValue> role, IUserDataHolder userDataHolder,
                             ITablePresenterOptions tablePresenterOptions,
                             IStackFrame stackFrame, IPresentationOptions options, int row, CancellationToken token)
  {
    // Builds the element value on every call, bypassing the row cache.
    return role.GetElementReference(row).ToValue(myValueServicesFacade);
  }

  public override DebuggerAdditionalCollectionInfoBase GetAdditionalCollectionInfo(IUserDataHolder holder,
    IPresentationOptions options, CancellationToken token, IStackFrame stackFrame, IValueRole role) =>
    new DebuggerAdditionalCollectionInfo(GetElementType(stackFrame, (IValueRole<TValue>)role));

  /// <summary>
  /// The row count is the length of the first dimension, which matches the cache size.
  /// </summary>
  public override uint GetRowsCount(IArrayValueRole<TValue> valueRole, IUserDataHolder userDataHolder,
    ITablePresenterOptions tablePresenterOptions,
    IPresentationOptions options, IStackFrame frame, CancellationToken token) => (uint)valueRole.Dimensions[0];
}
