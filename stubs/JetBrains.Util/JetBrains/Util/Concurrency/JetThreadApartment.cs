// Stand-in for the platform's thread apartment helper.
using System.Threading;

namespace JetBrains.Util.Concurrency
{
  public static class JetThreadApartment
  {
    /// <summary>Asks for a single-threaded apartment for the calling thread, where it has none yet.</summary>
    public static void STAThread()
    {
      if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
        Thread.CurrentThread.TrySetApartmentState(ApartmentState.STA);
    }
  }
}
