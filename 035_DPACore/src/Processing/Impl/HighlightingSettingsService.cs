/*
 * Exposes the application-wide highlighting setting as a viewable boolean that stays in sync for
 * the given lifetime. Change notifications arrive on the primary apartment obtained from the shell
 * locks.
 */
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class HighlightingSettingsService : IHighlightingSettingsService
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<HighlightingSettingsService>();

    public ViewableProperty<bool> HighlightingsEnabled { get; } = new();

    public HighlightingSettingsService(
      [NotNull] ISettingsStore settingsStore,
      [NotNull] IShellLocks locks,
      Lifetime lifetime)
    {
      var isHighlightingsEnabled = settingsStore
          .BindToContextLive(lifetime, ContextRange.ApplicationWide)
          .GetValueProperty2<DpaSettings, bool>(lifetime,
            DpaSettings.IsHighlightingsOnExpr,
            ApartmentForNotifications.Primary(locks));

      // Pushes the live setting into the public property, so subscribers see every later change
      // until the lifetime ends.
      isHighlightingsEnabled.Bind(lifetime, HighlightingsEnabled);
    }
  }
}
