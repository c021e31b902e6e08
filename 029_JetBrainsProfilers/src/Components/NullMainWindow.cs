/*
 * An IWin32Window whose Handle is always IntPtr.Zero, the null window handle.
 */
using System;
using System.Windows.Forms;

namespace JetBrains.Profilers.Components;

public class NullMainWindow: IWin32Window
{
  public IntPtr Handle => IntPtr.Zero;
}
