/*
 * Provides a shell-level IMainWindow with no real window behind it: the primary and active window
 * both expose a NullMainWindow, and top-level windows go to a fresh CollectionEvents.
 */
using System.Windows.Forms;
using JetBrains.Application;
using JetBrains.Application.StdApplicationUI;
using JetBrains.DataFlow;

namespace JetBrains.Profilers.Components;

[ShellComponent]
public class HiddenMainWindow : IMainWindow, IMainWindow<IWin32Window>
{
  public HiddenMainWindow()
  {
    var primaryWindow = new Property<IWin32Window>("HiddenMainWindow", new NullMainWindow());
    var windows = new CollectionEvents<IWin32Window>("HiddenMainWindow");
    TopLevelWindows = windows;
    // ActiveWindow and PrimaryWindow are one Property instance, so a value set through either is
    // seen through both.
    ActiveWindow = primaryWindow;
    PrimaryWindow = primaryWindow;
  }
  
  public IProperty<IWin32Window> PrimaryWindow { get; }

  public IProperty<IWin32Window> ActiveWindow { get; }
  
  public ICollectionEvents<IWin32Window> TopLevelWindows { get; }
}
