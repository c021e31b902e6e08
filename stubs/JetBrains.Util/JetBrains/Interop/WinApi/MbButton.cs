// Stands in for the platform's message box button sets.
using System;

namespace JetBrains.Interop.WinApi
{
  [Flags]
  public enum MbButton
  {
    OK = 0,
    OK_CANCEL = 1,
    YES_NO_CANCEL = 3,
    YES_NO = 4,
    OKCancel = OK_CANCEL,
    YesNoCancel = YES_NO_CANCEL,
    YesNo = YES_NO
  }
}
