// Stands in for the DevTools protocol's Page domain: navigation and its event.
using ChromeProtocol.Core;

namespace ChromeProtocol.Domains
{
  public static class Page
  {
    public static ICommand<object> Enable() => new Command<object>("Page.enable");

    /// <summary>
    /// Page.navigate returns a frame id and any error text; this stub types that as object.
    /// </summary>
    public static ICommand<object> Navigate(string url) => new Command<object>("Page.navigate", new { url });

    public sealed class FrameIdType : WrappedString
    {
      public FrameIdType(string value) : base(value) { }
    }

    public sealed class NavigationTypeType : WrappedString
    {
      public NavigationTypeType(string value) : base(value) { }
    }

    public sealed class FrameType
    {
      public FrameIdType Id { get; set; } = null!;
      public FrameIdType? ParentId { get; set; }
      public string Url { get; set; } = "";
    }

    public sealed class FrameNavigated
    {
      public FrameType Frame { get; set; } = null!;
      public NavigationTypeType Type { get; set; } = null!;
    }
  }
}
