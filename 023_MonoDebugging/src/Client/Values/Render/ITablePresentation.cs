/*
 * Describes a collection shown as a table: its column names, single cells, whole rows, a row count
 * and extra collection info. Every call takes the presentation options and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Backend.Values.Render.TablePresenters;

namespace Mono.Debugging.Client.Values.Render
{
  public interface ITablePresentation
  {
    IEnumerable<ColumnNameType> GetColumnNames(IPresentationOptions options, CancellationToken token);
    IValue GetCell(int row, int col, IPresentationOptions options, ITablePresenterOptions tablePresenterOptions, CancellationToken token);
    IValue GetRow(int row, IPresentationOptions options, ITablePresenterOptions tablePresenterOptions, CancellationToken token);
    DebuggerAdditionalCollectionInfoBase GetCollectionAdditionalInfo(IPresentationOptions options, CancellationToken token);
    /// <summary>
    /// The count is unsigned while GetRow and GetCell take int indices, so a caller must keep the
    /// count within int range before indexing.
    /// </summary>
    uint GetRowsCount(IPresentationOptions options, ITablePresenterOptions tablePresenterOptions, CancellationToken token);
  }
}
