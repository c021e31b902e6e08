/*
 * Lets presenters be written against one role type. The untyped interface members test or cast the
 * role, then call typed members that derived classes override.
 */
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters
{
  /// <summary>
  /// A presenter for values of one role type: it applies only to values with that role, and then as
  /// the derived presenter decides.
  /// </summary>
  public abstract class ValuePresenterBase<TValue, TRole> : IValuePresenter<TValue>
    where TValue : class
    where TRole : class, IValueRole
  {
    /// <summary>
    /// Derived presenters reach the session's value services here.
    /// </summary>
    [Injected]
    public IValueServicesFacade<TValue> ValueServices { get; set; }

    public virtual int Priority => 0;

    public abstract IValuePresentation PresentValue(TRole valueRole, IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token);

    /// <summary>
    /// By default any role of type TRole is accepted. Derived presenters override this to narrow
    /// the choice further.
    /// </summary>
    public virtual bool IsApplicable(TRole role, IMetadataTypeLite instanceType, IPresentationOptions options,
      IUserDataHolder dataHolder) => true;

    /// <summary>
    /// Casts without checking, so a role of another type throws. It must be called only after
    /// IsApplicable returned true.
    /// </summary>
    public IValuePresentation PresentValue(IValueRole valueRole, IMetadataTypeLite instanceType,
      IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token) =>
      PresentValue((TRole)valueRole, instanceType, options, dataHolder, token);

    /// <summary>
    /// The role must be a TRole before the typed check runs.
    /// </summary>
    public bool IsApplicable(IValueRole role, IMetadataTypeLite instanceType, IPresentationOptions options,
      IUserDataHolder dataHolder) => role is TRole typedRole && IsApplicable(typedRole, instanceType, options, dataHolder);
  }
}
