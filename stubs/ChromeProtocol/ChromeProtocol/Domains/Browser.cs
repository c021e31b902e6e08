// Stands in for the DevTools protocol's Browser domain.
using ChromeProtocol.Core;

namespace ChromeProtocol.Domains
{
  public static class Browser
  {
    public static ICommand<object> Close() => new Command<object>("Browser.close");
  }
}
