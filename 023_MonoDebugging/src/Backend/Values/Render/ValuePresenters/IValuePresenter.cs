using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters {
  /// <summary>
  /// Chosen by order and applicability; a null result from PresentValue means the presenter does
  /// not apply.
  /// </summary>
  public interface IValuePresenter<TValue> : IOrdered, IApplicable<IValueRole, IMetadataTypeLite, IPresentationOptions, IUserDataHolder> {
    /// <summary>
    /// If returns null - it is considered, that this presenter is not applicable for the given value role.
    /// </summary>
    [CanBeNull]
    IValuePresentation PresentValue(IValueRole valueRole, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token);
  }
}
