/*
 * Starts the hot reload agent for the given port and host addresses, using the MAUI provider
 * factory.
 */
using Microsoft.Maui.Controls;

namespace JetBrains.HotReloadAgent
{
  public static class HotReloadController
  {
    public static bool Create(int port, string hostAddresses)
    {
      return HotReloadAgent.Create(port, hostAddresses, new JetBrains.HotReloadAgent.Maui.MauiProviderFactory());
    }
  }
}
