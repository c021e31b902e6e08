// Fills, on .NET Framework, the high-DPI modes that newer WinForms has.
namespace System.Windows.Forms
{
  public enum HighDpiMode
  {
    DpiUnaware,
    SystemAware,
    PerMonitor,
    PerMonitorV2,
    DpiUnawareGdiScaled,
  }
}
