/*
 * Avalonia behavior that, while attached to an application, loads a theme each time the theme
 * loader's selected theme changes. The subscription lives in a nested lifetime created on attach
 * and ended on detach.
 */
using System;
using Avalonia.Xaml.Interactivity;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.UI.Avalonia.OldTheming;

namespace JetBrains.AvaloniaExternal.Host.Theming
{
  using Application = Avalonia.Application;

  public class HandleThemeChangesBehavior : Behavior<Application>
  {
    [NotNull]
    private readonly IThemeLoader _themeLoader;
    private LifetimeDefinition _lifetimeDef;

    public HandleThemeChangesBehavior([NotNull] IThemeLoader themeLoader)
    {
      _themeLoader = themeLoader ?? throw new ArgumentNullException(nameof(themeLoader));
    }

    protected override void OnAttached()
    {
      if (AssociatedObject == null || _themeLoader == null) return;

      // Nested in Eternal, so only OnDetaching ends the subscription.
      _lifetimeDef = Lifetime.Eternal.CreateNested();

      _themeLoader.ThemeSelected.Advise(_lifetimeDef.Lifetime, selectedTheme => { _themeLoader.LoadTheme(selectedTheme); });
    }

    protected override void OnDetaching()
    {
      if (AssociatedObject == null) return;

      // Terminating the definition drops the ThemeSelected subscription, so no further themes are
      // loaded.
      _lifetimeDef.Terminate();
    }
  }
}
