// Fills, on .NET Framework, Application.SetHighDpiMode of newer WinForms: the Framework takes its DPI mode from the app manifest, so nothing changes.
namespace System.Windows.Forms
{
  public static class ApplicationFills
  {
    extension(Application)
    {
      public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }
  }
}
