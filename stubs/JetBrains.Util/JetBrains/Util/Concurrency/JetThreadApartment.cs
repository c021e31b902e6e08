// Stands in for the platform's thread apartment helper: COM apartments exist on Windows only, so elsewhere it does nothing.
using System.Runtime.InteropServices;
using System.Threading;

namespace JetBrains.Util.Concurrency
{
  public static class JetThreadApartment
  {
    public static void STAThread()
    {
      if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
    }
  }
}
