/*
 * Declares the contract for showing a debugged collection value as a table. A presenter is ordered
 * and tested for applicability against a value role and presentation options. It then supplies
 * column names, a row count, single rows and single cells, and extra collection info, and can
 * return a filtered presenter. Every call takes a scratch data holder, the stack frame and a
 * cancellation token. IToIEnumerableTransformer maps an object role to another object role of the
 * same value type, never null by its annotation.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters {
  public interface ITablePresenter<TValue> : IOrdered, IApplicable<IValueRole, IPresentationOptions> {
    IEnumerable<ColumnNameType> ColumnNames(IValueRole role, IUserDataHolder dataHolder, IPresentationOptions options, IStackFrame stackFrame, CancellationToken token);

    /// <summary>
    /// May return null instead of a value for the given row and column.
    /// </summary>
    [CanBeNull]
    IValue Cell(IValueRole role, IUserDataHolder scratch, ITablePresenterOptions tablePresenterOptions, IStackFrame stackFrame, IPresentationOptions options, int row, int col, CancellationToken token);

    [CanBeNull]
    IValue Row(IValueRole role, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions, IStackFrame stackFrame, IPresentationOptions options, int row, CancellationToken token);

    /// <summary>
    /// May return null instead of a filtered presenter of the same value type.
    /// </summary>
    [CanBeNull]
    ITablePresenter<TValue> ApplyFilter(IValueRole valueRole, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions, IPresentationOptions options, IStackFrame frame, CancellationToken token);

    DebuggerAdditionalCollectionInfoBase GetAdditionalCollectionInfo(IUserDataHolder holder, IPresentationOptions options, CancellationToken token, IStackFrame stackFrame, IValueRole role);

    /// <summary>
    /// The count is unsigned, so a table never reports a negative row count.
    /// </summary>
    uint GetRowsCount(IValueRole valueRole, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions, IPresentationOptions options, IStackFrame frame, CancellationToken token);
  }

  public interface IToIEnumerableTransformer<TValue> where TValue : class {
    [NotNull]
    IObjectValueRole<TValue> TransformToIEnumerable(ITablePresenterOptions tablePresenterOptions, IUserDataHolder holder, IPresentationOptions options, CancellationToken token, IStackFrame stackFrame, IObjectValueRole<TValue> role);
  }
}
