/*
 * Avalonia application class that loads its own XAML on initialisation; the constructor first
 * forces PopupTools' static constructor to run.
 */
using System.Runtime.CompilerServices;
using Avalonia.Markup.Xaml;
using JetBrains.dotMemory.Avalonia.GUI.Common.Controls;
using JetBrains.dotMemory.Avalonia.GUI.Common.Services;
using JetBrains.dotMemory.Avalonia.GUI.Common.Styling;
using JetBrains.UI.Avalonia.Application;
using JetBrains.UI.Avalonia.Controls.Theming;
using JetBrains.UI.Avalonia.OldTheming;
using Avalonia.Styling;

namespace JetBrains.Profilers.Gui;

public class App : global::Avalonia.Application
{
  public App()
  {
    RuntimeHelpers.RunClassConstructor(typeof(UI.Avalonia.Utils.PopupTools).TypeHandle);
  }

  public override void Initialize()
  {
    AvaloniaXamlLoader.Load(this);
  }
}
