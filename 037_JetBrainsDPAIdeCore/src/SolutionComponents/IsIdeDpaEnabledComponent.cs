/*
 * Mirrors the application-wide DPA enabled setting into a viewable property that others can
 * observe, and writes changes back through the same settings binding. Both bindings live for the
 * lifetime passed to the constructor.
 */
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using DPA.Core.Settings;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [SolutionComponent]
  public class IsIdeDpaEnabledComponent
  {
    private readonly IProperty<bool> myIsEnabledProperty;
    private readonly ViewableProperty<bool> myIsEnabled = new ViewableProperty<bool>();

    public IsIdeDpaEnabledComponent(Lifetime lifetime, [NotNull] ISettingsStore settingsStore, [NotNull] IShellLocks locks)
    {
      // Binds at application-wide scope, so the flag is shared across solutions rather than stored
      // per solution.
      var ideSettingsStoreLive = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
      // Setting-change notifications are delivered on the primary apartment of the shell locks.
      myIsEnabledProperty = ideSettingsStoreLive.GetValueProperty2<DpaSettings, bool>(lifetime,
        DpaSettings.IsEnabledExpr,
        ApartmentForNotifications.Primary(locks));

      // Pushes every setting value into myIsEnabled for as long as the lifetime lasts. Readers see
      // the setting rather than a separate copy.
      myIsEnabledProperty.FlowIntoRd(lifetime, myIsEnabled);
    }

    public IReadonlyProperty<bool> IsEnabled => myIsEnabled;

    public void SetEnabled(bool enabled)
    {
      // Writes through the settings property, so the new value reaches IsEnabled by the same flow
      // as any other settings change.
      myIsEnabledProperty.SetValue(enabled);
    }
  }
}
