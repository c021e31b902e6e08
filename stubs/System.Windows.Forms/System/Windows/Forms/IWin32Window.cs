// Stands in for the Windows forms library's window handle interface.
using System;

namespace System.Windows.Forms;

public interface IWin32Window
{
  IntPtr Handle { get; }
}
