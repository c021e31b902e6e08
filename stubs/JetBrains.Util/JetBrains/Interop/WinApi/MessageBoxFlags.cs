// Stands in for the platform's message box button flags.
using System;

namespace JetBrains.Interop.WinApi
{
  [Flags]
  public enum MessageBoxFlags
  {
    Ok = 0,
    OkCancel = 1,
    YesNoCancel = 3,
    YesNo = 4,
    OKCancel = OkCancel
  }
}
