// Stand-in for the platform's window message numbers.
namespace JetBrains.Interop.WinApi
{
  public enum WindowsMessages : uint
  {
    WM_ACTIVATE = 0x0006,
    WM_KEYDOWN = 0x0100,
    WM_PARENTNOTIFY = 0x0210,
    WM_MOUSEACTIVATE = 0x0021,
    WM_NCLBUTTONDOWN = 0x00A1,
  }
}
