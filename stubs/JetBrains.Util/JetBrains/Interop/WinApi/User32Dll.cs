// Stand-in for the platform's user32 interop: focus and posted messages, on Windows only; elsewhere they do nothing.
using System;
using System.Runtime.InteropServices;

namespace JetBrains.Interop.WinApi
{
  public static unsafe class User32Dll
  {
    private static readonly bool ourIsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

    [DllImport("user32.dll", EntryPoint = "SetFocus")]
    private static extern void* SetFocusNative(void* hWnd);

    [DllImport("user32.dll", EntryPoint = "PostMessageW")]
    private static extern int PostMessageNative(IntPtr hWnd, uint message, IntPtr wParam, IntPtr lParam);

    public static void* SetFocus(void* hWnd) => ourIsWindows ? SetFocusNative(hWnd) : null;

    public static class Helpers
    {
      public static bool PostMessage(IntPtr hWnd, WindowsMessages message, IntPtr wParam, IntPtr lParam) =>
        ourIsWindows && PostMessageNative(hWnd, (uint)message, wParam, lParam) != 0;
    }
  }
}
