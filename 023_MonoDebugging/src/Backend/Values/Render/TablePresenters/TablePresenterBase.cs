/*
 * Adapts the untyped table presenter interface to one role type. Each public entry point casts the
 * role to TRole and forwards to an abstract member that the derived presenter supplies.
 * IsApplicable is the only entry point that tests the role's type first, so callers must ask it
 * before the others; a role of another type makes their casts throw. The injected services are
 * kept in protected fields so derived presenters can use them without the properties.
 * GetAdditionalCollectionInfo is left untyped and receives the role as it is.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.Render.ChildrenRenderers;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

/// <summary>
/// A table presenter for values of one role type: it applies only to values with that role, and then as the
/// derived presenter decides. A filtered table is a filtered sequence, so the enumerable presenter shows it.
/// </summary>
public abstract class TablePresenterBase<TValue, TRole> : ITablePresenter<TValue>
  where TValue : class
  where TRole : class, IValueRole
{
  /// <summary>
  /// These are backing fields for the injected properties below. They are protected so that derived
  /// presenters can read them directly.
  /// </summary>
  protected IValueServicesFacade<TValue> myValueServicesFacade;
  protected DebuggerTypeProxyChildrenRenderer<TValue> myDebuggerTypeProxyChildrenRenderer;
  protected EnumerableChildrenRenderer<TValue> myEnumerableChildrenRenderer;

  [Injected] public IValueServicesFacade<TValue> ValueServicesFacade { get => myValueServicesFacade; set => myValueServicesFacade = value; }
  [Injected] public DebuggerTypeProxyChildrenRenderer<TValue> DebuggerTypeProxyChildrenRenderer { get => myDebuggerTypeProxyChildrenRenderer; set => myDebuggerTypeProxyChildrenRenderer = value; }
  [Injected] public EnumerableChildrenRenderer<TValue> EnumerableChildrenRenderer { get => myEnumerableChildrenRenderer; set => myEnumerableChildrenRenderer = value; }
  /// <summary>
  /// This presenter has no backing field. ApplyFilter returns it as the presenter for filtered
  /// tables.
  /// </summary>
  [Injected] public EnumerableTablePresenter<TValue> EnumerableTablePresenter { get; set; }

  /// <summary>
  /// Defaults to 0. Derived presenters override it to rank themselves.
  /// </summary>
  public virtual int Priority => 0;

  /// <summary>
  /// Called only after the role has passed the TRole type test.
  /// </summary>
  protected abstract bool IsApplicable(TRole role, IPresentationOptions options);

  protected abstract IEnumerable<ColumnNameType> ColumnNames(TRole role, IUserDataHolder dataHolder, IPresentationOptions options, IStackFrame stackFrame, CancellationToken token);

  /// <summary>
  /// The typed form takes stack frame, options and table options in a different order than the
  /// public Cell. The public Cell reorders the arguments when it forwards.
  /// </summary>
  protected abstract IValue Cell(TRole role, IUserDataHolder dataHolder, IStackFrame stackFrame, IPresentationOptions options,
    ITablePresenterOptions tablePresenterOptions, int row, int col, CancellationToken token);

  /// <summary>
  /// The typed Row is public and abstract. The untyped overload below forwards to it after a cast.
  /// </summary>
  public abstract IValue Row(TRole role, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions, IStackFrame stackFrame,
    IPresentationOptions options, int row, CancellationToken token);

  /// <summary>
  /// Untyped, so a derived presenter must cast the role itself.
  /// </summary>
  public abstract DebuggerAdditionalCollectionInfoBase GetAdditionalCollectionInfo(IUserDataHolder holder, IPresentationOptions options,
    CancellationToken token, IStackFrame stackFrame, IValueRole role);

  public abstract uint GetRowsCount(TRole valueRole, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions,
    IPresentationOptions options, IStackFrame frame, CancellationToken token);

  /// <summary>
  /// The type test runs first, so the typed IsApplicable never sees a role of the wrong kind.
  /// </summary>
  public bool IsApplicable(IValueRole role, IPresentationOptions options) => role is TRole typedRole && IsApplicable(typedRole, options);

  /// <summary>
  /// Casts without checking, so IsApplicable must have accepted the role.
  /// </summary>
  public IEnumerable<ColumnNameType> ColumnNames(IValueRole role, IUserDataHolder dataHolder, IPresentationOptions options, IStackFrame stackFrame, CancellationToken token) =>
    ColumnNames((TRole)role, dataHolder, options, stackFrame, token);

  /// <summary>
  /// Forwards with the parameters reordered: the public (tablePresenterOptions, stackFrame,
  /// options) becomes (stackFrame, options, tablePresenterOptions).
  /// </summary>
  public IValue Cell(IValueRole role, IUserDataHolder scratch, ITablePresenterOptions tablePresenterOptions, IStackFrame stackFrame,
    IPresentationOptions options, int row, int col, CancellationToken token) =>
    Cell((TRole)role, scratch, stackFrame, options, tablePresenterOptions, row, col, token);

  public IValue Row(IValueRole role, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions, IStackFrame stackFrame,
    IPresentationOptions options, int row, CancellationToken token) =>
    Row((TRole)role, userDataHolder, tablePresenterOptions, stackFrame, options, row, token);

  /// <summary>
  /// Ignores all its arguments and returns the injected enumerable presenter. A derived presenter
  /// overrides this to filter differently.
  /// </summary>
  public virtual ITablePresenter<TValue> ApplyFilter(IValueRole valueRole, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions,
    IPresentationOptions options, IStackFrame frame, CancellationToken token) => EnumerableTablePresenter;

  /// <summary>
  /// Casts without checking, like the other untyped forwarders.
  /// </summary>
  public uint GetRowsCount(IValueRole valueRole, IUserDataHolder userDataHolder, ITablePresenterOptions tablePresenterOptions,
    IPresentationOptions options, IStackFrame frame, CancellationToken token) =>
    GetRowsCount((TRole)valueRole, userDataHolder, tablePresenterOptions, options, frame, token);
}
