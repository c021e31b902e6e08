/*
 * Serves table cells, rows and counts for a debugger value by delegating to a table presenter with
 * a fixed role and stack frame. When the table options carry a filter expression, a filtered
 * presenter and role are built once and cached until the expression changes; otherwise the
 * original pair is used. One user data holder is passed to every presenter call, so the presenter
 * can keep state across calls. A helper gathers a block of cells row by row and falls back to a
 * partial result or an error message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.Values.Render.TablePresenters;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.Values.Render
{
  public class TablePresentation<TValue> : ITablePresentation where TValue : class
  {
    private ITablePresenter<TValue> myOriginalPresenter;
    private IValueRole myOriginalValueRole;
    private IStackFrame myStackFrame;
    /// <summary>
    /// Holds the last filter built: its expression, the role to read through and the presenter to
    /// use. It is replaced when a different expression arrives and is never cleared.
    /// </summary>
    private FilterData? myFilterData;
    
    /// <summary>
    /// Created once per presentation and shared by every presenter call, including column names and
    /// filtering.
    /// </summary>
    private readonly JetBrains.Util.IUserDataHolder myUserDataHolder;
    
    public TablePresentation(ITablePresenter<TValue>  presenter, IValueRole role, IStackFrame stackFrame)
    {
      myOriginalPresenter = presenter;
      myOriginalValueRole = role;
      myStackFrame = stackFrame;
      myUserDataHolder = new JetBrains.Util.UserDataHolder();
    }

    public IEnumerable<ColumnNameType> GetColumnNames(IPresentationOptions options, CancellationToken token)
    {
      // Column names always come from the original presenter and role, even when a filter is
      // active.
      return myOriginalPresenter.ColumnNames(myOriginalValueRole, myUserDataHolder, options, myStackFrame, token);
    }

    public IValue GetCell(int row, int col, IPresentationOptions options, ITablePresenterOptions tablePresenterOptions, CancellationToken token)
    {
      var (presenterToUse, roleToUse) = GetPresenterAndRoleToUse(options, tablePresenterOptions, token);
      return presenterToUse.Cell(roleToUse, myUserDataHolder, tablePresenterOptions, myStackFrame, options, row, col, token);
    }

    private (ITablePresenter<TValue> presenter, IValueRole role) GetPresenterAndRoleToUse(IPresentationOptions options, ITablePresenterOptions tablePresenterOptions, CancellationToken token)
    {
      var filterData = GetFilterDataIfNeeded(options, tablePresenterOptions, token);
      if (filterData is not null)
      {
        return (filterData.Presenter, filterData.ValueRole);
      }
      return (myOriginalPresenter, myOriginalValueRole);
    }

    /// <summary>
    /// Uses the cached filter without consulting the current options, so a filter applied earlier
    /// still applies here even if later requests had none.
    /// </summary>
    private (ITablePresenter<TValue> presenter, IValueRole role) GetLastPresenterAndRoleToUse()
    {
      var filterData = myFilterData;
      if (filterData is not null)
        return (filterData.Presenter, filterData.ValueRole);
      return (myOriginalPresenter, myOriginalValueRole);
    }
    
    public IValue GetRow(int row, IPresentationOptions options, Mono.Debugging.Backend.Values.Render.TablePresenters.ITablePresenterOptions tablePresenterOptions, CancellationToken token)
    {
      var (presenterToUse, roleToUse) = GetPresenterAndRoleToUse(options, tablePresenterOptions, token);
      
      return presenterToUse.Row(roleToUse, myUserDataHolder, tablePresenterOptions, myStackFrame, options, row, token);
    }
    
    public DebuggerAdditionalCollectionInfoBase? GetCollectionAdditionalInfo(IPresentationOptions options, CancellationToken token)
    {
      var (presenterToUse, roleToUse) = GetLastPresenterAndRoleToUse();
      
      return presenterToUse.GetAdditionalCollectionInfo(myUserDataHolder, options, token, myStackFrame, roleToUse);
    }

    public uint GetRowsCount(IPresentationOptions options, ITablePresenterOptions tablePresenterOptions, CancellationToken token)
    {
      var (presenterToUse, roleToUse) = GetPresenterAndRoleToUse(options, tablePresenterOptions, token);
      
      return presenterToUse.GetRowsCount(roleToUse, myUserDataHolder, tablePresenterOptions, options, myStackFrame, token);
    }

    private FilterData? GetFilterDataIfNeeded(IPresentationOptions options, ITablePresenterOptions tablePresenterOptions, CancellationToken token)
    {
      // No filter means the original pair is used; the cache is left in place.
      var filter = tablePresenterOptions.Filter;
      if (filter is null)
        return null;
      // The same expression string reuses the cached filter, so filtering runs once per distinct
      // expression.
      if (myFilterData?.Expression == filter)
        return myFilterData;
      // The original role must be an IValueRole<TValue>; the cast throws otherwise.
      var objectValueRole = (IValueRole<TValue>) myOriginalValueRole;
      var presenter = myOriginalPresenter.ApplyFilter(objectValueRole, myUserDataHolder, tablePresenterOptions, options, myStackFrame, token);
      IValueRole valueRoleToUse;
      // Presenters that can turn the value into an IEnumerable supply the filtered role
      // themselves; for other presenters, the filter expression is applied to the value as an
      // enumerable.
      if (myOriginalPresenter is IToIEnumerableTransformer<TValue> enumerableTransformerPresenter)
      {
        valueRoleToUse = enumerableTransformerPresenter.TransformToIEnumerable(tablePresenterOptions, myUserDataHolder, options, token, myStackFrame, (IObjectValueRole<TValue>) objectValueRole);
      }
      else
      {
        valueRoleToUse = TablePresentersUtils.ApplyFilterToEnumerable(myStackFrame, objectValueRole, filter, options);
      }

      myFilterData = new FilterData(filter, valueRoleToUse, presenter);
      return myFilterData;
    }


    private record FilterData(string Expression, IValueRole ValueRole, ITablePresenter<TValue> Presenter);
  }

  public static class TablePresentationEx
  {
    /// <summary>
    /// Reads rowCount by colCount cells, row by row. Running past the last row returns the cells
    /// gathered so far; any other error discards them and returns the full message. For example, 3
    /// rows by 2 columns that fail at row 2, column 0 return 4 cells.
    /// </summary>
    public static OneOf<IEnumerable<IValue>, string> GetCells(this ITablePresentation tablePresentation, ILogger logger, IPresentationOptions options, TablePresenterOptions tablePresenterOptions, int rowCount, int colCount, CancellationToken token)
    {
      var cells = new List<IValue>();
      for (int row = 0; row < rowCount; row++)
      {
        for (int col = 0; col < colCount; col++)
        {
          try
          {
            cells.Add(tablePresentation.GetCell(row, col, options, tablePresenterOptions, token));
          }
          catch (CellsRowOutOfRangeException)
          {
            logger.Info($"Requested {rowCount} rows, received {cells.Count} rows. Exiting with exception");
            return cells;
          }
          catch (Exception e)
          {
            return e.FullMessage();
          }
        }
      }

      logger.Info($"All requested {rowCount} rows are received");
      return cells;
    }
  }
}
